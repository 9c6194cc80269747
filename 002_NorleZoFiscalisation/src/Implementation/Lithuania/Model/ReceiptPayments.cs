namespace NorleZo.Fiscalisation.Implementation.Lithuania.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class ReceiptPayments
    {
        private decimal totalAmountToPayField;
        private PaymentDetail[] paymentDetailsField;
        private PayoutDetail[] payoutDetailsField;

        public decimal totalAmountToPay
        {
            get
            {
                return this.totalAmountToPayField;
            }
            set
            {
                this.totalAmountToPayField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("paymentDetail", IsNullable = false)]
        public PaymentDetail[] paymentDetails
        {
            get
            {
                return this.paymentDetailsField;
            }
            set
            {
                this.paymentDetailsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("payoutDetail", IsNullable = false)]
        public PayoutDetail[] payoutDetails
        {
            get
            {
                return this.payoutDetailsField;
            }
            set
            {
                this.payoutDetailsField = value;
            }
        }
    }
}
