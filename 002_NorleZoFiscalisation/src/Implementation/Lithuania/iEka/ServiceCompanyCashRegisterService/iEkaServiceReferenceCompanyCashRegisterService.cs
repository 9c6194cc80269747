namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyCashRegisterService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class AddressItem {
        
        private int identifierField;

        private bool identifierFieldSpecified;

        private string nameField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool identifierSpecified {
            get {
                return this.identifierFieldSpecified;
            }
            set {
                this.identifierFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class CashRegisterProblem {
        
        private Problem problemField;

        private System.DateTime problemDateField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Problem problem {
            get {
                return this.problemField;
            }
            set {
                this.problemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=1)]
        public System.DateTime problemDate {
            get {
                return this.problemDateField;
            }
            set {
                this.problemDateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class GetServicedUserCashRegistersRequest {
        
        private string personCodeField;

        private string nameField;

        private string surnameField;

        private int pageField;

        private int pageSizeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string personCode {
            get {
                return this.personCodeField;
            }
            set {
                this.personCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string surname {
            get {
                return this.surnameField;
            }
            set {
                this.surnameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int page {
            get {
                return this.pageField;
            }
            set {
                this.pageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int pageSize {
            get {
                return this.pageSizeField;
            }
            set {
                this.pageSizeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class GetServicedCashRegisterInformationByRegistrationIDResponse {
        
        private OperationStatus statusField;

        private CashRegisterInformation cashRegisterInformationField;

        private TransportModuleCertificateStatusEnum transportModuleCertificateStatusField;

        private bool transportModuleCertificateStatusFieldSpecified;

        private System.DateTime transportModuleCertificateValidToField;

        private bool transportModuleCertificateValidToFieldSpecified;

        private SecurityModuleCertificateStatusEnum securityModuleCertificateStatusField;

        private bool securityModuleCertificateStatusFieldSpecified;

        private System.DateTime securityModuleCertificateValidToField;

        private bool securityModuleCertificateValidToFieldSpecified;

        private Error errorField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public OperationStatus status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public CashRegisterInformation cashRegisterInformation {
            get {
                return this.cashRegisterInformationField;
            }
            set {
                this.cashRegisterInformationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public TransportModuleCertificateStatusEnum transportModuleCertificateStatus {
            get {
                return this.transportModuleCertificateStatusField;
            }
            set {
                this.transportModuleCertificateStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transportModuleCertificateStatusSpecified {
            get {
                return this.transportModuleCertificateStatusFieldSpecified;
            }
            set {
                this.transportModuleCertificateStatusFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public System.DateTime transportModuleCertificateValidTo {
            get {
                return this.transportModuleCertificateValidToField;
            }
            set {
                this.transportModuleCertificateValidToField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transportModuleCertificateValidToSpecified {
            get {
                return this.transportModuleCertificateValidToFieldSpecified;
            }
            set {
                this.transportModuleCertificateValidToFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public SecurityModuleCertificateStatusEnum securityModuleCertificateStatus {
            get {
                return this.securityModuleCertificateStatusField;
            }
            set {
                this.securityModuleCertificateStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool securityModuleCertificateStatusSpecified {
            get {
                return this.securityModuleCertificateStatusFieldSpecified;
            }
            set {
                this.securityModuleCertificateStatusFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public System.DateTime securityModuleCertificateValidTo {
            get {
                return this.securityModuleCertificateValidToField;
            }
            set {
                this.securityModuleCertificateValidToField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool securityModuleCertificateValidToSpecified {
            get {
                return this.securityModuleCertificateValidToFieldSpecified;
            }
            set {
                this.securityModuleCertificateValidToFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public Error error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class GetServicedCashRegisterInformationByRegistrationIDRequest {
        
        private string cashRegisterRegistrationIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string cashRegisterRegistrationID {
            get {
                return this.cashRegisterRegistrationIDField;
            }
            set {
                this.cashRegisterRegistrationIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class UpdateCashRegisterResponse {
        
        private OperationStatus statusField;

        private Error errorField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public OperationStatus status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public Error error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class UpdateCashRegisterRequest {
        
        private string cashRegisterRegistrationIDField;

        private string cashRegisterRegistrationNoField;

        private CashRegisterInformation cashRegisterInfoField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string cashRegisterRegistrationID {
            get {
                return this.cashRegisterRegistrationIDField;
            }
            set {
                this.cashRegisterRegistrationIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string cashRegisterRegistrationNo {
            get {
                return this.cashRegisterRegistrationNoField;
            }
            set {
                this.cashRegisterRegistrationNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public CashRegisterInformation cashRegisterInfo {
            get {
                return this.cashRegisterInfoField;
            }
            set {
                this.cashRegisterInfoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class ReregisterCashRegisterResponse {
        
        private OperationStatus statusField;

        private string cashRegisterRegistrationIDField;

        private Error errorField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public OperationStatus status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string cashRegisterRegistrationID {
            get {
                return this.cashRegisterRegistrationIDField;
            }
            set {
                this.cashRegisterRegistrationIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public Error error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class ReregisterCashRegisterRequest {
        
        private string cashRegisterRegistrationIDField;

        private string cashRegisterRegistrationNoField;

        private string securityModuleRegistrationNoField;

        private long certifiedEmployeeIDField;

        private bool certifiedEmployeeIDFieldSpecified;

        private string employeeField;

        private string technicalPassportSerialNoField;

        private string technicalPassportNoField;

        private CashRegisterOwnerType cashRegisterOwnerTypeField;

        private string cashRegisterOwnerCodeField;

        private string cashRegisterOwnerNameField;

        private CashRegisterPlaceType cashRegisterPlaceTypeField;

        private long cashRegisterAddressIdField;

        private bool cashRegisterAddressIdFieldSpecified;

        private OtherCashRegisterAddress otherCashRegisterAddressField;

        private string cashRegisterAddressNameField;

        private string workingNameOfCashRegisterField;

        private string fiscalDayNoField;

        private System.DateTime fiscalDayDateTimeField;

        private bool fiscalDayDateTimeFieldSpecified;

        private decimal gtField;

        private bool gtFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string cashRegisterRegistrationID {
            get {
                return this.cashRegisterRegistrationIDField;
            }
            set {
                this.cashRegisterRegistrationIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string cashRegisterRegistrationNo {
            get {
                return this.cashRegisterRegistrationNoField;
            }
            set {
                this.cashRegisterRegistrationNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string securityModuleRegistrationNo {
            get {
                return this.securityModuleRegistrationNoField;
            }
            set {
                this.securityModuleRegistrationNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public long certifiedEmployeeID {
            get {
                return this.certifiedEmployeeIDField;
            }
            set {
                this.certifiedEmployeeIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool certifiedEmployeeIDSpecified {
            get {
                return this.certifiedEmployeeIDFieldSpecified;
            }
            set {
                this.certifiedEmployeeIDFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string employee {
            get {
                return this.employeeField;
            }
            set {
                this.employeeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string technicalPassportSerialNo {
            get {
                return this.technicalPassportSerialNoField;
            }
            set {
                this.technicalPassportSerialNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string technicalPassportNo {
            get {
                return this.technicalPassportNoField;
            }
            set {
                this.technicalPassportNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public CashRegisterOwnerType cashRegisterOwnerType {
            get {
                return this.cashRegisterOwnerTypeField;
            }
            set {
                this.cashRegisterOwnerTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string cashRegisterOwnerCode {
            get {
                return this.cashRegisterOwnerCodeField;
            }
            set {
                this.cashRegisterOwnerCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string cashRegisterOwnerName {
            get {
                return this.cashRegisterOwnerNameField;
            }
            set {
                this.cashRegisterOwnerNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public CashRegisterPlaceType cashRegisterPlaceType {
            get {
                return this.cashRegisterPlaceTypeField;
            }
            set {
                this.cashRegisterPlaceTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public long cashRegisterAddressId {
            get {
                return this.cashRegisterAddressIdField;
            }
            set {
                this.cashRegisterAddressIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cashRegisterAddressIdSpecified {
            get {
                return this.cashRegisterAddressIdFieldSpecified;
            }
            set {
                this.cashRegisterAddressIdFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public OtherCashRegisterAddress otherCashRegisterAddress {
            get {
                return this.otherCashRegisterAddressField;
            }
            set {
                this.otherCashRegisterAddressField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string cashRegisterAddressName {
            get {
                return this.cashRegisterAddressNameField;
            }
            set {
                this.cashRegisterAddressNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public string workingNameOfCashRegister {
            get {
                return this.workingNameOfCashRegisterField;
            }
            set {
                this.workingNameOfCashRegisterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string fiscalDayNo {
            get {
                return this.fiscalDayNoField;
            }
            set {
                this.fiscalDayNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public System.DateTime fiscalDayDateTime {
            get {
                return this.fiscalDayDateTimeField;
            }
            set {
                this.fiscalDayDateTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fiscalDayDateTimeSpecified {
            get {
                return this.fiscalDayDateTimeFieldSpecified;
            }
            set {
                this.fiscalDayDateTimeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public decimal GT {
            get {
                return this.gtField;
            }
            set {
                this.gtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GTSpecified {
            get {
                return this.gtFieldSpecified;
            }
            set {
                this.gtFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class UpdateCashRegisterAddressResponse {
        
        private OperationStatus statusField;

        private Error errorField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public OperationStatus status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public Error error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
    }
}
