namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyCashRegisterService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class CashRegisterInformation : object {
        
        private long cashRegisterModelNoField;
        
        private string cashRegisterSeriesNoField;
        
        private long cashRegisterHardwareVersionIDField;
        
        private long cashRegisterSoftwareVersionIDField;
        
        private long certifiedEmployeeIDField;
        
        private string employeeField;
        
        private string technicalPassportSerialNoField;
        
        private string technicalPassportNoField;
        
        private string securityModuleSeriesNoField;
        
        private string securityModuleIdentificationNoField;
        
        private long securityModuleHardwareVersionIDField;
        
        private long securityModuleSoftwareVersionIDField;
        
        private CashRegisterOwnerType cashRegisterOwnerTypeField;
        
        private string cashRegisterOwnerCodeField;
        
        private string cashRegisterOwnerNameField;
        
        private CashRegisterPurpose cashRegisterPurposeField;
        
        private CashRegisterPlaceType cashRegisterPlaceTypeField;
        
        private long cashRegisterAddressIdField;
        
        private OtherCashRegisterAddress otherCashRegisterAddressField;
        
        private string cashRegisterAddressNameField;
        
        private string workingNameOfCashRegisterField;
        
        private string fiscalDayNoField;
        
        private System.DateTime fiscalDayDateTimeField;
        
        private decimal gTField;
        
        private Status statusField;
        
        private string imisNoField;
        
        private CashRegisterProblem[] cashRegisterProblemsField;
        
        private bool cashRegisterModelNoFieldSpecified;
        
        private bool cashRegisterHardwareVersionIDFieldSpecified;
        
        private bool cashRegisterSoftwareVersionIDFieldSpecified;
        
        private bool certifiedEmployeeIDFieldSpecified;
        
        private bool securityModuleHardwareVersionIDFieldSpecified;
        
        private bool securityModuleSoftwareVersionIDFieldSpecified;
        
        private bool cashRegisterAddressIdFieldSpecified;
        
        private bool fiscalDayDateTimeFieldSpecified;

        private bool gTFieldSpecified;
        
        private bool statusFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long cashRegisterModelNo {
            get {
                return this.cashRegisterModelNoField;
            }
            set {
                this.cashRegisterModelNoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cashRegisterModelNoSpecified {
            get {
                return this.cashRegisterModelNoFieldSpecified;
            }
            set {
                this.cashRegisterModelNoFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string cashRegisterSeriesNo {
            get {
                return this.cashRegisterSeriesNoField;
            }
            set {
                this.cashRegisterSeriesNoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public long cashRegisterHardwareVersionID {
            get {
                return this.cashRegisterHardwareVersionIDField;
            }
            set {
                this.cashRegisterHardwareVersionIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cashRegisterHardwareVersionIDSpecified {
            get {
                return this.cashRegisterHardwareVersionIDFieldSpecified;
            }
            set {
                this.cashRegisterHardwareVersionIDFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public long cashRegisterSoftwareVersionID {
            get {
                return this.cashRegisterSoftwareVersionIDField;
            }
            set {
                this.cashRegisterSoftwareVersionIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cashRegisterSoftwareVersionIDSpecified {
            get {
                return this.cashRegisterSoftwareVersionIDFieldSpecified;
            }
            set {
                this.cashRegisterSoftwareVersionIDFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public long certifiedEmployeeID {
            get {
                return this.certifiedEmployeeIDField;
            }
            set {
                this.certifiedEmployeeIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool certifiedEmployeeIDSpecified {
            get {
                return this.certifiedEmployeeIDFieldSpecified;
            }
            set {
                this.certifiedEmployeeIDFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string employee {
            get {
                return this.employeeField;
            }
            set {
                this.employeeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string technicalPassportSerialNo {
            get {
                return this.technicalPassportSerialNoField;
            }
            set {
                this.technicalPassportSerialNoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string technicalPassportNo {
            get {
                return this.technicalPassportNoField;
            }
            set {
                this.technicalPassportNoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string securityModuleSeriesNo {
            get {
                return this.securityModuleSeriesNoField;
            }
            set {
                this.securityModuleSeriesNoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string securityModuleIdentificationNo {
            get {
                return this.securityModuleIdentificationNoField;
            }
            set {
                this.securityModuleIdentificationNoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public long securityModuleHardwareVersionID {
            get {
                return this.securityModuleHardwareVersionIDField;
            }
            set {
                this.securityModuleHardwareVersionIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool securityModuleHardwareVersionIDSpecified {
            get {
                return this.securityModuleHardwareVersionIDFieldSpecified;
            }
            set {
                this.securityModuleHardwareVersionIDFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public long securityModuleSoftwareVersionID {
            get {
                return this.securityModuleSoftwareVersionIDField;
            }
            set {
                this.securityModuleSoftwareVersionIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool securityModuleSoftwareVersionIDSpecified {
            get {
                return this.securityModuleSoftwareVersionIDFieldSpecified;
            }
            set {
                this.securityModuleSoftwareVersionIDFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public CashRegisterOwnerType cashRegisterOwnerType {
            get {
                return this.cashRegisterOwnerTypeField;
            }
            set {
                this.cashRegisterOwnerTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string cashRegisterOwnerCode {
            get {
                return this.cashRegisterOwnerCodeField;
            }
            set {
                this.cashRegisterOwnerCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public string cashRegisterOwnerName {
            get {
                return this.cashRegisterOwnerNameField;
            }
            set {
                this.cashRegisterOwnerNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public CashRegisterPurpose cashRegisterPurpose {
            get {
                return this.cashRegisterPurposeField;
            }
            set {
                this.cashRegisterPurposeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public CashRegisterPlaceType cashRegisterPlaceType {
            get {
                return this.cashRegisterPlaceTypeField;
            }
            set {
                this.cashRegisterPlaceTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public long cashRegisterAddressId {
            get {
                return this.cashRegisterAddressIdField;
            }
            set {
                this.cashRegisterAddressIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cashRegisterAddressIdSpecified {
            get {
                return this.cashRegisterAddressIdFieldSpecified;
            }
            set {
                this.cashRegisterAddressIdFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public OtherCashRegisterAddress otherCashRegisterAddress {
            get {
                return this.otherCashRegisterAddressField;
            }
            set {
                this.otherCashRegisterAddressField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string cashRegisterAddressName {
            get {
                return this.cashRegisterAddressNameField;
            }
            set {
                this.cashRegisterAddressNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string workingNameOfCashRegister {
            get {
                return this.workingNameOfCashRegisterField;
            }
            set {
                this.workingNameOfCashRegisterField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string fiscalDayNo {
            get {
                return this.fiscalDayNoField;
            }
            set {
                this.fiscalDayNoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public System.DateTime fiscalDayDateTime {
            get {
                return this.fiscalDayDateTimeField;
            }
            set {
                this.fiscalDayDateTimeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fiscalDayDateTimeSpecified {
            get {
                return this.fiscalDayDateTimeFieldSpecified;
            }
            set {
                this.fiscalDayDateTimeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public decimal GT {
            get {
                return this.gTField;
            }
            set {
                this.gTField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GTSpecified {
            get {
                return this.gTFieldSpecified;
            }
            set {
                this.gTFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public Status status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool statusSpecified {
            get {
                return this.statusFieldSpecified;
            }
            set {
                this.statusFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public string imisNo {
            get {
                return this.imisNoField;
            }
            set {
                this.imisNoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=26)]
        [System.Xml.Serialization.XmlArrayItemAttribute("cashRegisterProblem", IsNullable=false)]
        public CashRegisterProblem[] cashRegisterProblems {
            get {
                return this.cashRegisterProblemsField;
            }
            set {
                this.cashRegisterProblemsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class OtherCashRegisterAddress : object {
        
        private AddressItem municipalityField;
        
        private AddressItem settlementField;
        
        private AddressItem streetField;
        
        private string houseNoField;
        
        private string apartmentNoField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public AddressItem municipality {
            get {
                return this.municipalityField;
            }
            set {
                this.municipalityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public AddressItem settlement {
            get {
                return this.settlementField;
            }
            set {
                this.settlementField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public AddressItem street {
            get {
                return this.streetField;
            }
            set {
                this.streetField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string houseNo {
            get {
                return this.houseNoField;
            }
            set {
                this.houseNoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string apartmentNo {
            get {
                return this.apartmentNoField;
            }
            set {
                this.apartmentNoField = value;
            }
        }
    }
}
