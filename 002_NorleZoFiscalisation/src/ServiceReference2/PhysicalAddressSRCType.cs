namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class PhysicalAddressSRCType {
        
        private string municipalityField;
        
        private string streetNameField;
        
        private string buildingNumberField;
        
        private ulong propertyRegistrationNumberField;
        
        private bool propertyRegistrationNumberFieldSpecified;
        
        private string postalCodeField;
        
        [XmlAttribute()]
        public string Municipality {
            get {
                return this.municipalityField;
            }
            set {
                this.municipalityField = value;
            }
        }
        
        [XmlAttribute()]
        public string StreetName {
            get {
                return this.streetNameField;
            }
            set {
                this.streetNameField = value;
            }
        }
        
        [XmlAttribute()]
        public string BuildingNumber {
            get {
                return this.buildingNumberField;
            }
            set {
                this.buildingNumberField = value;
            }
        }
        
        [XmlAttribute()]
        public ulong PropertyRegistrationNumber {
            get {
                return this.propertyRegistrationNumberField;
            }
            set {
                this.propertyRegistrationNumberField = value;
            }
        }
        
        [XmlIgnore()]
        public bool PropertyRegistrationNumberSpecified {
            get {
                return this.propertyRegistrationNumberFieldSpecified;
            }
            set {
                this.propertyRegistrationNumberFieldSpecified = value;
            }
        }
        
        [XmlAttribute()]
        public string PostalCode {
            get {
                return this.postalCodeField;
            }
            set {
                this.postalCodeField = value;
            }
        }
    }
}
