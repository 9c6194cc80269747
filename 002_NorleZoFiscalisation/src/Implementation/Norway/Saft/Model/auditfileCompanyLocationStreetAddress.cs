namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLocationStreetAddress
    {
        private string streetnameField;

        private string numberField;

        private string additionalAddressDetailsField;

        private string cityField;

        private string postalCodeField;

        private string regionField;

        private Countrycode countryField;

        private bool countryFieldSpecified;

        public string streetname
        {
            get
            {
                return this.streetnameField;
            }
            set
            {
                this.streetnameField = value;
            }
        }

        public string number
        {
            get
            {
                return this.numberField;
            }
            set
            {
                this.numberField = value;
            }
        }

        public string additionalAddressDetails
        {
            get
            {
                return this.additionalAddressDetailsField;
            }
            set
            {
                this.additionalAddressDetailsField = value;
            }
        }

        public string city
        {
            get
            {
                return this.cityField;
            }
            set
            {
                this.cityField = value;
            }
        }

        public string postalCode
        {
            get
            {
                return this.postalCodeField;
            }
            set
            {
                this.postalCodeField = value;
            }
        }

        public string region
        {
            get
            {
                return this.regionField;
            }
            set
            {
                this.regionField = value;
            }
        }

        public Countrycode country
        {
            get
            {
                return this.countryField;
            }
            set
            {
                this.countryField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool countrySpecified
        {
            get
            {
                return this.countryFieldSpecified;
            }
            set
            {
                this.countryFieldSpecified = value;
            }
        }
    }
}
