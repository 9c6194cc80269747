using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model {
    /// <summary>
    /// InfoResponse
    /// </summary>
    [DataContract(Name = "InfoResponse")]
    public class InfoResponse : IValidatableObject
    {
        /// <summary>
        /// Gets or Sets HealthState
        /// </summary>
        [DataMember(Name = "healthState", IsRequired = true, EmitDefaultValue = true)]
        public TseHealthState HealthState { get; set; }

        /// <summary>
        /// Gets or Sets InitializationState
        /// </summary>
        [DataMember(Name = "initializationState", IsRequired = true, EmitDefaultValue = true)]
        public TseInitializationState InitializationState { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="InfoResponse" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected InfoResponse() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="InfoResponse" /> class.
        /// </summary>
        /// <param name="transactionSignaturesPerMonth">transactionSignaturesPerMonth (required).</param>
        /// <param name="productType">productType (required).</param>
        /// <param name="creditClientId">creditClientId (required).</param>
        /// <param name="createdAt">createdAt (required).</param>
        /// <param name="deactivatedAt">deactivatedAt (required).</param>
        /// <param name="certificationId">certificationId (required).</param>
        /// <param name="publicKey">publicKey (required).</param>
        /// <param name="healthState">healthState (required) (default to TseHealthState.Started).</param>
        /// <param name="storageCapacity">storageCapacity (required).</param>
        /// <param name="storageUsed">storageUsed (required).</param>
        /// <param name="initializationState">initializationState (required) (default to TseInitializationState.Initialized).</param>
        /// <param name="timeUntilNextSelfTest">timeUntilNextSelfTest (required).</param>
        /// <param name="numStartedTransactions">numStartedTransactions (required).</param>
        /// <param name="maxStartedTransactions">maxStartedTransactions (required).</param>
        /// <param name="createdSignatures">createdSignatures (required).</param>
        /// <param name="numRegisteredClients">numRegisteredClients (required).</param>
        /// <param name="maxRegisteredClients">maxRegisteredClients (required).</param>
        /// <param name="certificateExpirationDate">certificateExpirationDate (required).</param>
        /// <param name="maxUpdateDelay">maxUpdateDelay (required).</param>
        /// <param name="softwareVersion">softwareVersion (required).</param>
        /// <param name="certificateChain">certificateChain (required).</param>
        /// <param name="serialNumber">serialNumber (required).</param>
        /// <param name="logTimeFormat">logTimeFormat (required).</param>
        /// <param name="signatureAlgorithm">signatureAlgorithm (required).</param>
        /// <param name="productTypeUsage">productTypeUsage (required).</param>
        /// <param name="metadata">metadata (required).</param>
        public InfoResponse(object transactionSignaturesPerMonth = default(object), string productType = default(string), string creditClientId = default(string), int createdAt = default(int), int? deactivatedAt = default(int?), string certificationId = default(string), string publicKey = default(string), TseHealthState healthState = TseHealthState.Started, int storageCapacity = default(int), int storageUsed = default(int), TseInitializationState initializationState = TseInitializationState.Initialized, int timeUntilNextSelfTest = default(int), int numStartedTransactions = default(int), int maxStartedTransactions = default(int), int createdSignatures = default(int), int numRegisteredClients = default(int), int maxRegisteredClients = default(int), int certificateExpirationDate = default(int), int maxUpdateDelay = default(int), string softwareVersion = default(string), string certificateChain = default(string), string serialNumber = default(string), string logTimeFormat = default(string), string signatureAlgorithm = default(string), ProductTypeUsage productTypeUsage = default(ProductTypeUsage), string metadata = default(string))
        {
            // to ensure "transactionSignaturesPerMonth" is required (not null)
            if (transactionSignaturesPerMonth == null)
            {
                // transactionSignaturesPerMonth is typed object, so any non-null value passes. Its
                // shape is not checked here.
                throw new ArgumentNullException("transactionSignaturesPerMonth is a required property for InfoResponse and cannot be null");
            }
            else
            {
                // Stored as given. After deserialization this is whatever Newtonsoft.Json produced
                // for the value, not a specific C# type.
                this.TransactionSignaturesPerMonth = transactionSignaturesPerMonth;
            }

            // to ensure "productType" is required (not null)
            if (productType == null)
            {
                // String members are checked for null only. Empty strings are accepted throughout
                // this constructor.
                throw new ArgumentNullException("productType is a required property for InfoResponse and cannot be null");
            }
            else
            {
                this.ProductType = productType;
            }

            // to ensure "creditClientId" is required (not null)
            if (creditClientId == null)
            {
                // The checks run in parameter order. The first null throws, and later arguments
                // are not examined.
                throw new ArgumentNullException("creditClientId is a required property for InfoResponse and cannot be null");
            }
            else
            {
                this.CreditClientId = creditClientId;
            }
            // CreatedAt, like the other int members, has no range check. Omitting it stores 0.
            this.CreatedAt = createdAt;

            // to ensure "deactivatedAt" is required (not null)
            if (deactivatedAt == null)
            {
                // DeactivatedAt is declared int? but null is rejected here, so instances built
                // with this constructor always hold a value. Deserialized instances skip this
                // check and may still hold null.
                throw new ArgumentNullException("deactivatedAt is a required property for InfoResponse and cannot be null");
            }
            else
            {
                // Assigning the non-null int? keeps it nullable. Readers should still handle null
                // for instances that came from JSON.
                this.DeactivatedAt = deactivatedAt;
            }

            // to ensure "certificationId" is required (not null)
            if (certificationId == null)
            {
                // This throw happens after earlier members were assigned. It still leaves no
                // usable instance, because construction is abandoned.
                throw new ArgumentNullException("certificationId is a required property for InfoResponse and cannot be null");
            }
            else
            {
                this.CertificationId = certificationId;
            }

            // to ensure "publicKey" is required (not null)
            if (publicKey == null)
            {
                // PublicKey is kept as the string received. No format or length is checked.
                throw new ArgumentNullException("publicKey is a required property for InfoResponse and cannot be null");
            }
            else
            {
                this.PublicKey = publicKey;
            }
            // HealthState defaults to TseHealthState.Started when omitted. Code reading it cannot tell
            // an explicit Started from a missing argument.
            this.HealthState = healthState;
            // StorageCapacity and StorageUsed are not checked against each other, so StorageUsed
            // may exceed StorageCapacity. Code computing free space, for example 100 - 30 = 70,
            // should allow for a negative result.
            this.StorageCapacity = storageCapacity;
            this.StorageUsed = storageUsed;
            // InitializationState defaults to TseInitializationState.Initialized when omitted, not
            // to the enum's zero value.
            this.InitializationState = initializationState;
            this.TimeUntilNextSelfTest = timeUntilNextSelfTest;
            // No check ties NumStartedTransactions to MaxStartedTransactions. The same holds for
            // NumRegisteredClients and MaxRegisteredClients, so counts above their maxima are
            // stored as given.
            this.NumStartedTransactions = numStartedTransactions;
            this.MaxStartedTransactions = maxStartedTransactions;
            this.CreatedSignatures = createdSignatures;
            this.NumRegisteredClients = numRegisteredClients;
            this.MaxRegisteredClients = maxRegisteredClients;
            // CertificateExpirationDate is an int copied as is. No date conversion happens in this
            // class.
            this.CertificateExpirationDate = certificateExpirationDate;
            this.MaxUpdateDelay = maxUpdateDelay;

            // to ensure "softwareVersion" is required (not null)
            if (softwareVersion == null)
            {
                // The remaining reference members repeat the null-only rule. Each throws
                // ArgumentNullException before the ones after it are checked.
                throw new ArgumentNullException("softwareVersion is a required property for InfoResponse and cannot be null");
            }
            else
            {
                this.SoftwareVersion = softwareVersion;
            }

            // to ensure "certificateChain" is required (not null)
            if (certificateChain == null)
            {
                // CertificateChain is a single string. It is not split or parsed into certificates
                // here.
                throw new ArgumentNullException("certificateChain is a required property for InfoResponse and cannot be null");
            }
            else
            {
                this.CertificateChain = certificateChain;
            }

            // to ensure "serialNumber" is required (not null)
            if (serialNumber == null)
            {
                throw new ArgumentNullException("serialNumber is a required property for InfoResponse and cannot be null");
            }
            else
            {
                this.SerialNumber = serialNumber;
            }

            // to ensure "logTimeFormat" is required (not null)
            if (logTimeFormat == null)
            {
                throw new ArgumentNullException("logTimeFormat is a required property for InfoResponse and cannot be null");
            }
            else
            {
                this.LogTimeFormat = logTimeFormat;
            }

            // to ensure "signatureAlgorithm" is required (not null)
            if (signatureAlgorithm == null)
            {
                throw new ArgumentNullException("signatureAlgorithm is a required property for InfoResponse and cannot be null");
            }
            else
            {
                this.SignatureAlgorithm = signatureAlgorithm;
            }

            // to ensure "productTypeUsage" is required (not null)
            if (productTypeUsage == null)
            {
                // ProductTypeUsage is compared with null, so this check only applies when that
                // type is a reference or nullable type.
                throw new ArgumentNullException("productTypeUsage is a required property for InfoResponse and cannot be null");
            }
            else
            {
                this.ProductTypeUsage = productTypeUsage;
            }

            // to ensure "metadata" is required (not null)
            if (metadata == null)
            {
                // Metadata is the last member checked. Only after it passes is construction
                // complete.
                throw new ArgumentNullException("metadata is a required property for InfoResponse and cannot be null");
            }
            else
            {
                this.Metadata = metadata;
            }

        }

        /// <summary>
        /// Gets or Sets TransactionSignaturesPerMonth
        /// </summary>
        [DataMember(Name = "transactionSignaturesPerMonth", IsRequired = true, EmitDefaultValue = true)]
        public object TransactionSignaturesPerMonth { get; set; }

        /// <summary>
        /// Gets or Sets ProductType
        /// </summary>
        [DataMember(Name = "productType", IsRequired = true, EmitDefaultValue = true)]
        public string ProductType { get; set; }

        /// <summary>
        /// Gets or Sets CreditClientId
        /// </summary>
        [DataMember(Name = "creditClientId", IsRequired = true, EmitDefaultValue = true)]
        public string CreditClientId { get; set; }

        /// <summary>
        /// Gets or Sets CreatedAt
        /// </summary>
        [DataMember(Name = "createdAt", IsRequired = true, EmitDefaultValue = true)]
        public int CreatedAt { get; set; }

        /// <summary>
        /// Gets or Sets DeactivatedAt
        /// </summary>
        [DataMember(Name = "deactivatedAt", IsRequired = true, EmitDefaultValue = true)]
        public int? DeactivatedAt { get; set; }

        /// <summary>
        /// Gets or Sets CertificationId
        /// </summary>
        [DataMember(Name = "certificationId", IsRequired = true, EmitDefaultValue = true)]
        public string CertificationId { get; set; }

        /// <summary>
        /// Gets or Sets PublicKey
        /// </summary>
        [DataMember(Name = "publicKey", IsRequired = true, EmitDefaultValue = true)]
        public string PublicKey { get; set; }

        /// <summary>
        /// Gets or Sets StorageCapacity
        /// </summary>
        [DataMember(Name = "storageCapacity", IsRequired = true, EmitDefaultValue = true)]
        public int StorageCapacity { get; set; }

        /// <summary>
        /// Gets or Sets StorageUsed
        /// </summary>
        [DataMember(Name = "storageUsed", IsRequired = true, EmitDefaultValue = true)]
        public int StorageUsed { get; set; }

        /// <summary>
        /// Gets or Sets TimeUntilNextSelfTest
        /// </summary>
        [DataMember(Name = "timeUntilNextSelfTest", IsRequired = true, EmitDefaultValue = true)]
        public int TimeUntilNextSelfTest { get; set; }

        /// <summary>
        /// Gets or Sets NumStartedTransactions
        /// </summary>
        [DataMember(Name = "numStartedTransactions", IsRequired = true, EmitDefaultValue = true)]
        public int NumStartedTransactions { get; set; }

        /// <summary>
        /// Gets or Sets MaxStartedTransactions
        /// </summary>
        [DataMember(Name = "maxStartedTransactions", IsRequired = true, EmitDefaultValue = true)]
        public int MaxStartedTransactions { get; set; }

        /// <summary>
        /// Gets or Sets CreatedSignatures
        /// </summary>
        [DataMember(Name = "createdSignatures", IsRequired = true, EmitDefaultValue = true)]
        public int CreatedSignatures { get; set; }

        /// <summary>
        /// Gets or Sets NumRegisteredClients
        /// </summary>
        [DataMember(Name = "numRegisteredClients", IsRequired = true, EmitDefaultValue = true)]
        public int NumRegisteredClients { get; set; }

        /// <summary>
        /// Gets or Sets MaxRegisteredClients
        /// </summary>
        [DataMember(Name = "maxRegisteredClients", IsRequired = true, EmitDefaultValue = true)]
        public int MaxRegisteredClients { get; set; }

        /// <summary>
        /// Gets or Sets CertificateExpirationDate
        /// </summary>
        [DataMember(Name = "certificateExpirationDate", IsRequired = true, EmitDefaultValue = true)]
        public int CertificateExpirationDate { get; set; }

        /// <summary>
        /// Gets or Sets MaxUpdateDelay
        /// </summary>
        [DataMember(Name = "maxUpdateDelay", IsRequired = true, EmitDefaultValue = true)]
        public int MaxUpdateDelay { get; set; }

        /// <summary>
        /// Gets or Sets SoftwareVersion
        /// </summary>
        [DataMember(Name = "softwareVersion", IsRequired = true, EmitDefaultValue = true)]
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Gets or Sets CertificateChain
        /// </summary>
        [DataMember(Name = "certificateChain", IsRequired = true, EmitDefaultValue = true)]
        public string CertificateChain { get; set; }

        /// <summary>
        /// Gets or Sets SerialNumber
        /// </summary>
        [DataMember(Name = "serialNumber", IsRequired = true, EmitDefaultValue = true)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or Sets LogTimeFormat
        /// </summary>
        [DataMember(Name = "logTimeFormat", IsRequired = true, EmitDefaultValue = true)]
        public string LogTimeFormat { get; set; }

        /// <summary>
        /// Gets or Sets SignatureAlgorithm
        /// </summary>
        [DataMember(Name = "signatureAlgorithm", IsRequired = true, EmitDefaultValue = true)]
        public string SignatureAlgorithm { get; set; }

        /// <summary>
        /// Gets or Sets ProductTypeUsage
        /// </summary>
        [DataMember(Name = "productTypeUsage", IsRequired = true, EmitDefaultValue = true)]
        public ProductTypeUsage ProductTypeUsage { get; set; }

        /// <summary>
        /// Gets or Sets Metadata
        /// </summary>
        [DataMember(Name = "metadata", IsRequired = true, EmitDefaultValue = true)]
        public string Metadata { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Every guarantee of this constructor is skipped on deserialization, which uses the
            // protected constructor. Members may be null or 0 there despite IsRequired.
            var sb = new StringBuilder();
            sb.Append("class InfoResponse {\n");
            // An object prints through its own ToString, so a deserialized JSON value prints as
            // its JSON text.
            sb.Append("  TransactionSignaturesPerMonth: ").Append(TransactionSignaturesPerMonth).Append("\n");
            sb.Append("  ProductType: ").Append(ProductType).Append("\n");
            sb.Append("  CreditClientId: ").Append(CreditClientId).Append("\n");
            sb.Append("  CreatedAt: ").Append(CreatedAt).Append("\n");
            // A null DeactivatedAt appends nothing, leaving the label empty.
            sb.Append("  DeactivatedAt: ").Append(DeactivatedAt).Append("\n");
            sb.Append("  CertificationId: ").Append(CertificationId).Append("\n");
            // PublicKey and CertificateChain are printed in full, which can make this text long.
            sb.Append("  PublicKey: ").Append(PublicKey).Append("\n");
            sb.Append("  HealthState: ").Append(HealthState).Append("\n");
            sb.Append("  StorageCapacity: ").Append(StorageCapacity).Append("\n");
            sb.Append("  StorageUsed: ").Append(StorageUsed).Append("\n");
            sb.Append("  InitializationState: ").Append(InitializationState).Append("\n");
            sb.Append("  TimeUntilNextSelfTest: ").Append(TimeUntilNextSelfTest).Append("\n");
            sb.Append("  NumStartedTransactions: ").Append(NumStartedTransactions).Append("\n");
            sb.Append("  MaxStartedTransactions: ").Append(MaxStartedTransactions).Append("\n");
            sb.Append("  CreatedSignatures: ").Append(CreatedSignatures).Append("\n");
            sb.Append("  NumRegisteredClients: ").Append(NumRegisteredClients).Append("\n");
            sb.Append("  MaxRegisteredClients: ").Append(MaxRegisteredClients).Append("\n");
            sb.Append("  CertificateExpirationDate: ").Append(CertificateExpirationDate).Append("\n");
            sb.Append("  MaxUpdateDelay: ").Append(MaxUpdateDelay).Append("\n");
            sb.Append("  SoftwareVersion: ").Append(SoftwareVersion).Append("\n");
            sb.Append("  CertificateChain: ").Append(CertificateChain).Append("\n");
            sb.Append("  SerialNumber: ").Append(SerialNumber).Append("\n");
            sb.Append("  LogTimeFormat: ").Append(LogTimeFormat).Append("\n");
            sb.Append("  SignatureAlgorithm: ").Append(SignatureAlgorithm).Append("\n");
            // ProductTypeUsage prints through its own ToString override, if it has one. Otherwise
            // it prints its type name.
            sb.Append("  ProductTypeUsage: ").Append(ProductTypeUsage).Append("\n");
            sb.Append("  Metadata: ").Append(Metadata).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson() {
            // Member names come from DataMember. Because EmitDefaultValue = true, zeros and nulls
            // are written too, not left out.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Always yields nothing, so no property, including the Num/Max pairs, is validated
            // here.
            yield break;
        }
    }
}
