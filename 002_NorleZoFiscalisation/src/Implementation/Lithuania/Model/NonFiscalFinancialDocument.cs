namespace NorleZo.Fiscalisation.Implementation.Lithuania.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class NonFiscalFinancialDocument
    {
        private OtherCashCollectionOperation[] otherCashCollectionOperationsField;
        private ReceiptPayments receiptPaymentsField;

        [System.Xml.Serialization.XmlArrayItemAttribute("otherCashCollectionOperation", IsNullable = false)]
        public OtherCashCollectionOperation[] otherCashCollectionOperations
        {
            get
            {
                return this.otherCashCollectionOperationsField;
            }
            set
            {
                this.otherCashCollectionOperationsField = value;
            }
        }

        public ReceiptPayments receiptPayments
        {
            get
            {
                return this.receiptPaymentsField;
            }
            set
            {
                this.receiptPaymentsField = value;
            }
        }
    }
}
