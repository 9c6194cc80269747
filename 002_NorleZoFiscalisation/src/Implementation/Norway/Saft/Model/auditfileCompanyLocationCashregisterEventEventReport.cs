namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLocationCashregisterEventEventReport
    {

        private string reportIDField;

        private auditfileCompanyLocationCashregisterEventEventReportReportType reportTypeField;

        private string companyIdentField;

        private string companyNameField;

        private System.DateTime reportDateField;

        private string reportTimeField;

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

        public string reportID
        {
            get
            {
                return this.reportIDField;
            }
            set
            {
                this.reportIDField = value;
            }
        }

        public auditfileCompanyLocationCashregisterEventEventReportReportType reportType
        {
            get
            {
                return this.reportTypeField;
            }
            set
            {
                this.reportTypeField = value;
            }
        }

        public string companyIdent
        {
            get
            {
                return this.companyIdentField;
            }
            set
            {
                this.companyIdentField = value;
            }
        }

        public string companyName
        {
            get
            {
                return this.companyNameField;
            }
            set
            {
                this.companyNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime reportDate
        {
            get
            {
                return this.reportDateField;
            }
            set
            {
                this.reportDateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public string reportTime
        {
            get
            {
                return this.reportTimeField;
            }
            set
            {
                this.reportTimeField = value;
            }
        }

        public string registerID
        {
            get
            {
                return this.registerIDField;
            }
            set
            {
                this.registerIDField = value;
            }
        }

        public auditfileCompanyLocationCashregisterEventEventReportReportTotalCashSales reportTotalCashSales
        {
            get
            {
                return this.reportTotalCashSalesField;
            }
            set
            {
                this.reportTotalCashSalesField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("reportArtGroup", IsNullable = false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportArtGroup[] reportArtGroups
        {
            get
            {
                return this.reportArtGroupsField;
            }
            set
            {
                this.reportArtGroupsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("reportEmpArtGroup", IsNullable = false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportEmpArtGroup[] reportEmpArtGroups
        {
            get
            {
                return this.reportEmpArtGroupsField;
            }
            set
            {
                this.reportEmpArtGroupsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("reportPayment", IsNullable = false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportPayment[] reportPayments
        {
            get
            {
                return this.reportPaymentsField;
            }
            set
            {
                this.reportPaymentsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("reportEmpPayment", IsNullable = false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportEmpPayment[] reportEmpPayments
        {
            get
            {
                return this.reportEmpPaymentsField;
            }
            set
            {
                this.reportEmpPaymentsField = value;
            }
        }

        public auditfileCompanyLocationCashregisterEventEventReportReportTip reportTip
        {
            get
            {
                return this.reportTipField;
            }
            set
            {
                this.reportTipField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("reportCashSaleVat", IsNullable = false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat[] reportCashSalesVat
        {
            get
            {
                return this.reportCashSalesVatField;
            }
            set
            {
                this.reportCashSalesVatField = value;
            }
        }

        public decimal reportOpeningChangeFloat
        {
            get
            {
                return this.reportOpeningChangeFloatField;
            }
            set
            {
                this.reportOpeningChangeFloatField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("reportEmpOpeningChangeFloat", IsNullable = false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportEmpOpeningChangeFloat[] reportEmpOpeningChangeFloats
        {
            get
            {
                return this.reportEmpOpeningChangeFloatsField;
            }
            set
            {
                this.reportEmpOpeningChangeFloatsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string reportReceiptNum
        {
            get
            {
                return this.reportReceiptNumField;
            }
            set
            {
                this.reportReceiptNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string reportOpenCashBoxNum
        {
            get
            {
                return this.reportOpenCashBoxNumField;
            }
            set
            {
                this.reportOpenCashBoxNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string reportReceiptCopyNum
        {
            get
            {
                return this.reportReceiptCopyNumField;
            }
            set
            {
                this.reportReceiptCopyNumField = value;
            }
        }

        public decimal reportReceiptCopyAmnt
        {
            get
            {
                return this.reportReceiptCopyAmntField;
            }
            set
            {
                this.reportReceiptCopyAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string reportReceiptProformaNum
        {
            get
            {
                return this.reportReceiptProformaNumField;
            }
            set
            {
                this.reportReceiptProformaNumField = value;
            }
        }

        public decimal reportReceiptProformaAmnt
        {
            get
            {
                return this.reportReceiptProformaAmntField;
            }
            set
            {
                this.reportReceiptProformaAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string reportReturnNum
        {
            get
            {
                return this.reportReturnNumField;
            }
            set
            {
                this.reportReturnNumField = value;
            }
        }

        public decimal reportReturnAmnt
        {
            get
            {
                return this.reportReturnAmntField;
            }
            set
            {
                this.reportReturnAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string reportDiscountNum
        {
            get
            {
                return this.reportDiscountNumField;
            }
            set
            {
                this.reportDiscountNumField = value;
            }
        }

        public decimal reportDiscountAmnt
        {
            get
            {
                return this.reportDiscountAmntField;
            }
            set
            {
                this.reportDiscountAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string reportVoidTransNum
        {
            get
            {
                return this.reportVoidTransNumField;
            }
            set
            {
                this.reportVoidTransNumField = value;
            }
        }

        public decimal reportVoidTransAmnt
        {
            get
            {
                return this.reportVoidTransAmntField;
            }
            set
            {
                this.reportVoidTransAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("reportCorrLine", IsNullable = false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportCorrLine[] reportCorrLines
        {
            get
            {
                return this.reportCorrLinesField;
            }
            set
            {
                this.reportCorrLinesField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("reportPriceInquiry", IsNullable = false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry[] reportPriceInquiries
        {
            get
            {
                return this.reportPriceInquiriesField;
            }
            set
            {
                this.reportPriceInquiriesField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("reportOtherCorr", IsNullable = false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportOtherCorr[] reportOtherCorrs
        {
            get
            {
                return this.reportOtherCorrsField;
            }
            set
            {
                this.reportOtherCorrsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string reportReceiptDeliveryNum
        {
            get
            {
                return this.reportReceiptDeliveryNumField;
            }
            set
            {
                this.reportReceiptDeliveryNumField = value;
            }
        }

        public decimal reportReceiptDeliveryAmnt
        {
            get
            {
                return this.reportReceiptDeliveryAmntField;
            }
            set
            {
                this.reportReceiptDeliveryAmntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string reportTrainingNum
        {
            get
            {
                return this.reportTrainingNumField;
            }
            set
            {
                this.reportTrainingNumField = value;
            }
        }

        public decimal reportTrainingAmnt
        {
            get
            {
                return this.reportTrainingAmntField;
            }
            set
            {
                this.reportTrainingAmntField = value;
            }
        }

        public auditfileCompanyLocationCashregisterEventEventReportReportCreditSales reportCreditSales
        {
            get
            {
                return this.reportCreditSalesField;
            }
            set
            {
                this.reportCreditSalesField = value;
            }
        }

        public auditfileCompanyLocationCashregisterEventEventReportReportCreditMemos reportCreditMemos
        {
            get
            {
                return this.reportCreditMemosField;
            }
            set
            {
                this.reportCreditMemosField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("reportPayIn", IsNullable = false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportPayIn[] reportPayIns
        {
            get
            {
                return this.reportPayInsField;
            }
            set
            {
                this.reportPayInsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("reportPayOut", IsNullable = false)]
        public auditfileCompanyLocationCashregisterEventEventReportReportPayOut[] reportPayOuts
        {
            get
            {
                return this.reportPayOutsField;
            }
            set
            {
                this.reportPayOutsField = value;
            }
        }

        public decimal reportGrandTotalSales
        {
            get
            {
                return this.reportGrandTotalSalesField;
            }
            set
            {
                this.reportGrandTotalSalesField = value;
            }
        }

        public decimal reportGrandTotalReturn
        {
            get
            {
                return this.reportGrandTotalReturnField;
            }
            set
            {
                this.reportGrandTotalReturnField = value;
            }
        }

        public decimal reportGrandTotalSalesNet
        {
            get
            {
                return this.reportGrandTotalSalesNetField;
            }
            set
            {
                this.reportGrandTotalSalesNetField = value;
            }
        }
    }
}
