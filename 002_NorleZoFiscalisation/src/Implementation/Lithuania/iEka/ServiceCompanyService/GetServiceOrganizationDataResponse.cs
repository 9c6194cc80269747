using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService
{
    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://service-company.ieka.vmi.lt")]
    public partial class GetServiceOrganizationDataResponse
    {

        private OperationStatus statusField;

        private Error errorField;

        private string certificateNoField;

        private System.DateTime certificateValidFromField;

        private bool certificateValidFromFieldSpecified;

        private System.DateTime certificateValidToField;

        private bool certificateValidToFieldSpecified;

        private ServicedCashRegisterModel[] servicedCashRegisterModelsField;

        private CertifiedEmployee[] certifiedEmployeesField;

        private Certificate[] securityModuleIntermediateCertificatesField;

        private Certificate[] transportModuleIntermediateCertificatesField;

        [XmlElementAttribute(Order = 0)]
        public OperationStatus status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        [XmlElementAttribute(Order = 1)]
        public Error error
        {
            get
            {
                return this.errorField;
            }
            set
            {
                this.errorField = value;
            }
        }

        [XmlElementAttribute(Order = 2)]
        public string certificateNo
        {
            get
            {
                return this.certificateNoField;
            }
            set
            {
                this.certificateNoField = value;
            }
        }

        [XmlElementAttribute(DataType = "date", Order = 3)]
        public System.DateTime certificateValidFrom
        {
            get
            {
                return this.certificateValidFromField;
            }
            set
            {
                this.certificateValidFromField = value;
            }
        }

        [XmlIgnoreAttribute()]
        public bool certificateValidFromSpecified
        {
            get
            {
                return this.certificateValidFromFieldSpecified;
            }
            set
            {
                this.certificateValidFromFieldSpecified = value;
            }
        }

        [XmlElementAttribute(DataType = "date", Order = 4)]
        public System.DateTime certificateValidTo
        {
            get
            {
                return this.certificateValidToField;
            }
            set
            {
                this.certificateValidToField = value;
            }
        }

        [XmlIgnoreAttribute()]
        public bool certificateValidToSpecified
        {
            get
            {
                return this.certificateValidToFieldSpecified;
            }
            set
            {
                this.certificateValidToFieldSpecified = value;
            }
        }

        [XmlArrayAttribute(Order = 5)]
        [XmlArrayItemAttribute("servicedCashRegisterModel", IsNullable = false)]
        public ServicedCashRegisterModel[] servicedCashRegisterModels
        {
            get
            {
                return this.servicedCashRegisterModelsField;
            }
            set
            {
                this.servicedCashRegisterModelsField = value;
            }
        }

        [XmlArrayAttribute(Order = 6)]
        [XmlArrayItemAttribute("employee", IsNullable = false)]
        public CertifiedEmployee[] certifiedEmployees
        {
            get
            {
                return this.certifiedEmployeesField;
            }
            set
            {
                this.certifiedEmployeesField = value;
            }
        }

        [XmlArrayAttribute(Order = 7)]
        [XmlArrayItemAttribute("certificate", IsNullable = false)]
        public Certificate[] securityModuleIntermediateCertificates
        {
            get
            {
                return this.securityModuleIntermediateCertificatesField;
            }
            set
            {
                this.securityModuleIntermediateCertificatesField = value;
            }
        }

        [XmlArrayAttribute(Order = 8)]
        [XmlArrayItemAttribute("certificate", IsNullable = false)]
        public Certificate[] transportModuleIntermediateCertificates
        {
            get
            {
                return this.transportModuleIntermediateCertificatesField;
            }
            set
            {
                this.transportModuleIntermediateCertificatesField = value;
            }
        }
    }

    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://service-company.ieka.vmi.lt")]
    public partial class Error
    {

        private string errorCodeField;

        private Description[] descriptionsField;

        [XmlElementAttribute(Order = 0)]
        public string errorCode
        {
            get
            {
                return this.errorCodeField;
            }
            set
            {
                this.errorCodeField = value;
            }
        }

        [XmlArrayAttribute(Order = 1)]
        [XmlArrayItemAttribute("description", IsNullable = false)]
        public Description[] descriptions
        {
            get
            {
                return this.descriptionsField;
            }
            set
            {
                this.descriptionsField = value;
            }
        }
    }

    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://service-company.ieka.vmi.lt")]
    public partial class Description
    {

        private Locale localeField;

        private string errorMessageField;

        [XmlElementAttribute(Order = 0)]
        public Locale locale
        {
            get
            {
                return this.localeField;
            }
            set
            {
                this.localeField = value;
            }
        }

        [XmlElementAttribute(Order = 1)]
        public string errorMessage
        {
            get
            {
                return this.errorMessageField;
            }
            set
            {
                this.errorMessageField = value;
            }
        }
    }

    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://service-company.ieka.vmi.lt")]
    public partial class Certificate
    {

        private string certIDField;

        private System.DateTime validFromField;

        private System.DateTime validToField;
        
        private string remarksField;

        [XmlElementAttribute(Order = 0)]
        public string certID
        {
            get
            {
                return this.certIDField;
            }
            set
            {
                this.certIDField = value;
            }
        }

        [XmlElementAttribute(DataType = "date", Order = 1)]
        public System.DateTime validFrom
        {
            get
            {
                return this.validFromField;
            }
            set
            {
                this.validFromField = value;
            }
        }

        [XmlElementAttribute(DataType = "date", Order = 2)]
        public System.DateTime validTo
        {
            get
            {
                return this.validToField;
            }
            set
            {
                this.validToField = value;
            }
        }

        [XmlElementAttribute(Order = 3)]
        public string remarks
        {
            get
            {
                return this.remarksField;
            }
            set
            {
                this.remarksField = value;
            }
        }
    }

    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://service-company.ieka.vmi.lt")]
    public partial class CertifiedEmployee
    {

        private long idField;

        private string personCodeField;

        private string fullNameField;

        private CertifiedEmployeeStateEnum stateField;

        private string certificateNoField;

        private System.DateTime certificateValidFromField;

        private System.DateTime certificateValidToField;

        private bool certificateValidToFieldSpecified;

        private ServicedCashRegisterModel[] servicedCashRegisterModelsField;

        [XmlElementAttribute(Order = 0)]
        public long id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [XmlElementAttribute(Order = 1)]
        public string personCode
        {
            get
            {
                return this.personCodeField;
            }
            set
            {
                this.personCodeField = value;
            }
        }

        [XmlElementAttribute(Order = 2)]
        public string fullName
        {
            get
            {
                return this.fullNameField;
            }
            set
            {
                this.fullNameField = value;
            }
        }

        [XmlElementAttribute(Order = 3)]
        public CertifiedEmployeeStateEnum state
        {
            get
            {
                return this.stateField;
            }
            set
            {
                this.stateField = value;
            }
        }

        [XmlElementAttribute(Order = 4)]
        public string certificateNo
        {
            get
            {
                return this.certificateNoField;
            }
            set
            {
                this.certificateNoField = value;
            }
        }

        [XmlElementAttribute(DataType = "date", Order = 5)]
        public System.DateTime certificateValidFrom
        {
            get
            {
                return this.certificateValidFromField;
            }
            set
            {
                this.certificateValidFromField = value;
            }
        }

        [XmlElementAttribute(DataType = "date", Order = 6)]
        public System.DateTime certificateValidTo
        {
            get
            {
                return this.certificateValidToField;
            }
            set
            {
                this.certificateValidToField = value;
            }
        }

        [XmlIgnoreAttribute()]
        public bool certificateValidToSpecified
        {
            get
            {
                return this.certificateValidToFieldSpecified;
            }
            set
            {
                this.certificateValidToFieldSpecified = value;
            }
        }

        [XmlArrayAttribute(Order = 7)]
        [XmlArrayItemAttribute("servicedCashRegisterModel", IsNullable = false)]
        public ServicedCashRegisterModel[] servicedCashRegisterModels
        {
            get
            {
                return this.servicedCashRegisterModelsField;
            }
            set
            {
                this.servicedCashRegisterModelsField = value;
            }
        }
    }

    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://service-company.ieka.vmi.lt")]
    public partial class ServicedCashRegisterModel
    {

        private ServicedCashRegisterModelState stateField;

        private System.DateTime validFromField;

        private System.DateTime validToField;

        private bool validToFieldSpecified;

        private CashRegisterModel cashRegisterModelField;

        [XmlElementAttribute(Order = 0)]
        public ServicedCashRegisterModelState state
        {
            get
            {
                return this.stateField;
            }
            set
            {
                this.stateField = value;
            }
        }

        [XmlElementAttribute(DataType = "date", Order = 1)]
        public System.DateTime validFrom
        {
            get
            {
                return this.validFromField;
            }
            set
            {
                this.validFromField = value;
            }
        }

        [XmlElementAttribute(DataType = "date", Order = 2)]
        public System.DateTime validTo
        {
            get
            {
                return this.validToField;
            }
            set
            {
                this.validToField = value;
            }
        }

        [XmlIgnoreAttribute()]
        public bool validToSpecified
        {
            get
            {
                return this.validToFieldSpecified;
            }
            set
            {
                this.validToFieldSpecified = value;
            }
        }

        [XmlElementAttribute(Order = 3)]
        public CashRegisterModel cashRegisterModel
        {
            get
            {
                return this.cashRegisterModelField;
            }
            set
            {
                this.cashRegisterModelField = value;
            }
        }
    }

    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://service-company.ieka.vmi.lt")]
    public partial class CashRegisterModel
    {

        private CashRegisterModelStateEnum stateField;

        private long modelNoField;

        private string modelCategoryField;

        private string modelTypeField;

        private string modelFullNameField;

        private string securityModuleTypeField;

        private string securityModuleNameField;

        private Version[] cashRegisterHardwareVersionsField;

        private Version[] cashRegisterSoftwareVersionsField;

        private Version[] securityModuleHardwareVersionsField;

        private Version[] securityModuleSoftwareVersionsField;

        private System.DateTime validFromField;

        private System.DateTime validToField;

        private bool validToFieldSpecified;

        [XmlElementAttribute(Order = 0)]
        public CashRegisterModelStateEnum state
        {
            get
            {
                return this.stateField;
            }
            set
            {
                this.stateField = value;
            }
        }

        [XmlElementAttribute(Order = 1)]
        public long modelNo
        {
            get
            {
                return this.modelNoField;
            }
            set
            {
                this.modelNoField = value;
            }
        }

        [XmlElementAttribute(Order = 2)]
        public string modelCategory
        {
            get
            {
                return this.modelCategoryField;
            }
            set
            {
                this.modelCategoryField = value;
            }
        }

        [XmlElementAttribute(Order = 3)]
        public string modelType
        {
            get
            {
                return this.modelTypeField;
            }
            set
            {
                this.modelTypeField = value;
            }
        }

        [XmlElementAttribute(Order = 4)]
        public string modelFullName
        {
            get
            {
                return this.modelFullNameField;
            }
            set
            {
                this.modelFullNameField = value;
            }
        }

        [XmlElementAttribute(Order = 5)]
        public string securityModuleType
        {
            get
            {
                return this.securityModuleTypeField;
            }
            set
            {
                this.securityModuleTypeField = value;
            }
        }

        [XmlElementAttribute(Order = 6)]
        public string securityModuleName
        {
            get
            {
                return this.securityModuleNameField;
            }
            set
            {
                this.securityModuleNameField = value;
            }
        }

        [XmlArrayAttribute(Order = 7)]
        [XmlArrayItemAttribute("version", IsNullable = false)]
        public Version[] cashRegisterHardwareVersions
        {
            get
            {
                return this.cashRegisterHardwareVersionsField;
            }
            set
            {
                this.cashRegisterHardwareVersionsField = value;
            }
        }

        [XmlArrayAttribute(Order = 8)]
        [XmlArrayItemAttribute("version", IsNullable = false)]
        public Version[] cashRegisterSoftwareVersions
        {
            get
            {
                return this.cashRegisterSoftwareVersionsField;
            }
            set
            {
                this.cashRegisterSoftwareVersionsField = value;
            }
        }

        [XmlArrayAttribute(Order = 9)]
        [XmlArrayItemAttribute("version", IsNullable = false)]
        public Version[] securityModuleHardwareVersions
        {
            get
            {
                return this.securityModuleHardwareVersionsField;
            }
            set
            {
                this.securityModuleHardwareVersionsField = value;
            }
        }

        [XmlArrayAttribute(Order = 10)]
        [XmlArrayItemAttribute("version", IsNullable = false)]
        public Version[] securityModuleSoftwareVersions
        {
            get
            {
                return this.securityModuleSoftwareVersionsField;
            }
            set
            {
                this.securityModuleSoftwareVersionsField = value;
            }
        }

        [XmlElementAttribute(DataType = "date", Order = 11)]
        public System.DateTime validFrom
        {
            get
            {
                return this.validFromField;
            }
            set
            {
                this.validFromField = value;
            }
        }

        [XmlElementAttribute(DataType = "date", Order = 12)]
        public System.DateTime validTo
        {
            get
            {
                return this.validToField;
            }
            set
            {
                this.validToField = value;
            }
        }

        [XmlIgnoreAttribute()]
        public bool validToSpecified
        {
            get
            {
                return this.validToFieldSpecified;
            }
            set
            {
                this.validToFieldSpecified = value;
            }
        }
    }

    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://service-company.ieka.vmi.lt")]
    public partial class Version
    {

        private long idField;

        private string versionNameField;

        private string descriptionField;

        private System.DateTime validFromField;

        private System.DateTime validToField;

        private bool validToFieldSpecified;

        [XmlElementAttribute(Order = 0)]
        public long id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [XmlElementAttribute(Order = 1)]
        public string versionName
        {
            get
            {
                return this.versionNameField;
            }
            set
            {
                this.versionNameField = value;
            }
        }

        [XmlElementAttribute(Order = 2)]
        public string description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        [XmlElementAttribute(DataType = "date", Order = 3)]
        public System.DateTime validFrom
        {
            get
            {
                return this.validFromField;
            }
            set
            {
                this.validFromField = value;
            }
        }

        [XmlElementAttribute(DataType = "date", Order = 4)]
        public System.DateTime validTo
        {
            get
            {
                return this.validToField;
            }
            set
            {
                this.validToField = value;
            }
        }

        [XmlIgnoreAttribute()]
        public bool validToSpecified
        {
            get
            {
                return this.validToFieldSpecified;
            }
            set
            {
                this.validToFieldSpecified = value;
            }
        }
    }
}
