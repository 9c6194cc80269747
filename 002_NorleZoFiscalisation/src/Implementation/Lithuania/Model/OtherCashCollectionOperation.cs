namespace NorleZo.Fiscalisation.Implementation.Lithuania.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class OtherCashCollectionOperation
    {
        private Direction collectionDirectionField;
        private string collectionTypeField;
        private decimal collectionAmountField;
        private string returnedDocumentCashRegisterRegistrationNoField;
        private int returnedDocumentNumberField;
        private bool returnedDocumentNumberFieldSpecified;
        private string returnedOtherSalesDocumentNumberField;

        public Direction collectionDirection
        {
            get
            {
                return this.collectionDirectionField;
            }
            set
            {
                this.collectionDirectionField = value;
            }
        }

        public string collectionType
        {
            get
            {
                return this.collectionTypeField;
            }
            set
            {
                this.collectionTypeField = value;
            }
        }

        public decimal collectionAmount
        {
            get
            {
                return this.collectionAmountField;
            }
            set
            {
                this.collectionAmountField = value;
            }
        }

        public string returnedDocumentCashRegisterRegistrationNo
        {
            get
            {
                return this.returnedDocumentCashRegisterRegistrationNoField;
            }
            set
            {
                this.returnedDocumentCashRegisterRegistrationNoField = value;
            }
        }

        public int returnedDocumentNumber
        {
            get
            {
                return this.returnedDocumentNumberField;
            }
            set
            {
                this.returnedDocumentNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool returnedDocumentNumberSpecified
        {
            get
            {
                return this.returnedDocumentNumberFieldSpecified;
            }
            set
            {
                this.returnedDocumentNumberFieldSpecified = value;
            }
        }

        public string returnedOtherSalesDocumentNumber
        {
            get
            {
                return this.returnedOtherSalesDocumentNumberField;
            }
            set
            {
                this.returnedOtherSalesDocumentNumberField = value;
            }
        }
    }
}
