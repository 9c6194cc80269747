namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterDataManagementSMService
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Error", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class Error {
        
        private string errorCodeField;
        
        private Error.descriptionsType descriptionsField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string errorCode {
            get {
                return this.errorCodeField;
            }
            set {
                this.errorCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=1)]
        public Error.descriptionsType descriptions {
            get {
                return this.descriptionsField;
            }
            set {
                this.descriptionsField = value;
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="Error.descriptionsType", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", ItemName="description")]
        public class descriptionsType : System.Collections.Generic.List<Description> {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Description", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class Description {
        
        private Locale localeField;
        
        private string errorMessageField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public Locale locale {
            get {
                return this.localeField;
            }
            set {
                this.localeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=1)]
        public string errorMessage {
            get {
                return this.errorMessageField;
            }
            set {
                this.errorMessageField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SecurityModuleSettings", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class SecurityModuleSettings {
        
        private byte[] settingsField;
        
        private byte[] settingsSignatureField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public byte[] settings {
            get {
                return this.settingsField;
            }
            set {
                this.settingsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public byte[] settingsSignature {
            get {
                return this.settingsSignatureField;
            }
            set {
                this.settingsSignatureField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SettingsCryptogram", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class SettingsCryptogram {
        
        private System.DateTime lastUpdateField;
        
        private byte[] settingsCryptogramField;
        
        private byte[] settingsCryptogramSignatureField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.DateTime lastUpdate {
            get {
                return this.lastUpdateField;
            }
            set {
                this.lastUpdateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public byte[] settingsCryptogram {
            get {
                return this.settingsCryptogramField;
            }
            set {
                this.settingsCryptogramField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public byte[] settingsCryptogramSignature {
            get {
                return this.settingsCryptogramSignatureField;
            }
            set {
                this.settingsCryptogramSignatureField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateSecurityModuleCertificateRequest", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class UpdateSecurityModuleCertificateRequest {
        
        private string cashRegisterRegistrationIDField;
        
        private string cashRegisterRegistrationNoField;
        
        private byte[] securityModuleCertificateField;
        
        private byte[] symmetricKeyReceiptDocumentsField;
        
        private byte[] symmetricKeyReceiptDocumentsSignatureField;
        
        private byte[] symmetricKeyFiscalPreOrderDocumentField;
        
        private byte[] symmetricKeyFiscalPreOrderDocumentSignatureField;
        
        private SecurityModuleSettings securityModuleSettingsField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string cashRegisterRegistrationID {
            get {
                return this.cashRegisterRegistrationIDField;
            }
            set {
                this.cashRegisterRegistrationIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string cashRegisterRegistrationNo {
            get {
                return this.cashRegisterRegistrationNoField;
            }
            set {
                this.cashRegisterRegistrationNoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public byte[] securityModuleCertificate {
            get {
                return this.securityModuleCertificateField;
            }
            set {
                this.securityModuleCertificateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public byte[] symmetricKeyReceiptDocuments {
            get {
                return this.symmetricKeyReceiptDocumentsField;
            }
            set {
                this.symmetricKeyReceiptDocumentsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public byte[] symmetricKeyReceiptDocumentsSignature {
            get {
                return this.symmetricKeyReceiptDocumentsSignatureField;
            }
            set {
                this.symmetricKeyReceiptDocumentsSignatureField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=5)]
        public byte[] symmetricKeyFiscalPreOrderDocument {
            get {
                return this.symmetricKeyFiscalPreOrderDocumentField;
            }
            set {
                this.symmetricKeyFiscalPreOrderDocumentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=6)]
        public byte[] symmetricKeyFiscalPreOrderDocumentSignature {
            get {
                return this.symmetricKeyFiscalPreOrderDocumentSignatureField;
            }
            set {
                this.symmetricKeyFiscalPreOrderDocumentSignatureField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=7)]
        public SecurityModuleSettings securityModuleSettings {
            get {
                return this.securityModuleSettingsField;
            }
            set {
                this.securityModuleSettingsField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateSecurityModuleCertificateResponse", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class UpdateSecurityModuleCertificateResponse {
        
        private OperationStatus statusField;
        
        private string certIDField;
        
        private SettingsCryptogram settingsCryptogramField;
        
        private Error errorField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public OperationStatus status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string certID {
            get {
                return this.certIDField;
            }
            set {
                this.certIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public SettingsCryptogram settingsCryptogram {
            get {
                return this.settingsCryptogramField;
            }
            set {
                this.settingsCryptogramField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public Error error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ActivateCashRegisterRequest", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class ActivateCashRegisterRequest {
        
        private string cashRegisterRegistrationIDField;
        
        private string cashRegisterRegistrationNoField;
        
        private long certifiedEmployeeIDField;
        
        private SecurityModuleSettings securityModuleSettingsField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string cashRegisterRegistrationID {
            get {
                return this.cashRegisterRegistrationIDField;
            }
            set {
                this.cashRegisterRegistrationIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string cashRegisterRegistrationNo {
            get {
                return this.cashRegisterRegistrationNoField;
            }
            set {
                this.cashRegisterRegistrationNoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public long certifiedEmployeeID {
            get {
                return this.certifiedEmployeeIDField;
            }
            set {
                this.certifiedEmployeeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public SecurityModuleSettings securityModuleSettings {
            get {
                return this.securityModuleSettingsField;
            }
            set {
                this.securityModuleSettingsField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ActivateCashRegisterResponse", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class ActivateCashRegisterResponse {
        
        private OperationStatus statusField;
        
        private SettingsCryptogram settingsCryptogramField;
        
        private Error errorField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public OperationStatus status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public SettingsCryptogram settingsCryptogram {
            get {
                return this.settingsCryptogramField;
            }
            set {
                this.settingsCryptogramField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public Error error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeregisterCashRegisterRequest", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class DeregisterCashRegisterRequest {
        
        private string cashRegisterRegistrationIDField;
        
        private string cashRegisterRegistrationNoField;
        
        private DeregistrationReason deregistrationReasonField;
        
        private bool securityModuleDeactivatedField;
        
        private long certifiedEmployeeIDField;
        
        private SecurityModuleSettings securityModuleSettingsField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string cashRegisterRegistrationID {
            get {
                return this.cashRegisterRegistrationIDField;
            }
            set {
                this.cashRegisterRegistrationIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string cashRegisterRegistrationNo {
            get {
                return this.cashRegisterRegistrationNoField;
            }
            set {
                this.cashRegisterRegistrationNoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DeregistrationReason deregistrationReason {
            get {
                return this.deregistrationReasonField;
            }
            set {
                this.deregistrationReasonField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool securityModuleDeactivated {
            get {
                return this.securityModuleDeactivatedField;
            }
            set {
                this.securityModuleDeactivatedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=4)]
        public long certifiedEmployeeID {
            get {
                return this.certifiedEmployeeIDField;
            }
            set {
                this.certifiedEmployeeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=5)]
        public SecurityModuleSettings securityModuleSettings {
            get {
                return this.securityModuleSettingsField;
            }
            set {
                this.securityModuleSettingsField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeregisterCashRegisterResponse", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class DeregisterCashRegisterResponse {
        
        private OperationStatus statusField;
        
        private SettingsCryptogram settingsCryptogramField;
        
        private Error errorField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public OperationStatus status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public SettingsCryptogram settingsCryptogram {
            get {
                return this.settingsCryptogramField;
            }
            set {
                this.settingsCryptogramField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public Error error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateSymmetricKeyRequest", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class UpdateSymmetricKeyRequest {
        
        private string cashRegisterRegistrationIDField;
        
        private string cashRegisterRegistrationNoField;
        
        private byte[] symmetricKeyReceiptDocumentsField;
        
        private byte[] symmetricKeyReceiptDocumentsSignatureField;
        
        private byte[] symmetricKeyFiscalPreOrderDocumentField;
        
        private byte[] symmetricKeyFiscalPreOrderDocumentSignatureField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string cashRegisterRegistrationID {
            get {
                return this.cashRegisterRegistrationIDField;
            }
            set {
                this.cashRegisterRegistrationIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string cashRegisterRegistrationNo {
            get {
                return this.cashRegisterRegistrationNoField;
            }
            set {
                this.cashRegisterRegistrationNoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public byte[] symmetricKeyReceiptDocuments {
            get {
                return this.symmetricKeyReceiptDocumentsField;
            }
            set {
                this.symmetricKeyReceiptDocumentsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public byte[] symmetricKeyReceiptDocumentsSignature {
            get {
                return this.symmetricKeyReceiptDocumentsSignatureField;
            }
            set {
                this.symmetricKeyReceiptDocumentsSignatureField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=4)]
        public byte[] symmetricKeyFiscalPreOrderDocument {
            get {
                return this.symmetricKeyFiscalPreOrderDocumentField;
            }
            set {
                this.symmetricKeyFiscalPreOrderDocumentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=5)]
        public byte[] symmetricKeyFiscalPreOrderDocumentSignature {
            get {
                return this.symmetricKeyFiscalPreOrderDocumentSignatureField;
            }
            set {
                this.symmetricKeyFiscalPreOrderDocumentSignatureField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetSettingsCryptogramRequest", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class GetSettingsCryptogramRequest {

        private string cashRegisterRegistrationIDField;

        private string cashRegisterRegistrationNoField;

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string cashRegisterRegistrationID {
            get {
                return this.cashRegisterRegistrationIDField;
            }
            set {
                this.cashRegisterRegistrationIDField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string cashRegisterRegistrationNo {
            get {
                return this.cashRegisterRegistrationNoField;
            }
            set {
                this.cashRegisterRegistrationNoField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetSettingsCryptogramResponse", Namespace="http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class GetSettingsCryptogramResponse {

        private OperationStatus statusField;

        private SettingsCryptogram settingsCryptogramField;

        private Error errorField;

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public OperationStatus status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public SettingsCryptogram settingsCryptogram {
            get {
                return this.settingsCryptogramField;
            }
            set {
                this.settingsCryptogramField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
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
