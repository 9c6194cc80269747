namespace NorleZo.Fiscalisation.Implementation.Denmark.Model {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public partial class auditfileCompanyLocationCashregisterEventEventReport {
        
        private string reportIDField;
        
        private Reporttypestring reportTypeField;

        private string companyIdentField;
        
        private string companyNameField;
        
        private System.DateTime reportDateField;
        
        private System.DateTime reportTimeField;
        
        private string registerIDField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportTotalCashSales reportTotalCashSalesField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportArtGroup[] reportArtGroupsField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportEmpArtGroup[] reportEmpArtGroupsField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportPayment[] reportPaymentsField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportEmpPayment[] reportEmpPaymentsField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportTip reportTipField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat[] reportCashSalesVatField;
        
        private decimal reportOpeningChangeFloatField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportEmpOpeningChangeFloat[] reportEmpOpeningChangeFloatsField;
        
        private string reportReceiptNumField;
        
        private string reportOpenCashBoxNumField;
        
        private string reportReceiptCopyNumField;
        
        private decimal reportReceiptCopyAmntField;
        
        private string reportReceiptProformaNumField;
        
        private decimal reportReceiptProformaAmntField;
        
        private string reportReturnNumField;
        
        private decimal reportReturnAmntField;
        
        private string reportDiscountNumField;
        
        private decimal reportDiscountAmntField;
        
        private string reportVoidTransNumField;
        
        private decimal reportVoidTransAmntField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportCorrLine[] reportCorrLinesField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry[] reportPriceInquiriesField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportOtherCorr[] reportOtherCorrsField;
        
        private string reportReceiptDeliveryNumField;
        
        private decimal reportReceiptDeliveryAmntField;
        
        private string reportTrainingNumField;
        
        private decimal reportTrainingAmntField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportCreditSales reportCreditSalesField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportCreditMemos reportCreditMemosField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportPayIn[] reportPayInsField;
        
        private auditfileCompanyLocationCashregisterEventEventReportReportPayOut[] reportPayOutsField;
        
        private decimal reportGrandTotalSalesField;
        
        private decimal reportGrandTotalReturnField;
        
        private decimal reportGrandTotalSalesNetField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string reportID {
            get {
                return this.reportIDField;
            }
            set {
                this.reportIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public Reporttypestring reportType {
            get {
                return this.reportTypeField;
            }
            set {
                this.reportTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string companyIdent {
            get {
                return this.companyIdentField;
            }
            set {
                this.companyIdentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string companyName {
            get {
                return this.companyNameField;
            }
            set {
                this.companyNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=4)]
        public System.DateTime reportDate {
            get {
                return this.reportDateField;
            }
            set {
                this.reportDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="time", Order=5)]
        public System.DateTime reportTime {
            get {
                return this.reportTimeField;
            }
            set {
                this.reportTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string registerID {
            get {
                return this.registerIDField;
            }
            set {
                this.registerIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public auditfileCompanyLocationCashregisterEventEventReportReportTotalCashSales reportTotalCashSales {
            get {
                return this.reportTotalCashSalesField;
            }
            set {
                this.reportTotalCashSalesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=8)]
        [System.Xml.Serialization.XmlArrayItemAttribute("reportArtGroup", IsNullable=false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportArtGroup[] reportArtGroups {
            get {
                return this.reportArtGroupsField;
            }
            set {
                this.reportArtGroupsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=9)]
        [System.Xml.Serialization.XmlArrayItemAttribute("reportEmpArtGroup", IsNullable=false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportEmpArtGroup[] reportEmpArtGroups {
            get {
                return this.reportEmpArtGroupsField;
            }
            set {
                this.reportEmpArtGroupsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=10)]
        [System.Xml.Serialization.XmlArrayItemAttribute("reportPayment", IsNullable=false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportPayment[] reportPayments {
            get {
                return this.reportPaymentsField;
            }
            set {
                this.reportPaymentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=11)]
        [System.Xml.Serialization.XmlArrayItemAttribute("reportEmpPayment", IsNullable=false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportEmpPayment[] reportEmpPayments {
            get {
                return this.reportEmpPaymentsField;
            }
            set {
                this.reportEmpPaymentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public auditfileCompanyLocationCashregisterEventEventReportReportTip reportTip {
            get {
                return this.reportTipField;
            }
            set {
                this.reportTipField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=13)]
        [System.Xml.Serialization.XmlArrayItemAttribute("reportCashSaleVat", IsNullable=false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat[] reportCashSalesVat {
            get {
                return this.reportCashSalesVatField;
            }
            set {
                this.reportCashSalesVatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public decimal reportOpeningChangeFloat {
            get {
                return this.reportOpeningChangeFloatField;
            }
            set {
                this.reportOpeningChangeFloatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=15)]
        [System.Xml.Serialization.XmlArrayItemAttribute("reportEmpOpeningChangeFloat", IsNullable=false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportEmpOpeningChangeFloat[] reportEmpOpeningChangeFloats {
            get {
                return this.reportEmpOpeningChangeFloatsField;
            }
            set {
                this.reportEmpOpeningChangeFloatsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=16)]
        public string reportReceiptNum {
            get {
                return this.reportReceiptNumField;
            }
            set {
                this.reportReceiptNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=17)]
        public string reportOpenCashBoxNum {
            get {
                return this.reportOpenCashBoxNumField;
            }
            set {
                this.reportOpenCashBoxNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=18)]
        public string reportReceiptCopyNum {
            get {
                return this.reportReceiptCopyNumField;
            }
            set {
                this.reportReceiptCopyNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public decimal reportReceiptCopyAmnt {
            get {
                return this.reportReceiptCopyAmntField;
            }
            set {
                this.reportReceiptCopyAmntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=20)]
        public string reportReceiptProformaNum {
            get {
                return this.reportReceiptProformaNumField;
            }
            set {
                this.reportReceiptProformaNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public decimal reportReceiptProformaAmnt {
            get {
                return this.reportReceiptProformaAmntField;
            }
            set {
                this.reportReceiptProformaAmntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=22)]
        public string reportReturnNum {
            get {
                return this.reportReturnNumField;
            }
            set {
                this.reportReturnNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public decimal reportReturnAmnt {
            get {
                return this.reportReturnAmntField;
            }
            set {
                this.reportReturnAmntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=24)]
        public string reportDiscountNum {
            get {
                return this.reportDiscountNumField;
            }
            set {
                this.reportDiscountNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public decimal reportDiscountAmnt {
            get {
                return this.reportDiscountAmntField;
            }
            set {
                this.reportDiscountAmntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=26)]
        public string reportVoidTransNum {
            get {
                return this.reportVoidTransNumField;
            }
            set {
                this.reportVoidTransNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public decimal reportVoidTransAmnt {
            get {
                return this.reportVoidTransAmntField;
            }
            set {
                this.reportVoidTransAmntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=28)]
        [System.Xml.Serialization.XmlArrayItemAttribute("reportCorrLine", IsNullable=false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportCorrLine[] reportCorrLines {
            get {
                return this.reportCorrLinesField;
            }
            set {
                this.reportCorrLinesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=29)]
        [System.Xml.Serialization.XmlArrayItemAttribute("reportPriceInquiry", IsNullable=false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry[] reportPriceInquiries {
            get {
                return this.reportPriceInquiriesField;
            }
            set {
                this.reportPriceInquiriesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=30)]
        [System.Xml.Serialization.XmlArrayItemAttribute("reportOtherCorr", IsNullable=false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportOtherCorr[] reportOtherCorrs {
            get {
                return this.reportOtherCorrsField;
            }
            set {
                this.reportOtherCorrsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=31)]
        public string reportReceiptDeliveryNum {
            get {
                return this.reportReceiptDeliveryNumField;
            }
            set {
                this.reportReceiptDeliveryNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public decimal reportReceiptDeliveryAmnt {
            get {
                return this.reportReceiptDeliveryAmntField;
            }
            set {
                this.reportReceiptDeliveryAmntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=33)]
        public string reportTrainingNum {
            get {
                return this.reportTrainingNumField;
            }
            set {
                this.reportTrainingNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=34)]
        public decimal reportTrainingAmnt {
            get {
                return this.reportTrainingAmntField;
            }
            set {
                this.reportTrainingAmntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=35)]
        public auditfileCompanyLocationCashregisterEventEventReportReportCreditSales reportCreditSales {
            get {
                return this.reportCreditSalesField;
            }
            set {
                this.reportCreditSalesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=36)]
        public auditfileCompanyLocationCashregisterEventEventReportReportCreditMemos reportCreditMemos {
            get {
                return this.reportCreditMemosField;
            }
            set {
                this.reportCreditMemosField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=37)]
        [System.Xml.Serialization.XmlArrayItemAttribute("reportPayIn", IsNullable=false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportPayIn[] reportPayIns {
            get {
                return this.reportPayInsField;
            }
            set {
                this.reportPayInsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=38)]
        [System.Xml.Serialization.XmlArrayItemAttribute("reportPayOut", IsNullable=false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportPayOut[] reportPayOuts {
            get {
                return this.reportPayOutsField;
            }
            set {
                this.reportPayOutsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=39)]
        public decimal reportGrandTotalSales {
            get {
                return this.reportGrandTotalSalesField;
            }
            set {
                this.reportGrandTotalSalesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=40)]
        public decimal reportGrandTotalReturn {
            get {
                return this.reportGrandTotalReturnField;
            }
            set {
                this.reportGrandTotalReturnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=41)]
        public decimal reportGrandTotalSalesNet {
            get {
                return this.reportGrandTotalSalesNetField;
            }
            set {
                this.reportGrandTotalSalesNetField = value;
            }
        }
    }
}
