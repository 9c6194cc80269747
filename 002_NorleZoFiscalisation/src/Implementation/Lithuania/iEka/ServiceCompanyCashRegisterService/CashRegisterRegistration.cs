/*
 * Holds one registered cash register as returned by the service: nested register information,
 * registration identifiers, a security module number, and a status and expiry date for each of the
 * transport and security module certificates. XmlSerializer fills it from the response, reading
 * elements in the Order set on each property. The four value-typed members cannot be null. Each of
 * them is therefore paired with an XmlIgnore bool "...Specified" property that records whether its
 * element was present, and the value means nothing unless that flag is true.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyCashRegisterService {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class CashRegisterRegistration {
        
        /// <summary>
        /// Reference-typed nested object, so it stays null when its element is absent.
        /// </summary>
        private CashRegisterInformation cashRegisterInformationField;
        
        private string cashRegisterRegistrationIDField;
        
        private string cashRegisterRegistrationNoField;
        
        private string securityModuleRegistrationNoField;
        
        /// <summary>
        /// Enum-typed, so it cannot be null. When the element is missing it keeps the enum's
        /// default value, and the matching flag below stays false.
        /// </summary>
        private TransportModuleCertificateStatusEnum transportModuleCertificateStatusField;
        
        /// <summary>
        /// Backing flag for transportModuleCertificateStatusSpecified. False by default, so a new
        /// instance serializes without the status element.
        /// </summary>
        private bool transportModuleCertificateStatusFieldSpecified;
        
        /// <summary>
        /// Holds DateTime.MinValue until set. Only meaningful when
        /// transportModuleCertificateValidToFieldSpecified is true.
        /// </summary>
        private System.DateTime transportModuleCertificateValidToField;
        
        private bool transportModuleCertificateValidToFieldSpecified;
        
        private SecurityModuleCertificateStatusEnum securityModuleCertificateStatusField;
        
        private bool securityModuleCertificateStatusFieldSpecified;
        
        private System.DateTime securityModuleCertificateValidToField;
        
        private bool securityModuleCertificateValidToFieldSpecified;
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public CashRegisterInformation cashRegisterInformation {
            get {
                return this.cashRegisterInformationField;
            }
            set {
                this.cashRegisterInformationField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string cashRegisterRegistrationID {
            get {
                return this.cashRegisterRegistrationIDField;
            }
            set {
                this.cashRegisterRegistrationIDField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string cashRegisterRegistrationNo {
            get {
                return this.cashRegisterRegistrationNoField;
            }
            set {
                this.cashRegisterRegistrationNoField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string securityModuleRegistrationNo {
            get {
                return this.securityModuleRegistrationNoField;
            }
            set {
                this.securityModuleRegistrationNoField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public TransportModuleCertificateStatusEnum transportModuleCertificateStatus {
            get {
                return this.transportModuleCertificateStatusField;
            }
            set {
                this.transportModuleCertificateStatusField = value;
            }
        }
        
        /// <summary>
        /// XmlSerializer treats a bool named after a member plus "Specified" as that member's
        /// presence flag. When writing, transportModuleCertificateStatus is emitted only if this is
        /// true. When reading, it is set true if the element appears. XmlIgnore keeps the flag
        /// itself out of the XML. Assigning the status without setting this flag silently drops the
        /// status on serialization.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transportModuleCertificateStatusSpecified {
            get {
                return this.transportModuleCertificateStatusFieldSpecified;
            }
            set {
                this.transportModuleCertificateStatusFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Order 5 places this element right after the transport status. Its text is parsed as an
        /// xs:dateTime.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public System.DateTime transportModuleCertificateValidTo {
            get {
                return this.transportModuleCertificateValidToField;
            }
            set {
                this.transportModuleCertificateValidToField = value;
            }
        }
        
        /// <summary>
        /// Same presence rule as transportModuleCertificateStatusSpecified. A false value means the
        /// date above is the DateTime default, not an expiry date sent by the service.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transportModuleCertificateValidToSpecified {
            get {
                return this.transportModuleCertificateValidToFieldSpecified;
            }
            set {
                this.transportModuleCertificateValidToFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Order 6. Like the transport status, this keeps the enum default when absent, so check
        /// securityModuleCertificateStatusSpecified before trusting it.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public SecurityModuleCertificateStatusEnum securityModuleCertificateStatus {
            get {
                return this.securityModuleCertificateStatusField;
            }
            set {
                this.securityModuleCertificateStatusField = value;
            }
        }
        
        /// <summary>
        /// Presence flag for securityModuleCertificateStatus. It must be set true for that value to
        /// be written.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool securityModuleCertificateStatusSpecified {
            get {
                return this.securityModuleCertificateStatusFieldSpecified;
            }
            set {
                this.securityModuleCertificateStatusFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Last element (Order 7). It holds DateTime.MinValue unless the service sent it.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public System.DateTime securityModuleCertificateValidTo {
            get {
                return this.securityModuleCertificateValidToField;
            }
            set {
                this.securityModuleCertificateValidToField = value;
            }
        }
        
        /// <summary>
        /// Presence flag for securityModuleCertificateValidTo. XmlIgnore keeps it from becoming an
        /// element of its own.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool securityModuleCertificateValidToSpecified {
            get {
                return this.securityModuleCertificateValidToFieldSpecified;
            }
            set {
                this.securityModuleCertificateValidToFieldSpecified = value;
            }
        }
    }
}
