namespace NorleZo.Fiscalisation.Implementation.Denmark.Model {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportTip {
        
        private string tipNumField;
        
        private decimal tipAmntField;
        
        private string accIDField;
        
        private string accDescField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=0)]
        public string tipNum {
            get {
                return this.tipNumField;
            }
            set {
                this.tipNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal tipAmnt {
            get {
                return this.tipAmntField;
            }
            set {
                this.tipAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string accID {
            get {
                return this.accIDField;
            }
            set {
                this.accIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string accDesc {
            get {
                return this.accDescField;
            }
            set {
                this.accDescField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat {
        
        private string vatCodeField;
        
        private decimal vatPercField;
        
        private decimal cashSaleAmntField;
        
        private decimal vatAmntField;
        
        private Debitcredittype vatAmntTpField;
        
        private bool vatAmntTpFieldSpecified;
        
        private string accIDField;
        
        private string accDescField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string vatCode {
            get {
                return this.vatCodeField;
            }
            set {
                this.vatCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal vatPerc {
            get {
                return this.vatPercField;
            }
            set {
                this.vatPercField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal cashSaleAmnt {
            get {
                return this.cashSaleAmntField;
            }
            set {
                this.cashSaleAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public decimal vatAmnt {
            get {
                return this.vatAmntField;
            }
            set {
                this.vatAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public Debitcredittype vatAmntTp {
            get {
                return this.vatAmntTpField;
            }
            set {
                this.vatAmntTpField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vatAmntTpSpecified {
            get {
                return this.vatAmntTpFieldSpecified;
            }
            set {
                this.vatAmntTpFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string accID {
            get {
                return this.accIDField;
            }
            set {
                this.accIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string accDesc {
            get {
                return this.accDescField;
            }
            set {
                this.accDescField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportEmpOpeningChangeFloat {
        
        private string empIDField;
        
        private decimal openingChangeFloatAmntField;
        
        private string accIDField;
        
        private string accDescField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string empID {
            get {
                return this.empIDField;
            }
            set {
                this.empIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal openingChangeFloatAmnt {
            get {
                return this.openingChangeFloatAmntField;
            }
            set {
                this.openingChangeFloatAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string accID {
            get {
                return this.accIDField;
            }
            set {
                this.accIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string accDesc {
            get {
                return this.accDescField;
            }
            set {
                this.accDescField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportCorrLine {
        
        private string corrLineTypeField;
        
        private string corrLineNumField;
        
        private decimal corrLineAmntField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string corrLineType {
            get {
                return this.corrLineTypeField;
            }
            set {
                this.corrLineTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=1)]
        public string corrLineNum {
            get {
                return this.corrLineNumField;
            }
            set {
                this.corrLineNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal corrLineAmnt {
            get {
                return this.corrLineAmntField;
            }
            set {
                this.corrLineAmntField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry {
        
        private string priceInquiryGroupField;
        
        private string priceInquiryNumField;
        
        private decimal priceInquiryAmntField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string priceInquiryGroup {
            get {
                return this.priceInquiryGroupField;
            }
            set {
                this.priceInquiryGroupField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=1)]
        public string priceInquiryNum {
            get {
                return this.priceInquiryNumField;
            }
            set {
                this.priceInquiryNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal priceInquiryAmnt {
            get {
                return this.priceInquiryAmntField;
            }
            set {
                this.priceInquiryAmntField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportOtherCorr {
        
        private string otherCorrTypeField;
        
        private string otherCorrNumField;
        
        private decimal otherCorrAmntField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string otherCorrType {
            get {
                return this.otherCorrTypeField;
            }
            set {
                this.otherCorrTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=1)]
        public string otherCorrNum {
            get {
                return this.otherCorrNumField;
            }
            set {
                this.otherCorrNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal otherCorrAmnt {
            get {
                return this.otherCorrAmntField;
            }
            set {
                this.otherCorrAmntField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportCreditSales {
        
        private string creditSalesNumField;
        
        private decimal creditSalesAmntField;
        
        private string accIDField;
        
        private string accDescField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=0)]
        public string creditSalesNum {
            get {
                return this.creditSalesNumField;
            }
            set {
                this.creditSalesNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal creditSalesAmnt {
            get {
                return this.creditSalesAmntField;
            }
            set {
                this.creditSalesAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string accID {
            get {
                return this.accIDField;
            }
            set {
                this.accIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string accDesc {
            get {
                return this.accDescField;
            }
            set {
                this.accDescField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportCreditMemos {
        
        private string creditMemosNumField;
        
        private decimal creditMemosAmntField;
        
        private string accIDField;
        
        private string accDescField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=0)]
        public string creditMemosNum {
            get {
                return this.creditMemosNumField;
            }
            set {
                this.creditMemosNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal creditMemosAmnt {
            get {
                return this.creditMemosAmntField;
            }
            set {
                this.creditMemosAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string accID {
            get {
                return this.accIDField;
            }
            set {
                this.accIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string accDesc {
            get {
                return this.accDescField;
            }
            set {
                this.accDescField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportPayIn {
        
        private string payInTypeField;
        
        private string payInNumField;
        
        private decimal payInAmntField;
        
        private string accIDField;
        
        private string accDescField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string payInType {
            get {
                return this.payInTypeField;
            }
            set {
                this.payInTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=1)]
        public string payInNum {
            get {
                return this.payInNumField;
            }
            set {
                this.payInNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal payInAmnt {
            get {
                return this.payInAmntField;
            }
            set {
                this.payInAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string accID {
            get {
                return this.accIDField;
            }
            set {
                this.accIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string accDesc {
            get {
                return this.accDescField;
            }
            set {
                this.accDescField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportPayOut {
        
        private string payOutTypeField;
        
        private string payOutNumField;
        
        private decimal payOutAmntField;
        
        private string accIDField;
        
        private string accDescField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string payOutType {
            get {
                return this.payOutTypeField;
            }
            set {
                this.payOutTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=1)]
        public string payOutNum {
            get {
                return this.payOutNumField;
            }
            set {
                this.payOutNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal payOutAmnt {
            get {
                return this.payOutAmntField;
            }
            set {
                this.payOutAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string accID {
            get {
                return this.accIDField;
            }
            set {
                this.accIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string accDesc {
            get {
                return this.accDescField;
            }
            set {
                this.accDescField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterCashtransaction {
        
        private string nrField;
        
        private string transIDField;
        
        private string transTypeField;
        
        private decimal transAmntInField;
        
        private decimal transAmntExField;
        
        private Debitcredittype amntTpField;
        
        private string empIDField;
        
        private string custSupIDField;
        
        private string periodNumberField;
        
        private string transDateField;
        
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
        
        private string certificateDataField;
        
        private string receiptNumField;
        
        private string receiptCopyNumField;
        
        private string receiptProformaNumField;
        
        private string receiptDeliveryNumField;
        
        private bool voidTransactionField;
        
        private bool trainingIDField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string nr {
            get {
                return this.nrField;
            }
            set {
                this.nrField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string transID {
            get {
                return this.transIDField;
            }
            set {
                this.transIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string transType {
            get {
                return this.transTypeField;
            }
            set {
                this.transTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public decimal transAmntIn {
            get {
                return this.transAmntInField;
            }
            set {
                this.transAmntInField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public decimal transAmntEx {
            get {
                return this.transAmntExField;
            }
            set {
                this.transAmntExField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public Debitcredittype amntTp {
            get {
                return this.amntTpField;
            }
            set {
                this.amntTpField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string empID {
            get {
                return this.empIDField;
            }
            set {
                this.empIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string custSupID {
            get {
                return this.custSupIDField;
            }
            set {
                this.custSupIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=8)]
        public string periodNumber {
            get {
                return this.periodNumberField;
            }
            set {
                this.periodNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="string", Order=9)]
        public string transDate {
            get {
                return this.transDateField;
            }
            set {
                this.transDateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="string", Order=10)]
        public string transTime {
            get {
                return this.transTimeField;
            }
            set {
                this.transTimeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=11)]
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

        [System.Xml.Serialization.XmlElementAttribute(DataType="time", Order=12)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string invoiceID {
            get {
                return this.invoiceIDField;
            }
            set {
                this.invoiceIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public string refID {
            get {
                return this.refIDField;
            }
            set {
                this.refIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string desc {
            get {
                return this.descField;
            }
            set {
                this.descField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ctLine", Order=16)]
        public auditfileCompanyLocationCashregisterCashtransactionCtLine[] ctLine {
            get {
                return this.ctLineField;
            }
            set {
                this.ctLineField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("vat", Order=17)]
        public auditfileCompanyLocationCashregisterCashtransactionVat[] vat {
            get {
                return this.vatField;
            }
            set {
                this.vatField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("savings", Order=18)]
        public auditfileCompanyLocationCashregisterCashtransactionSavings[] savings {
            get {
                return this.savingsField;
            }
            set {
                this.savingsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("discount", Order=19)]
        public auditfileCompanyLocationCashregisterCashtransactionDiscount[] discount {
            get {
                return this.discountField;
            }
            set {
                this.discountField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("raise", Order=20)]
        public auditfileCompanyLocationCashregisterCashtransactionRaise[] raise {
            get {
                return this.raiseField;
            }
            set {
                this.raiseField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public auditfileCompanyLocationCashregisterCashtransactionRounding rounding {
            get {
                return this.roundingField;
            }
            set {
                this.roundingField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("payment", Order=22)]
        public auditfileCompanyLocationCashregisterCashtransactionPayment[] payment {
            get {
                return this.paymentField;
            }
            set {
                this.paymentField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public string signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public string keyVersion {
            get {
                return this.keyVersionField;
            }
            set {
                this.keyVersionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public string certificateData {
            get {
                return this.certificateDataField;
            }
            set {
                this.certificateDataField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=26)]
        public string receiptNum {
            get {
                return this.receiptNumField;
            }
            set {
                this.receiptNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=27)]
        public string receiptCopyNum {
            get {
                return this.receiptCopyNumField;
            }
            set {
                this.receiptCopyNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=28)]
        public string receiptProformaNum {
            get {
                return this.receiptProformaNumField;
            }
            set {
                this.receiptProformaNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=29)]
        public string receiptDeliveryNum {
            get {
                return this.receiptDeliveryNumField;
            }
            set {
                this.receiptDeliveryNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public bool voidTransaction {
            get {
                return this.voidTransactionField;
            }
            set {
                this.voidTransactionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public bool trainingID {
            get {
                return this.trainingIDField;
            }
            set {
                this.trainingIDField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterCashtransactionCtLine {
        
        private string nrField;
        
        private string lineIDField;
        
        private string lineTypeField;
        
        private string artGroupIDField;
        
        private string artIDField;
        
        private decimal qntField;
        
        private bool qntFieldSpecified;
        
        private decimal lineAmntInField;
        
        private decimal lineAmntExField;
        
        private Debitcredittype amntTpField;
        
        private decimal ppuField;
        
        private bool ppuFieldSpecified;
        
        private decimal costPriceField;
        
        private bool costPriceFieldSpecified;
        
        private string costIDField;
        
        private string costObjIDField;
        
        private string projIDField;
        
        private string empIDField;
        
        private string lineAmntInAccIDField;
        
        private string cashTransLineDescrField;
        
        private System.DateTime lineDateField;
        
        private bool lineDateFieldSpecified;
        
        private System.DateTime lineTimeField;
        
        private bool lineTimeFieldSpecified;
        
        private auditfileCompanyLocationCashregisterCashtransactionCtLineVat vatField;
        
        private auditfileCompanyLocationCashregisterCashtransactionCtLineSavings[] savingsField;
        
        private auditfileCompanyLocationCashregisterCashtransactionCtLineDiscount[] discountField;
        
        private auditfileCompanyLocationCashregisterCashtransactionCtLineRaise[] raiseField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string nr {
            get {
                return this.nrField;
            }
            set {
                this.nrField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string lineID {
            get {
                return this.lineIDField;
            }
            set {
                this.lineIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string lineType {
            get {
                return this.lineTypeField;
            }
            set {
                this.lineTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string artGroupID {
            get {
                return this.artGroupIDField;
            }
            set {
                this.artGroupIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string artID {
            get {
                return this.artIDField;
            }
            set {
                this.artIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public decimal qnt {
            get {
                return this.qntField;
            }
            set {
                this.qntField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool qntSpecified {
            get {
                return this.qntFieldSpecified;
            }
            set {
                this.qntFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public decimal lineAmntIn {
            get {
                return this.lineAmntInField;
            }
            set {
                this.lineAmntInField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public decimal lineAmntEx {
            get {
                return this.lineAmntExField;
            }
            set {
                this.lineAmntExField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public Debitcredittype amntTp {
            get {
                return this.amntTpField;
            }
            set {
                this.amntTpField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public decimal ppu {
            get {
                return this.ppuField;
            }
            set {
                this.ppuField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ppuSpecified {
            get {
                return this.ppuFieldSpecified;
            }
            set {
                this.ppuFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public decimal costPrice {
            get {
                return this.costPriceField;
            }
            set {
                this.costPriceField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costPriceSpecified {
            get {
                return this.costPriceFieldSpecified;
            }
            set {
                this.costPriceFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string costID {
            get {
                return this.costIDField;
            }
            set {
                this.costIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string costObjID {
            get {
                return this.costObjIDField;
            }
            set {
                this.costObjIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string projID {
            get {
                return this.projIDField;
            }
            set {
                this.projIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public string empID {
            get {
                return this.empIDField;
            }
            set {
                this.empIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string lineAmntInAccID {
            get {
                return this.lineAmntInAccIDField;
            }
            set {
                this.lineAmntInAccIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string cashTransLineDescr {
            get {
                return this.cashTransLineDescrField;
            }
            set {
                this.cashTransLineDescrField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=17)]
        public System.DateTime lineDate {
            get {
                return this.lineDateField;
            }
            set {
                this.lineDateField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lineDateSpecified {
            get {
                return this.lineDateFieldSpecified;
            }
            set {
                this.lineDateFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="time", Order=18)]
        public System.DateTime lineTime {
            get {
                return this.lineTimeField;
            }
            set {
                this.lineTimeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lineTimeSpecified {
            get {
                return this.lineTimeFieldSpecified;
            }
            set {
                this.lineTimeFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public auditfileCompanyLocationCashregisterCashtransactionCtLineVat vat {
            get {
                return this.vatField;
            }
            set {
                this.vatField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("savings", Order=20)]
        public auditfileCompanyLocationCashregisterCashtransactionCtLineSavings[] savings {
            get {
                return this.savingsField;
            }
            set {
                this.savingsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("discount", Order=21)]
        public auditfileCompanyLocationCashregisterCashtransactionCtLineDiscount[] discount {
            get {
                return this.discountField;
            }
            set {
                this.discountField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("raise", Order=22)]
        public auditfileCompanyLocationCashregisterCashtransactionCtLineRaise[] raise {
            get {
                return this.raiseField;
            }
            set {
                this.raiseField = value;
            }
        }
    }
}
