using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
using FileParameter = RestSharp.FileParameter;
using OpenAPIDateConverter = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Client.OpenAPIDateConverter;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model
{
    /// <summary>
    /// InfoVendorResponse
    /// </summary>
    [DataContract(Name = "InfoVendorResponse")]
    public class InfoVendorResponse : IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InfoVendorResponse" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected InfoVendorResponse()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="InfoVendorResponse" /> class.
        /// </summary>
        /// <param name="transactionSignaturesPerMonth">transactionSignaturesPerMonth.</param>
        /// <param name="productType">Indicating for which product type this open  cloud are available.  Different product types are used for cost based  fee granularity and can be used to implement custom  product types. (required).</param>
        /// <param name="creditClientId">creditClientId (required).</param>
        /// <param name="createdAt">Timestamp of the creation of the tse in format YYYYMMDDHHmmss.</param>
        /// <param name="deactivatedAt">Timestamp of when the tse has been deactivated in FMC in format YYYYMMDDHHmmss. Null if tse is active.  (required).</param>
        /// <param name="certificationId">certificationId (required).</param>
        /// <param name="publicKey">publicKey (required).</param>
        /// <param name="healthState">healthState (required).</param>
        /// <param name="storageCapacity">Storage capacity of the log memory in bytes.</param>
        /// <param name="storageUsed">Storage used by logs (excluding the self-test log) in bytes. (default to 0).</param>
        /// <param name="initializationState">initializationState (required).</param>
        /// <param name="timeUntilNextSelfTest">Seconds until next automatic self test. Negative values abs(value) represent the time since the due date of the next automatic self test. E.g. time until self test: 36000 -&gt; health state good; -36000 -&gt; next automatic self test due (soft error).  If the value is equal to -604800 (-7 days) the device has reached the hard error state. (required).</param>
        /// <param name="numStartedTransactions">Current count of started ongoing transactions. (required) (default to 0).</param>
        /// <param name="maxStartedTransactions">Maximum count of started ongoing transactions. (required).</param>
        /// <param name="createdSignatures">Total count of taken signatures. (required) (default to 0).</param>
        /// <param name="numRegisteredClients">Current count of registered clients. (required) (default to 0).</param>
        /// <param name="maxRegisteredClients">Maximum count of registered clients.  Depends on the configured register cashpoint closing. (required).</param>
        /// <param name="certificateExpirationDate">certificateExpirationDate (required).</param>
        /// <param name="maxUpdateDelay">Remaining seconds until emergency mode starts or null if not in test mode. Depends on the configured max update delay of the group. (required).</param>
        /// <param name="softwareVersion">Current software version of the secure element. (required).</param>
        /// <param name="certificateChain">File in wrapped .pem format containing the TSE certificate and the authority certificate chain. (required).</param>
        /// <param name="serialNumber">Serial number (required).</param>
        /// <param name="logTimeFormat">Current log time format: UTC or LOCAL. (required).</param>
        /// <param name="signatureAlgorithm">Current signature algorithm of the device. (required).</param>
        /// <param name="productTypeUsage">productTypeUsage (required).</param>
        public InfoVendorResponse(object transactionSignaturesPerMonth = default(object), string productType = default(string), string creditClientId = default(string), long createdAt = default(long), long? deactivatedAt = default(long?), string certificationId = default(string), string publicKey = default(string), TseHealthState healthState = default(TseHealthState), int storageCapacity = default(int), int storageUsed = 0, TseInitializationState initializationState = default(TseInitializationState), int timeUntilNextSelfTest = default(int), int numStartedTransactions = 0, int maxStartedTransactions = default(int), int createdSignatures = 0, int numRegisteredClients = 0, int maxRegisteredClients = default(int), int certificateExpirationDate = default(int), int? maxUpdateDelay = default(int?), string softwareVersion = default(string), string certificateChain = default(string), string serialNumber = default(string), string logTimeFormat = default(string), string signatureAlgorithm = default(string), ProductTypeUsage productTypeUsage = default(ProductTypeUsage))
        {
            // to ensure "transactionSignaturesPerMonth" is required (not null)
            this.TransactionSignaturesPerMonth = transactionSignaturesPerMonth ?? throw new ArgumentNullException("transactionSignaturesPerMonth is a required property for InfoVendorResponse and cannot be null");
            // to ensure "productType" is required (not null)
            this.ProductType = productType ?? throw new ArgumentNullException("productType is a required property for InfoVendorResponse and cannot be null");
            // to ensure "creditClientId" is required (not null)
            this.CreditClientId = creditClientId ?? throw new ArgumentNullException("creditClientId is a required property for InfoVendorResponse and cannot be null");
            // CreatedAt is a long without a null check, so an omitted argument stores 0 rather
            // than failing. A YYYYMMDDHHmmss value has fourteen digits, more than int can hold.
            this.CreatedAt = createdAt;
            // to ensure "deactivatedAt" is required (not null)
            this.DeactivatedAt = deactivatedAt ?? throw new ArgumentNullException("deactivatedAt is a required property for InfoVendorResponse and cannot be null");
            // to ensure "certificationId" is required (not null)
            this.CertificationId = certificationId ?? throw new ArgumentNullException("certificationId is a required property for InfoVendorResponse and cannot be null");
            // to ensure "publicKey" is required (not null)
            this.PublicKey = publicKey ?? throw new ArgumentNullException("publicKey is a required property for InfoVendorResponse and cannot be null");
            // The value-typed fields from here down are stored without checks. An omitted argument
            // leaves the type default, for example 0 for the counters and capacities or the first
            // member of TseHealthState, and nothing here tells that apart from a real value.
            this.HealthState = healthState;
            this.StorageCapacity = storageCapacity;
            this.StorageUsed = storageUsed;
            this.InitializationState = initializationState;
            // A negative value means the self test is overdue by abs(value) seconds. For example,
            // -36000 is ten hours overdue (soft error), and -604800 is seven days, which the
            // property comment marks as the hard error point.
            this.TimeUntilNextSelfTest = timeUntilNextSelfTest;
            // The count and its maximum are stored separately and are not compared, so a count
            // above the maximum is kept as given. Headroom is MaxStartedTransactions minus
            // NumStartedTransactions; for example, 3 started of 10 leaves 7.
            this.NumStartedTransactions = numStartedTransactions;
            this.MaxStartedTransactions = maxStartedTransactions;
            this.CreatedSignatures = createdSignatures;
            // No check ties NumRegisteredClients to MaxRegisteredClients. Free client slots are
            // the difference, for example 10 - 4 = 6.
            this.NumRegisteredClients = numRegisteredClients;
            this.MaxRegisteredClients = maxRegisteredClients;
            this.CertificateExpirationDate = certificateExpirationDate;
            // MaxUpdateDelay is nullable, so the null sent outside test mode stays null and is not
            // mistaken for zero seconds remaining.
            this.MaxUpdateDelay = maxUpdateDelay;
            // to ensure "softwareVersion" is required (not null)
            this.SoftwareVersion = softwareVersion ?? throw new ArgumentNullException("softwareVersion is a required property for InfoVendorResponse and cannot be null");
            // to ensure "certificateChain" is required (not null)
            this.CertificateChain = certificateChain ?? throw new ArgumentNullException("certificateChain is a required property for InfoVendorResponse and cannot be null");
            // to ensure "serialNumber" is required (not null)
            this.SerialNumber = serialNumber ?? throw new ArgumentNullException("serialNumber is a required property for InfoVendorResponse and cannot be null");
            // to ensure "logTimeFormat" is required (not null)
            this.LogTimeFormat = logTimeFormat ?? throw new ArgumentNullException("logTimeFormat is a required property for InfoVendorResponse and cannot be null");
            // to ensure "signatureAlgorithm" is required (not null)
            this.SignatureAlgorithm = signatureAlgorithm ?? throw new ArgumentNullException("signatureAlgorithm is a required property for InfoVendorResponse and cannot be null");
            // to ensure "productTypeUsage" is required (not null)
            this.ProductTypeUsage = productTypeUsage ?? throw new ArgumentNullException("productTypeUsage is a required property for InfoVendorResponse and cannot be null");
        }

        /// <summary>
        /// Gets or Sets TransactionSignaturesPerMonth
        /// </summary>
        [DataMember(Name = "transactionSignaturesPerMonth", IsRequired = true, EmitDefaultValue = true)]
        public object TransactionSignaturesPerMonth { get; set; }

        /// <summary>
        /// Indicating for which product type this open  cloud are available.  Different product types are used for cost based  fee granularity and can be used to implement custom  product types.
        /// </summary>
        /// <value>Indicating for which product type this open  cloud are available.  Different product types are used for cost based  fee granularity and can be used to implement custom  product types.</value>
        [DataMember(Name = "productType", IsRequired = true, EmitDefaultValue = true)]
        public string ProductType { get; set; }

        /// <summary>
        /// Gets or Sets CreditClientId
        /// </summary>
        [DataMember(Name = "creditClientId", IsRequired = true, EmitDefaultValue = true)]
        public string CreditClientId { get; set; }

        /// <summary>
        /// Timestamp of the creation of the tse in format YYYYMMDDHHmmss.
        /// </summary>
        /// <value>Timestamp of the creation of the tse in format YYYYMMDDHHmmss.</value>
        [DataMember(Name = "createdAt", IsRequired = true, EmitDefaultValue = true)]
        public long CreatedAt { get; set; }

        /// <summary>
        /// Timestamp of when the tse has been deactivated in FMC in format YYYYMMDDHHmmss. Null if tse is active. 
        /// </summary>
        /// <value>Timestamp of when the tse has been deactivated in FMC in format YYYYMMDDHHmmss. Null if tse is active. </value>
        [DataMember(Name = "deactivatedAt", IsRequired = true, EmitDefaultValue = true)]
        public long? DeactivatedAt { get; set; }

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
        /// Storage capacity of the log memory in bytes.
        /// </summary>
        /// <value>Storage capacity of the log memory in bytes.</value>
        [DataMember(Name = "storageCapacity", IsRequired = true, EmitDefaultValue = true)]
        public int StorageCapacity { get; set; }

        /// <summary>
        /// Storage used by logs (excluding the self-test log) in bytes.
        /// </summary>
        /// <value>Storage used by logs (excluding the self-test log) in bytes.</value>
        [DataMember(Name = "storageUsed", IsRequired = true, EmitDefaultValue = true)]
        public int StorageUsed { get; set; }

        /// <summary>
        /// Seconds until next automatic self test. Negative values abs(value) represent the time since the due date of the next automatic self test. E.g. time until self test: 36000 -> health state good; -36000 -> next automatic self test due (soft error).  If the value is equal to -604800 (-7 days) the device has reached the hard error state.
        /// </summary>
        /// <value>Seconds until next automatic self test. Negative values abs(value) represent the time since the due date of the next automatic self test. E.g. time until self test: 36000 -> health state good; -36000 -> next automatic self test due (soft error).  If the value is equal to -604800 (-7 days) the device has reached the hard error state.</value>
        [DataMember(Name = "timeUntilNextSelfTest", IsRequired = true, EmitDefaultValue = true)]
        public int TimeUntilNextSelfTest { get; set; }

        /// <summary>
        /// Current count of started ongoing transactions.
        /// </summary>
        /// <value>Current count of started ongoing transactions.</value>
        [DataMember(Name = "numStartedTransactions", IsRequired = true, EmitDefaultValue = true)]
        public int NumStartedTransactions { get; set; }

        /// <summary>
        /// Maximum count of started ongoing transactions.
        /// </summary>
        /// <value>Maximum count of started ongoing transactions.</value>
        [DataMember(Name = "maxStartedTransactions", IsRequired = true, EmitDefaultValue = true)]
        public int MaxStartedTransactions { get; set; }

        /// <summary>
        /// Total count of taken signatures.
        /// </summary>
        /// <value>Total count of taken signatures.</value>
        [DataMember(Name = "createdSignatures", IsRequired = true, EmitDefaultValue = true)]
        public int CreatedSignatures { get; set; }

        /// <summary>
        /// Current count of registered clients.
        /// </summary>
        /// <value>Current count of registered clients.</value>
        [DataMember(Name = "numRegisteredClients", IsRequired = true, EmitDefaultValue = true)]
        public int NumRegisteredClients { get; set; }

        /// <summary>
        /// Maximum count of registered clients.  Depends on the configured register cashpoint closing.
        /// </summary>
        /// <value>Maximum count of registered clients.  Depends on the configured register cashpoint closing.</value>
        [DataMember(Name = "maxRegisteredClients", IsRequired = true, EmitDefaultValue = true)]
        public int MaxRegisteredClients { get; set; }

        /// <summary>
        /// Gets or Sets CertificateExpirationDate
        /// </summary>
        [DataMember(Name = "certificateExpirationDate", IsRequired = true, EmitDefaultValue = true)]
        public int CertificateExpirationDate { get; set; }

        /// <summary>
        /// Remaining seconds until emergency mode starts or null if not in test mode. Depends on the configured max update delay of the group.
        /// </summary>
        /// <value>Remaining seconds until emergency mode starts or null if not in test mode. Depends on the configured max update delay of the group.</value>
        [DataMember(Name = "maxUpdateDelay", IsRequired = true, EmitDefaultValue = true)]
        public int? MaxUpdateDelay { get; set; }

        /// <summary>
        /// Current software version of the secure element.
        /// </summary>
        /// <value>Current software version of the secure element.</value>
        [DataMember(Name = "softwareVersion", IsRequired = true, EmitDefaultValue = true)]
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// File in wrapped .pem format containing the TSE certificate and the authority certificate chain.
        /// </summary>
        /// <value>File in wrapped .pem format containing the TSE certificate and the authority certificate chain.</value>
        [DataMember(Name = "certificateChain", IsRequired = true, EmitDefaultValue = true)]
        public string CertificateChain { get; set; }

        /// <summary>
        /// Serial number
        /// </summary>
        /// <value>Serial number</value>
        [DataMember(Name = "serialNumber", IsRequired = true, EmitDefaultValue = true)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Current log time format: UTC or LOCAL.
        /// </summary>
        /// <value>Current log time format: UTC or LOCAL.</value>
        [DataMember(Name = "logTimeFormat", IsRequired = true, EmitDefaultValue = true)]
        public string LogTimeFormat { get; set; }

        /// <summary>
        /// Current signature algorithm of the device.
        /// </summary>
        /// <value>Current signature algorithm of the device.</value>
        [DataMember(Name = "signatureAlgorithm", IsRequired = true, EmitDefaultValue = true)]
        public string SignatureAlgorithm { get; set; }

        /// <summary>
        /// Gets or Sets ProductTypeUsage
        /// </summary>
        [DataMember(Name = "productTypeUsage", IsRequired = true, EmitDefaultValue = true)]
        public ProductTypeUsage ProductTypeUsage { get; set; }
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
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Every field is written in declaration order with a trailing newline.
            // CertificateChain is appended whole, so a PEM chain spreads across many lines of this
            // output, and PublicKey is printed as it stands.
            StringBuilder sb = new StringBuilder();
            sb.Append("class InfoVendorResponse {\n");
            // TransactionSignaturesPerMonth is typed as object, so this prints whatever its
            // runtime type's ToString gives.
            sb.Append("  TransactionSignaturesPerMonth: ").Append(TransactionSignaturesPerMonth).Append("\n");
            sb.Append("  ProductType: ").Append(ProductType).Append("\n");
            sb.Append("  CreditClientId: ").Append(CreditClientId).Append("\n");
            sb.Append("  CreatedAt: ").Append(CreatedAt).Append("\n");
            // A null DeactivatedAt appends nothing after the label, so an active device shows an
            // empty value here.
            sb.Append("  DeactivatedAt: ").Append(DeactivatedAt).Append("\n");
            sb.Append("  CertificationId: ").Append(CertificationId).Append("\n");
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
            sb.Append("  ProductTypeUsage: ").Append(ProductTypeUsage).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Serialisation goes through Newtonsoft with its default settings apart from
            // indentation, so field names and null handling follow the DataMember attributes and
            // the library defaults.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // This yields no results, so DataAnnotations validation always passes for this type.
            // The only enforced rules are the constructor's null checks.
            yield break;
        }
    }
}
