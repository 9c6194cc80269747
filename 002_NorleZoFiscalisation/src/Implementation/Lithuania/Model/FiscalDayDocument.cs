namespace NorleZo.Fiscalisation.Implementation.Lithuania.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    [System.Xml.Serialization.XmlRootAttribute("fiscalDayDocument", Namespace = "http://payments.uploader.ieka.vmi.lt/payload", IsNullable = false)]
    public partial class FiscalDayDocument
    {

        private PackageHeader packageHeaderField;

        private DocumentHeader documentHeaderField;

        private FiscalDay fiscalDayField;

        public PackageHeader packageHeader
        {
            get
            {
                return this.packageHeaderField;
            }
            set
            {
                this.packageHeaderField = value;
            }
        }

        public DocumentHeader documentHeader
        {
            get
            {
                return this.documentHeaderField;
            }
            set
            {
                this.documentHeaderField = value;
            }
        }

        public FiscalDay fiscalDay
        {
            get
            {
                return this.fiscalDayField;
            }
            set
            {
                this.fiscalDayField = value;
            }
        }
    }

}
