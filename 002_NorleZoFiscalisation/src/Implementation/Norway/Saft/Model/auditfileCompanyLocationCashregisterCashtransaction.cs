namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public partial class auditfileCompanyLocationCashregisterCashtransaction {
        
        private string nrField;
        
        private string transIDField;
        
        private string transTypeField;
        
        private decimal transAmntInField;
        
        private decimal transAmntExField;
        
        private Debitcredittype amntTpField;
        
        private string empIDField;
        
        private string custSupIDField;
        
        private string periodNumberField;
        
        private System.DateTime transDateField;
        
        private string transTimeField;
        
        private System.DateTime bookDateField;
        
        private bool bookDateFieldSpecified;
        
        private System.DateTime bookTimeField;
        
        private bool bookTimeFieldSpecified;
        
        private string invoiceIDField;
        
        private string refIDField;
        
        private string descField;
        
        private auditfileCompanyLocationCashregisterCashtransactionCtLine[] ctLineField;
        
        private auditfileCompanyLocationCashregisterCashtransactionVat[] vatField;
        
        private auditfileCompanyLocationCashregisterCashtransactionSavings[] savingsField;
        
        private auditfileCompanyLocationCashregisterCashtransactionDiscount[] discountField;
        
        private auditfileCompanyLocationCashregisterCashtransactionRaise[] raiseField;
        
        private auditfileCompanyLocationCashregisterCashtransactionRounding roundingField;
        
        private auditfileCompanyLocationCashregisterCashtransactionPayment[] paymentField;
        
        private string signatureField;
        
        private string keyVersionField;
        
        private string receiptNumField;
        
        private string receiptCopyNumField;
        
        private string receiptProformaNumField;
        
        private string receiptDeliveryNumField;
        
        private bool voidTransactionField;
        
        private bool voidTransactionFieldSpecified;
        
        private bool trainingIDField;
        
        private bool trainingIDFieldSpecified;
        
        public string nr {
            get {
                return this.nrField;
            }
            set {
                this.nrField = value;
            }
        }
        
        public string transID {
            get {
                return this.transIDField;
            }
            set {
                this.transIDField = value;
            }
        }
        
        public string transType {
            get {
                return this.transTypeField;
            }
            set {
                this.transTypeField = value;
            }
        }
        
        public decimal transAmntIn {
            get {
                return this.transAmntInField;
            }
            set {
                this.transAmntInField = value;
            }
        }
        
        public decimal transAmntEx {
            get {
                return this.transAmntExField;
            }
            set {
                this.transAmntExField = value;
            }
        }
        
        public Debitcredittype amntTp {
            get {
                return this.amntTpField;
            }
            set {
                this.amntTpField = value;
            }
        }
        
        public string empID {
            get {
                return this.empIDField;
            }
            set {
                this.empIDField = value;
            }
        }
        
        public string custSupID {
            get {
                return this.custSupIDField;
            }
            set {
                this.custSupIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string periodNumber {
            get {
                return this.periodNumberField;
            }
            set {
                this.periodNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime transDate {
            get {
                return this.transDateField;
            }
            set {
                this.transDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string transTime {
            get {
                return this.transTimeField;
            }
            set {
                this.transTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime bookDate {
            get {
                return this.bookDateField;
            }
            set {
                this.bookDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool bookDateSpecified {
            get {
                return this.bookDateFieldSpecified;
            }
            set {
                this.bookDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="time")]
        public System.DateTime bookTime {
            get {
                return this.bookTimeField;
            }
            set {
                this.bookTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool bookTimeSpecified {
            get {
                return this.bookTimeFieldSpecified;
            }
            set {
                this.bookTimeFieldSpecified = value;
            }
        }
        
        public string invoiceID {
            get {
                return this.invoiceIDField;
            }
            set {
                this.invoiceIDField = value;
            }
        }
        
        public string refID {
            get {
                return this.refIDField;
            }
            set {
                this.refIDField = value;
            }
        }
        
        public string desc {
            get {
                return this.descField;
            }
            set {
                this.descField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ctLine")]
        public auditfileCompanyLocationCashregisterCashtransactionCtLine[] ctLine {
            get {
                return this.ctLineField;
            }
            set {
                this.ctLineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("vat")]
        public auditfileCompanyLocationCashregisterCashtransactionVat[] vat {
            get {
                return this.vatField;
            }
            set {
                this.vatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("savings")]
        public auditfileCompanyLocationCashregisterCashtransactionSavings[] savings {
            get {
                return this.savingsField;
            }
            set {
                this.savingsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("discount")]
        public auditfileCompanyLocationCashregisterCashtransactionDiscount[] discount {
            get {
                return this.discountField;
            }
            set {
                this.discountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("raise")]
        public auditfileCompanyLocationCashregisterCashtransactionRaise[] raise {
            get {
                return this.raiseField;
            }
            set {
                this.raiseField = value;
            }
        }
        
        public auditfileCompanyLocationCashregisterCashtransactionRounding rounding {
            get {
                return this.roundingField;
            }
            set {
                this.roundingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("payment")]
        public auditfileCompanyLocationCashregisterCashtransactionPayment[] payment {
            get {
                return this.paymentField;
            }
            set {
                this.paymentField = value;
            }
        }
        
        public string signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
            }
        }
        
        public string keyVersion {
            get {
                return this.keyVersionField;
            }
            set {
                this.keyVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string receiptNum {
            get {
                return this.receiptNumField;
            }
            set {
                this.receiptNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string receiptCopyNum {
            get {
                return this.receiptCopyNumField;
            }
            set {
                this.receiptCopyNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string receiptProformaNum {
            get {
                return this.receiptProformaNumField;
            }
            set {
                this.receiptProformaNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string receiptDeliveryNum {
            get {
                return this.receiptDeliveryNumField;
            }
            set {
                this.receiptDeliveryNumField = value;
            }
        }
        
        public bool voidTransaction {
            get {
                return this.voidTransactionField;
            }
            set {
                this.voidTransactionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool voidTransactionSpecified {
            get {
                return this.voidTransactionFieldSpecified;
            }
            set {
                this.voidTransactionFieldSpecified = value;
            }
        }
        
        public bool trainingID {
            get {
                return this.trainingIDField;
            }
            set {
                this.trainingIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool trainingIDSpecified {
            get {
                return this.trainingIDFieldSpecified;
            }
            set {
                this.trainingIDFieldSpecified = value;
            }
        }
    }
}
