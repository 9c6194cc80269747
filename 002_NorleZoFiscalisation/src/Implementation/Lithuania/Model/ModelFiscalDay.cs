using System;
using System.Diagnostics;
using System.Xml.Serialization;

#pragma warning disable 1591

namespace NorleZo.Fiscalisation.Implementation.Lithuania.Model {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class FiscalDay {
        
        private DocumentFiscalAmounts documentFiscalAmountsField;
        
        private OtherCashCollectionOperation[] otherCashCollectionOperationsField;
        
        private FiscalDayPayments fiscalDayPaymentsField;
        
        private Corrections correctionsField;
        
        private DailyData dailyDataField;
        
        private CashBalanceDetail[] cashBalanceDetailsField;
        
        private Counters countersField;
        
        private FiscalDayTaxData fiscalDayTaxDataField;
        
        private AdditionalData additionalDataField;
        
        /// <remarks/>
        public DocumentFiscalAmounts documentFiscalAmounts {
            get {
                return this.documentFiscalAmountsField;
            }
            set {
                this.documentFiscalAmountsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("otherCashCollectionOperation", IsNullable=false)]
        public OtherCashCollectionOperation[] otherCashCollectionOperations {
            get {
                return this.otherCashCollectionOperationsField;
            }
            set {
                this.otherCashCollectionOperationsField = value;
            }
        }
        
        /// <remarks/>
        public FiscalDayPayments fiscalDayPayments {
            get {
                return this.fiscalDayPaymentsField;
            }
            set {
                this.fiscalDayPaymentsField = value;
            }
        }
        
        /// <remarks/>
        public Corrections corrections {
            get {
                return this.correctionsField;
            }
            set {
                this.correctionsField = value;
            }
        }
        
        /// <remarks/>
        public DailyData dailyData {
            get {
                return this.dailyDataField;
            }
            set {
                this.dailyDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("cashBalanceDetail", IsNullable=false)]
        public CashBalanceDetail[] cashBalanceDetails {
            get {
                return this.cashBalanceDetailsField;
            }
            set {
                this.cashBalanceDetailsField = value;
            }
        }
        
        /// <remarks/>
        public Counters counters {
            get {
                return this.countersField;
            }
            set {
                this.countersField = value;
            }
        }
        
        /// <remarks/>
        public FiscalDayTaxData fiscalDayTaxData {
            get {
                return this.fiscalDayTaxDataField;
            }
            set {
                this.fiscalDayTaxDataField = value;
            }
        }
        
        /// <remarks/>
        public AdditionalData additionalData {
            get {
                return this.additionalDataField;
            }
            set {
                this.additionalDataField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class FiscalDayPayments {
        
        private decimal totalAmountToPayField;
        
        private PaymentDetail[] paymentDetailsField;
        
        private PayoutDetail[] payoutDetailsField;
        
        /// <remarks/>
        public decimal totalAmountToPay {
            get {
                return this.totalAmountToPayField;
            }
            set {
                this.totalAmountToPayField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("paymentDetail", IsNullable=false)]
        public PaymentDetail[] paymentDetails {
            get {
                return this.paymentDetailsField;
            }
            set {
                this.paymentDetailsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("payoutDetail", IsNullable=false)]
        public PayoutDetail[] payoutDetails {
            get {
                return this.payoutDetailsField;
            }
            set {
                this.payoutDetailsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class DailyData {
        
        private System.DateTime periodStartDateTimeField;
        
        private System.DateTime periodEndDateTimeField;
        
        private int receiptQuantityField;
        
        private int otherDocumentsQuantityField;
        
        private int canceledReceiptsDocumentsQuantityField;
        
        private decimal canceledReceiptsDocumentsAmountField;
        
        private int gasStationOperationViolationDocumentsQuantityField;
        
        private bool gasStationOperationViolationDocumentsQuantityFieldSpecified;
        
        /// <remarks/>
        public System.DateTime periodStartDateTime {
            get {
                return this.periodStartDateTimeField;
            }
            set {
                this.periodStartDateTimeField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime periodEndDateTime {
            get {
                return this.periodEndDateTimeField;
            }
            set {
                this.periodEndDateTimeField = value;
            }
        }
        
        /// <remarks/>
        public int receiptQuantity {
            get {
                return this.receiptQuantityField;
            }
            set {
                this.receiptQuantityField = value;
            }
        }
        
        /// <remarks/>
        public int otherDocumentsQuantity {
            get {
                return this.otherDocumentsQuantityField;
            }
            set {
                this.otherDocumentsQuantityField = value;
            }
        }
        
        /// <remarks/>
        public int canceledReceiptsDocumentsQuantity {
            get {
                return this.canceledReceiptsDocumentsQuantityField;
            }
            set {
                this.canceledReceiptsDocumentsQuantityField = value;
            }
        }
        
        /// <remarks/>
        public decimal canceledReceiptsDocumentsAmount {
            get {
                return this.canceledReceiptsDocumentsAmountField;
            }
            set {
                this.canceledReceiptsDocumentsAmountField = value;
            }
        }
        
        /// <remarks/>
        public int gasStationOperationViolationDocumentsQuantity {
            get {
                return this.gasStationOperationViolationDocumentsQuantityField;
            }
            set {
                this.gasStationOperationViolationDocumentsQuantityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool gasStationOperationViolationDocumentsQuantitySpecified {
            get {
                return this.gasStationOperationViolationDocumentsQuantityFieldSpecified;
            }
            set {
                this.gasStationOperationViolationDocumentsQuantityFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class CashBalanceDetail {
        
        private string cashCurrencyField;
        
        private decimal cashAmountField;
        
        private decimal insertionOperationCashAmountField;
        
        private int insertionOperationCashQuantityField;
        
        private decimal withdrawalOperationCashAmountField;
        
        private int withdrawalOperationCashQuantityField;
        
        /// <remarks/>
        public string cashCurrency {
            get {
                return this.cashCurrencyField;
            }
            set {
                this.cashCurrencyField = value;
            }
        }
        
        /// <remarks/>
        public decimal cashAmount {
            get {
                return this.cashAmountField;
            }
            set {
                this.cashAmountField = value;
            }
        }
        
        /// <remarks/>
        public decimal insertionOperationCashAmount {
            get {
                return this.insertionOperationCashAmountField;
            }
            set {
                this.insertionOperationCashAmountField = value;
            }
        }
        
        /// <remarks/>
        public int insertionOperationCashQuantity {
            get {
                return this.insertionOperationCashQuantityField;
            }
            set {
                this.insertionOperationCashQuantityField = value;
            }
        }
        
        /// <remarks/>
        public decimal withdrawalOperationCashAmount {
            get {
                return this.withdrawalOperationCashAmountField;
            }
            set {
                this.withdrawalOperationCashAmountField = value;
            }
        }
        
        /// <remarks/>
        public int withdrawalOperationCashQuantity {
            get {
                return this.withdrawalOperationCashQuantityField;
            }
            set {
                this.withdrawalOperationCashQuantityField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class Counters {
        
        private decimal gTSalesField;
        
        private decimal gTSalesTaxAmountField;
        
        private decimal gTBuyingField;
        
        private bool gTBuyingFieldSpecified;
        
        /// <remarks/>
        public decimal GTSales {
            get {
                return this.gTSalesField;
            }
            set {
                this.gTSalesField = value;
            }
        }
        
        /// <remarks/>
        public decimal GTSalesTaxAmount {
            get {
                return this.gTSalesTaxAmountField;
            }
            set {
                this.gTSalesTaxAmountField = value;
            }
        }
        
        /// <remarks/>
        public decimal GTBuying {
            get {
                return this.gTBuyingField;
            }
            set {
                this.gTBuyingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GTBuyingSpecified {
            get {
                return this.gTBuyingFieldSpecified;
            }
            set {
                this.gTBuyingFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class FiscalDayTaxData {
        
        private System.DateTime lastTaxChangeDateTimeField;
        
        private string taxChangeNumberField;
        
        private FiscalDayTaxTable[] fiscalDayTaxTablesField;
        
        /// <remarks/>
        public System.DateTime lastTaxChangeDateTime {
            get {
                return this.lastTaxChangeDateTimeField;
            }
            set {
                this.lastTaxChangeDateTimeField = value;
            }
        }
        
        /// <remarks/>
        public string taxChangeNumber {
            get {
                return this.taxChangeNumberField;
            }
            set {
                this.taxChangeNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("fiscalDayTaxTable", IsNullable=false)]
        public FiscalDayTaxTable[] fiscalDayTaxTables {
            get {
                return this.fiscalDayTaxTablesField;
            }
            set {
                this.fiscalDayTaxTablesField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class FiscalDayTaxTable {
        
        private string taxRateField;
        
        private string taxDescriptionField;
        
        /// <remarks/>
        public string taxRate {
            get {
                return this.taxRateField;
            }
            set {
                this.taxRateField = value;
            }
        }
        
        /// <remarks/>
        public string taxDescription {
            get {
                return this.taxDescriptionField;
            }
            set {
                this.taxDescriptionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class AdditionalData {
        
        private SpecialGoodsSale[] specialGoodsSalesField;
        
        private PreOrderDocuments preOrderDocumentsField;
        
        private TechnicalRefueling[] technicalRefuelingsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("specialGoodsSale", IsNullable=false)]
        public SpecialGoodsSale[] specialGoodsSales {
            get {
                return this.specialGoodsSalesField;
            }
            set {
                this.specialGoodsSalesField = value;
            }
        }
        
        /// <remarks/>
        public PreOrderDocuments preOrderDocuments {
            get {
                return this.preOrderDocumentsField;
            }
            set {
                this.preOrderDocumentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("technicalRefueling", IsNullable=false)]
        public TechnicalRefueling[] technicalRefuelings {
            get {
                return this.technicalRefuelingsField;
            }
            set {
                this.technicalRefuelingsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class SpecialGoodsSale {
        
        private string goodsGroupField;
        
        private string goodsField;
        
        private decimal goodsTotalSalesQuantityField;
        
        private bool goodsTotalSalesQuantityFieldSpecified;
        
        private decimal goodsTotalSalesAmountField;
        
        /// <remarks/>
        public string goodsGroup {
            get {
                return this.goodsGroupField;
            }
            set {
                this.goodsGroupField = value;
            }
        }
        
        /// <remarks/>
        public string goods {
            get {
                return this.goodsField;
            }
            set {
                this.goodsField = value;
            }
        }
        
        /// <remarks/>
        public decimal goodsTotalSalesQuantity {
            get {
                return this.goodsTotalSalesQuantityField;
            }
            set {
                this.goodsTotalSalesQuantityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool goodsTotalSalesQuantitySpecified {
            get {
                return this.goodsTotalSalesQuantityFieldSpecified;
            }
            set {
                this.goodsTotalSalesQuantityFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public decimal goodsTotalSalesAmount {
            get {
                return this.goodsTotalSalesAmountField;
            }
            set {
                this.goodsTotalSalesAmountField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class PreOrderDocuments {
        
        private int preOrderTotalQuantityField;
        
        private int preOrderTransfToAccomodInvQuantityField;
        
        private int preOrderTotalUnpaidQuantityField;
        
        private decimal preOrderTotalAmountField;
        
        private decimal preOrderTransfToAccomodInvAmountField;
        
        private decimal preOrderTotalUnpaidAmountField;
        
        /// <remarks/>
        public int preOrderTotalQuantity {
            get {
                return this.preOrderTotalQuantityField;
            }
            set {
                this.preOrderTotalQuantityField = value;
            }
        }
        
        /// <remarks/>
        public int preOrderTransfToAccomodInvQuantity {
            get {
                return this.preOrderTransfToAccomodInvQuantityField;
            }
            set {
                this.preOrderTransfToAccomodInvQuantityField = value;
            }
        }
        
        /// <remarks/>
        public int preOrderTotalUnpaidQuantity {
            get {
                return this.preOrderTotalUnpaidQuantityField;
            }
            set {
                this.preOrderTotalUnpaidQuantityField = value;
            }
        }
        
        /// <remarks/>
        public decimal preOrderTotalAmount {
            get {
                return this.preOrderTotalAmountField;
            }
            set {
                this.preOrderTotalAmountField = value;
            }
        }
        
        /// <remarks/>
        public decimal preOrderTransfToAccomodInvAmount {
            get {
                return this.preOrderTransfToAccomodInvAmountField;
            }
            set {
                this.preOrderTransfToAccomodInvAmountField = value;
            }
        }
        
        /// <remarks/>
        public decimal preOrderTotalUnpaidAmount {
            get {
                return this.preOrderTotalUnpaidAmountField;
            }
            set {
                this.preOrderTotalUnpaidAmountField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class TechnicalRefueling {
        
        private string fuelTypeField;
        
        private string fuelField;
        
        private decimal fuelQuantityField;
        
        /// <remarks/>
        public string fuelType {
            get {
                return this.fuelTypeField;
            }
            set {
                this.fuelTypeField = value;
            }
        }
        
        /// <remarks/>
        public string fuel {
            get {
                return this.fuelField;
            }
            set {
                this.fuelField = value;
            }
        }
        
        /// <remarks/>
        public decimal fuelQuantity {
            get {
                return this.fuelQuantityField;
            }
            set {
                this.fuelQuantityField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://payments.uploader.ieka.vmi.lt/payload")]
    [System.Xml.Serialization.XmlRootAttribute("packageDocuments", Namespace="http://payments.uploader.ieka.vmi.lt/payload", IsNullable=false)]
    public partial class PackageDocuments {
        
        private PackageHeader packageHeaderField;
        
        private Document[] documentsField;
        
        /// <remarks/>
        public PackageHeader packageHeader {
            get {
                return this.packageHeaderField;
            }
            set {
                this.packageHeaderField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("document", IsNullable=false)]
        public Document[] documents {
            get {
                return this.documentsField;
            }
            set {
                this.documentsField = value;
            }
        }
    }
}
#pragma warning restore 1591
