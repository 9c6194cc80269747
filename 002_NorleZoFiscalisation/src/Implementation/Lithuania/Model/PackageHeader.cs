namespace NorleZo.Fiscalisation.Implementation.Lithuania.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class PackageHeader
    {

        private string registrationNumberField;

        private string cashRegisterRegistrationNoField;

        private string securityModuleRegistrationNoField;

        private string certIDField;

        private string vATRegistrationNumberField;

        private string softwareCompanyNameField;

        private string softwareNameField;

        private string softwareVersionField;

        private string fileVersionField;

        public string registrationNumber
        {
            get
            {
                return this.registrationNumberField;
            }
            set
            {
                this.registrationNumberField = value;
            }
        }

        public string cashRegisterRegistrationNo
        {
            get
            {
                return this.cashRegisterRegistrationNoField;
            }
            set
            {
                this.cashRegisterRegistrationNoField = value;
            }
        }

        public string securityModuleRegistrationNo
        {
            get
            {
                return this.securityModuleRegistrationNoField;
            }
            set
            {
                this.securityModuleRegistrationNoField = value;
            }
        }

        public string certID
        {
            get
            {
                return this.certIDField;
            }
            set
            {
                this.certIDField = value;
            }
        }

        public string VATRegistrationNumber
        {
            get
            {
                return this.vATRegistrationNumberField;
            }
            set
            {
                this.vATRegistrationNumberField = value;
            }
        }

        public string softwareCompanyName
        {
            get
            {
                return this.softwareCompanyNameField;
            }
            set
            {
                this.softwareCompanyNameField = value;
            }
        }

        public string softwareName
        {
            get
            {
                return this.softwareNameField;
            }
            set
            {
                this.softwareNameField = value;
            }
        }

        public string softwareVersion
        {
            get
            {
                return this.softwareVersionField;
            }
            set
            {
                this.softwareVersionField = value;
            }
        }

        public string fileVersion
        {
            get
            {
                return this.fileVersionField;
            }
            set
            {
                this.fileVersionField = value;
            }
        }
    }

}
