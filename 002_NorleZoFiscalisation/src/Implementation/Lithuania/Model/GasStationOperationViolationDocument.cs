namespace NorleZo.Fiscalisation.Implementation.Lithuania.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class GasStationOperationViolationDocument
    {
        private string violationDescriptionField;

        public string violationDescription
        {
            get
            {
                return this.violationDescriptionField;
            }
            set
            {
                this.violationDescriptionField = value;
            }
        }

    }
}
