namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class ItemCType {
        
        private string nameField;
        
        private ItemTypeType itemTypeField;
        
        private decimal quantityField;
        
        private decimal vatRateField;
        
        private decimal priceField;
        
        private string referenceReceiptIdField;
        
        private string sellerIdField;
        
        private SellerIdTypeType sellerIdTypeField;
        
        private bool sellerIdTypeFieldSpecified;
        
        private SpecialRegulationType specialRegulationField;
        
        private bool specialRegulationFieldSpecified;
        
        private string voucherNumberField;
        
        [XmlAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [XmlAttribute()]
        public ItemTypeType ItemType {
            get {
                return this.itemTypeField;
            }
            set {
                this.itemTypeField = value;
            }
        }
        
        [XmlAttribute()]
        public decimal Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        [XmlAttribute()]
        public decimal VatRate {
            get {
                return this.vatRateField;
            }
            set {
                this.vatRateField = value;
            }
        }
        
        [XmlAttribute()]
        public decimal Price {
            get {
                return this.priceField;
            }
            set {
                this.priceField = value;
            }
        }
        
        [XmlAttribute()]
        public string ReferenceReceiptId {
            get {
                return this.referenceReceiptIdField;
            }
            set {
                this.referenceReceiptIdField = value;
            }
        }
        
        [XmlAttribute()]
        public string SellerId {
            get {
                return this.sellerIdField;
            }
            set {
                this.sellerIdField = value;
            }
        }
        
        [XmlAttribute()]
        public SellerIdTypeType SellerIdType {
            get {
                return this.sellerIdTypeField;
            }
            set {
                this.sellerIdTypeField = value;
            }
        }
        
        [XmlIgnore()]
        public bool SellerIdTypeSpecified {
            get {
                return this.sellerIdTypeFieldSpecified;
            }
            set {
                this.sellerIdTypeFieldSpecified = value;
            }
        }
        
        [XmlAttribute()]
        public SpecialRegulationType SpecialRegulation {
            get {
                return this.specialRegulationField;
            }
            set {
                this.specialRegulationField = value;
            }
        }
        
        [XmlIgnore()]
        public bool SpecialRegulationSpecified {
            get {
                return this.specialRegulationFieldSpecified;
            }
            set {
                this.specialRegulationFieldSpecified = value;
            }
        }
        
        [XmlAttribute()]
        public string VoucherNumber {
            get {
                return this.voucherNumberField;
            }
            set {
                this.voucherNumberField = value;
            }
        }
    }
}
