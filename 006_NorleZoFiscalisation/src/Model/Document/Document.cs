using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using NorleZo.Common.Globalization;
using NorleZo.Fiscalisation.Implementation.Denmark;
using System.IO;
using NorleZo.Fiscalisation.Model.AuditLog;

namespace NorleZo.Fiscalisation.Model.Document
{
	/// <summary>
	/// Model for document transmitted from pos system with all details (payments, positions).
	/// </summary>
	public sealed class Document : DocumentValidationBase
	{
        #region Constants

        /// <summary>
        /// Once this amount is exceeded, an additional document does not need to be processed by fiscalisation standard.
        /// </summary>
        public const int SmallAmountInvoiceMaxAmount = 250;

        /// <summary>
        /// Name of additional paymemt field to declare the voucher id.
        /// </summary>
        public const string VoucherIdFieldName = "VoucherId";

        public const string CLOSING_CLOSEMONTH = "CLOSEMONTH";

        #endregion Constants

        #region Properties

        /// <summary>
        /// Gets or sets the additional fields.
        /// </summary>
        /// <value>
        /// The additional fields.
        /// </value>
        /// <remarks>
        /// Dictionary with additional information which will be added to the fiscal hash chain.
        /// </remarks>
        public Dictionary<string, string> AdditionalFields { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets or sets the positions.
        /// </summary>
        /// <value>
        /// The positions.
        /// </value>
        [Required]
        public List<DocumentPositionBase> Positions { get; set; } = new List<DocumentPositionBase>();

        /// <summary>
        /// Gets or sets the payments.
        /// </summary>
        /// <value>
        /// The payments.
        /// </value>
        public List<DocumentPayment> Payments { get; set; } = new List<DocumentPayment>();

        /// <summary>
        /// Additional header information (e.g. for dynamic graphics)
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> AdditionalHeader { get; set; } = new List<string>();

        /// <summary>
        /// Additional footer information (e.g. for dynamic graphics)
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> AdditionalFooter { get; set; } = new List<string>();

        /// <summary>
        /// Backing property for read only fiscal response additional fields
        /// </summary>
        [JsonProperty(nameof(FiscalAdditionalFields))]
        internal Dictionary<string, object> FiscalAdditionalFieldsInternal { get; } = new Dictionary<string, object>();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Document"/> class.
        /// </summary>
        public Document()
        {
            // AllocationGroups starts empty rather than null, so the LongTermOrder check reports
            // it as missing and does not fail on null.
            this.AllocationGroups = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Document"/> class with fiscal response data.
        /// </summary>
        /// <param name="response">Fiscal response.</param>
        public Document(FiscalResponse response) : this()
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            this.SetFiscalResponse(response);
        }

        #region Common

        /// <summary>
        /// Gets the model version of fiscal module.
        /// </summary>
        /// <value>
        /// The model version.
        /// </value>
        public string ModelVersion
        {
            get
            {
                // This is a fixed model version, independent of the assembly version.
                return new Version(1, 7, 2).ToString();
            }
        }

        /// <summary>
        /// Gets or sets the unique client identifier (physical cash registry device).
        /// </summary>
        /// <value>
        /// The unique client identifier.
        /// </value>
        [Required]
        public Guid UniqueClientId { get; set; }

        /// <summary>
        /// Unique id of cash register combining unique client id and country specific cash register id (also named business establishment number).
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string UniqueCashRegisterId { get; internal set; }

        /// <summary>
        /// Gets or sets the version of application which transmitted the document to fiscal module.
        /// </summary>
        /// <value>
        /// The application version.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Gets or sets the version id of the application which transmitted the document to fiscal module.
        /// </summary>
        /// <value>
        /// An incremental application version number.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ApplicationVersionId { get; set; }

        /// <summary>
        /// Gets or sets the previsou version of application which transmitted the document to fiscal module.
        /// </summary>
        /// <value>
        /// The application version.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ApplicationVersionPrevious { get; set; }

        /// <summary>
        /// Gets or sets the version of fiscal module.
        /// </summary>
        /// <value>
        /// The fiscal module version.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string FiscalModuleVersion { get; set; }

        /// <summary>
        /// Gets or sets the version of the local country fiscal module (Germany only).
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string FiscalCountryModuleVersion { get; set; }

        /// <summary>
        /// Gets or sets the name of software which transmitted the document to fiscal module.
        /// </summary>
        /// <value>
        /// The name of the software.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SoftwareName { get; set; }

        /// <summary>
        /// Gets or sets the NorleZo receipt identifier.
        /// </summary>
        /// <remarks>Used for NTAG voucher extensions only.</remarks>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string NorleZoReceiptId { get; set; }

        /// <summary>
        /// Gets or sets the automatic vat calculation type.
        /// </summary>
        /// <value>
        /// The automatic vat calculation type.
        /// </value>
        public AutomaticVatCalculation AutomaticVatCalculation { get; set; }

        /// <summary>
        /// Gets or sets the allowed vat deviation.
        /// </summary>
        /// <value>
        /// The allowed vat deviation.
        /// </value>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal AllowedVatDeviation { get; set; }

        /// <summary>
        /// Print count of document (for various parts of documents).
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete]
        public int? PrintCount { get; set; }

        /// <summary>
        /// Print count of Proforma document (for various parts of documents).
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete]
        public int? ProformaPrintCount { get; set; }

        /// <summary>
        /// Print count of Delivery document (for various parts of documents).
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete]
        public int? DeliveryPrintCount { get; set; }

        /// <summary>
        /// Gets or sets the terminal slave id.
        /// </summary>
        /// <remarks>
        /// The terminal slave id is used if multiple printers are used.
        /// The fiscalisation module reads this id and checks for valid set of positions.
        /// If the setting <code>PerformPositionSmearingAccordingToTerminalSlaveId</code> is set to <code>true</code>
        /// the TerminalSlaveId is used to do position smearing.
        /// In this special case no extra (negative) position is created but instead the positions are assigned
        /// to different printer preventing missing positions on receipts.
        /// </remarks>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string TerminalSlaveId { get; set; }

        /// <summary>
        /// Additionally used for some graphical information (e.g for the sweden version of the module which requires a master account for every point of sales system)
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? FooterGraphicIndex { get; set; }

        /// <summary>
        /// Gets or sets the system entry date.
        /// </summary>
        /// <value>
        /// The system entry date.
        /// </value>
        /// <remarks>
        /// As this field is internal just used for logging purposes.
        /// You can set this field freely it will not be filled by local calculation logic.
        /// </remarks>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? SystemEntryDate { get; set; }

        /// <summary>
        /// Gets or sets the type of the audit log entry.
        /// </summary>
        /// <value>
        /// The type of the audit log entry.
        /// </value>
        /// <remarks>Used to inform when document is actually a audit log entry (document type is AuditLog).</remarks>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public LogEntryType? AuditLogEntryType { get; set; }

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        /// <value>
        /// The amount.
        /// </value>
        /// <remarks>
        /// This field is only used for audit log entry exporting.
        /// </remarks>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Amount { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        /// <remarks>
        /// This field is only used for audit log entry exporting.
        /// </remarks>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { get; set; }

        #endregion Common

        #region Header

        /// <summary>
        /// Gets or sets the document unique identifier (system generated).
        /// </summary>
        /// <value>
        /// The unique document identifier.
        /// </value>
        /// <remarks>This field is used for offline RSA to identify documents uniquely.</remarks>
        public Guid DocumentGuid { get; set; }

        /// <summary>
        /// Gets or sets the document identifier.
        /// </summary>
        /// <value>
        /// The unique document identifier.
        /// </value>
        [GermanFiscalisationRequired]
        public string DocumentId { get; set; }

        /// <summary>
        /// Gets or sets the create date.
        /// </summary>
        /// <value>
        /// The create date.
        /// </value>
        [Required]
        public DateTimeOffset CreateDate { get; set; }

        /// <summary>
        /// Gets or sets the book date.
        /// </summary>
        /// <value>
        /// The book date.
        /// </value>
        [Required]
        public DateTimeOffset BookDate { get; set; }

        /// <summary>
        /// Gets or sets the accounting date (AFIP: FECA).
        /// </summary>
        /// <value>
        /// The accounting date.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? AccountingDate { get; set; }

        /// <summary>
        /// Gets or sets the process start date.
        /// </summary>
        /// <value>
        /// The process start date.
        /// </value>
        /// <remarks>Mandatory for documents of type tableOrder.</remarks>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ProcessStartDate { get; set; }

        /// <summary>
        /// Gets or sets the document number.
        /// </summary>
        /// <value>
        /// The order number.
        /// </value>
        [DenmarkFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentNumber { get; set; }

        /// <summary>
        /// External document number.
        /// </summary>
        /// <value>
        /// The external document number.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ExternalDocumentNumber { get; set; }

        /// <summary>
        /// Gets or sets the document number series.
        /// </summary>
        /// <value>
        /// The order number series.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentNumberSeries { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Document"/> is cancellation document.
        /// </summary>
        /// <value>
        /// <c>true</c> if cancellation document; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CancellationDocument { get; set; }

        /// <summary>
        /// true if refund returned because of a failed payment.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool FailedToPay { get; set; }

        /// <summary>
        /// Gets or sets the document reference.
        /// </summary>
        /// <value>
        /// The document reference.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentReference DocumentReference { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this document is used for training.
        /// </summary>
        /// <value>
        /// <c>true</c> if training document; otherwise, <c>false</c>.
        /// </value>
        [Required]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsTraining { get; set; }

        /// <summary>
        /// Gets or sets the test case number.
        /// </summary>
        /// <value>
        /// The test case number.
        /// </value>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string TestCaseNumber { get; set; }

        /// <summary>
        /// Gets or sets the name of the friendly.
        /// </summary>
        /// <value>
        /// The name of the friendly.
        /// </value>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string FriendlyName { get; set; }

        /// <summary>
        /// Confirmation of paragon receipt for late declaration of invoices allowed according to German law.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? ParagonDocument { get; set; }

        /// <summary>
        /// When ParagonDocument is true, the identifier of the paragon document (e.g. sales ID) must be set.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ParagonNumber { get; set; }

        /// <summary>
        /// When ParagonDocument is true, the date on which the paragon has been issued must be set.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTimeOffset? ParagonIssueDate { get; set; }

        /// <summary>
        /// Gets or sets the type of the document.
        /// </summary>
        /// <value>
        /// The type of the document.
        /// </value>
        public DocumentType DocumentType { get; set; }

        /// <summary>
        /// Gets or sets the document type caption.
        /// </summary>
        /// <value>
        /// The document type caption.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentTypeCaption { get; set; }

        /// <summary>
        /// Gets or sets the documents user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        [GermanFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User User { get; set; }

        /// <summary>
        /// Gets or sets the sales person.
        /// </summary>
        /// <value>
        /// The sales person.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User SalesPerson { get; set; }

        /// <summary>
        /// Gets or sets the allocation groups.
        /// </summary>
        /// <value>
        /// The allocation groups.
        /// </value>
        /// <remarks>UK</remarks>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> AllocationGroups { get; set; }

        /// <summary>
        /// Gets or sets the partner (e. g. customer) who is related to the document.
        /// </summary>
        /// <value>
        /// The partner.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Partner Partner { get; set; }

        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        /// <value>
        /// The notes.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets the customer count.
        /// </summary>
        /// <value>
        /// The customer count.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? CustomerCount { get; set; }

        /// <summary>
        /// Gets or sets the payment terms.
        /// </summary>
        /// <value>
        /// The payment terms.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public PaymentTerms PaymentTerms { get; set; }

        /// <summary>
        /// Gets or sets the service period start.
        /// </summary>
        /// <value>
        /// The service period start.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ServicePeriodStart { get; set; }

        /// <summary>
        /// Gets or sets the service period end.
        /// </summary>
        /// <value>
        /// The service period end.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ServicePeriodEnd { get; set; }

        /// <summary>
        /// Gets or sets the position count (number of positions).
        /// </summary>
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public uint? PositionCount { get; set; }

        /// <summary>
        /// Gets or sets the type of the document issue.
        /// </summary>
        /// <value>
        /// The type of the document issue.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentIssueType? DocumentIssueType { get; set; }

        /// <summary>
        /// Gets or sets the coupon.
        /// </summary>
        /// <value>
        /// The coupon.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentCoupon Coupon { get; set; }

        /// <summary>
        /// Gets or sets the service type.
        /// </summary>
        /// <value>
        /// The service type.
        /// </value>
        /// <remarks>
        /// saleservicetype property for SRAS (Kenya) documents, on document level.
        /// See also Translations of the Model.Document.ServiceType files in the -posresources and -resources\_custom translation directories
        /// </remarks>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ServiceType { get; set; }

        /// <summary>
        /// Used for SRAS (Kenya) reporting
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsEcommerceTransaction { get; set; }

        /// <summary>
        /// Gets or sets the tax positions.
        /// </summary>
        /// <value>
        /// The tax positions.
        /// </value>
        /// <remarks>Needed for Malaysia and Singapore.</remarks>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<DocumentTaxPosition> TaxPositions { get; set; }

        /// <summary>
        /// Gets the fiscal response.
        /// </summary>
        /// <value>
        /// The fiscal response.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public FiscalResponse FiscalResponse { get; internal set; }

        /// <summary>
        /// Gets or sets the local fiscal document number from the storage provider (default 0 if no connection to storage provider or not connected).
        /// </summary>
        [GermanFiscalisationRequired]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int FiscalDocumentNumber { get; set; }

        /// <summary>
        /// For document revision export
        /// </summary>
        [GermanFiscalisationRequired]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int FiscalDocumentRevision { get; set; }

        /// <summary>
        /// Gets or sets the start time of the fiscal document.
        /// </summary>
        /// <value>
        /// The fiscal document start time.
        /// </value>
        [JsonProperty(nameof(FiscalDocumentStartTime), NullValueHandling = NullValueHandling.Ignore)]
        public long? FiscalDocumentStartTime { get; set; }

        /// <summary>
        /// Set the fiscal response on which most properties of the document
        /// (fiscal document number, hash value, start time, end time) will be calculated, estimated or will be read.
        /// </summary>
        /// <param name="response">Fiscal response.</param>
        public void SetFiscalResponse(FiscalResponse response)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            this.FiscalDocumentNumber = response.FiscalisationDocumentNumber;

            // The revision is reset to 0 when the response does not carry it, so an earlier value
            // is never kept.
            if (response.AdditionalFields.ContainsKey(nameof(FiscalDocumentRevision)))
            {
                // Convert.ToInt32 throws if the additional field holds non-numeric text.
                FiscalDocumentRevision = Convert.ToInt32(response.AdditionalFields[nameof(FiscalDocumentRevision)]);
            }
            else
            {
                FiscalDocumentRevision = 0;
            }

            // A start time that is already set is kept. Only a missing one is taken from the
            // response.
            if (!FiscalDocumentStartTime.HasValue)
            {
                this.FiscalDocumentStartTime = response.FiscalDocumentStartTime;
            }
        }
        #endregion

        /// <summary>
        /// Return a text description for this document.
        /// </summary>
        /// <returns>A text description of this document.</returns>
        public override string ToString()
        {
            // GetTotalGrossAmount is evaluated every time the text description is built.
            return $"Type:{DocumentType},Number:{DocumentNumber},Value:{this.GetTotalGrossAmount()}";
        }

        /// <summary>
        /// Creates a start document of type start receipt.
        /// </summary>
        /// <param name="uniqueClientId">The unique client identifier.</param>
        /// <param name="bookDate">The book date.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public static Document CreateStartDocument(Guid uniqueClientId, DateTimeOffset? bookDate = null, User user = null, IFiscalCountryProperties countryProperties = null)
        {
            // A null bookDate makes CreateDate, BookDate and FiscalDocumentStartTime each read the
            // clock separately, so they can differ slightly. FiscalDocumentStartTime is stored as
            // a Windows file time.
            Document document = new Document()
            {
                UniqueClientId = uniqueClientId,
                DocumentType = countryProperties?.StartDocumentType ?? DocumentType.StartReceipt,
                CreateDate = bookDate ?? DateTimeOffset.Now,
                BookDate = bookDate ?? DateTimeOffset.Now,
                FiscalDocumentStartTime = (bookDate ?? DateTimeOffset.Now).ToFileTime(),
                CancellationDocument = false,
                DocumentGuid = Guid.NewGuid(),
                DocumentId = "1",
                DocumentTypeCaption = "Startbeleg",
                DocumentNumber = "1",
                PositionCount = 0,
                User = user
                       ?? new User
                       {
                           Caption = "User 1",
                           Id = "1",
                           FirstName = "1",
                           LastName = "User",
                           DateOfEntry = DateTimeOffset.Now
                       }
            };

            return document;
        }

        /// <summary>
        /// Builds a new map on every call. ValidateElement calls this once per position, so a
        /// document with 50 positions builds it 50 times. Each value tells whether a position of
        /// that business transaction type is allowed on the document type.
        /// </summary>
        public static Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> GetDocumentTypeBusinessTransactionTypeSupport()
        {
            return new Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>>
                   {
                       // document types which support all business transaction types
                       {

                           DocumentType.Receipt,
                           new Dictionary<BusinessTransactionType, bool>
                           {
                               {BusinessTransactionType.Revenue, true},
                               {BusinessTransactionType.SinglePurposeVoucher, true},
                               {BusinessTransactionType.MultiPurposeVoucher, true},
                               {
                                   BusinessTransactionType.DepositOnEmpties, true
                               },
                               {BusinessTransactionType.Tip, true},
                               {BusinessTransactionType.CompanyTip, true},
                               {BusinessTransactionType.Deposit, true},
                               {BusinessTransactionType.MoneyTransfer, false},
                               {BusinessTransactionType.PayIn, false},
                               {BusinessTransactionType.PayOut, false}
                           }
                       },
                       {

                           DocumentType.PreliminaryReceipt,
                           new Dictionary<BusinessTransactionType, bool>
                           {
                               {BusinessTransactionType.Revenue, true},
                               {BusinessTransactionType.SinglePurposeVoucher, true},
                               {BusinessTransactionType.MultiPurposeVoucher, true},
                               {
                                   BusinessTransactionType.DepositOnEmpties, true
                               },
                               {BusinessTransactionType.Tip, true},
                               {BusinessTransactionType.CompanyTip, true},
                               {BusinessTransactionType.Deposit, true},
                               {BusinessTransactionType.MoneyTransfer, false},
                               {BusinessTransactionType.PayIn, false},
                               {BusinessTransactionType.PayOut, false}
                           }
                       },
                       {

                           DocumentType.LongTermOrder,
                           new Dictionary<BusinessTransactionType, bool>
                           {
                               {BusinessTransactionType.Revenue, true},
                               {BusinessTransactionType.SinglePurposeVoucher, true},
                               {BusinessTransactionType.MultiPurposeVoucher, true},
                               {
                                   BusinessTransactionType.DepositOnEmpties, true
                               },
                               {BusinessTransactionType.Tip, true},
                               {BusinessTransactionType.CompanyTip, true},
                               {BusinessTransactionType.Deposit, true},
                               {BusinessTransactionType.MoneyTransfer, false},
                               {BusinessTransactionType.PayIn, false},
                               {BusinessTransactionType.PayOut, false}
                           }
                       },
                       {

                           DocumentType.Invoice,
                           new Dictionary<BusinessTransactionType, bool>
                           {
                               {BusinessTransactionType.Revenue, true},
                               {BusinessTransactionType.SinglePurposeVoucher, true},
                               {BusinessTransactionType.MultiPurposeVoucher, true},
                               {
                                   BusinessTransactionType.DepositOnEmpties, true
                               },
                               {BusinessTransactionType.Tip, true},
                               {BusinessTransactionType.CompanyTip, true},
                               {BusinessTransactionType.Deposit, true},
                               {BusinessTransactionType.MoneyTransfer, false},
                               {BusinessTransactionType.PayIn, false},
                               {BusinessTransactionType.PayOut, false}
                           }
                       },
                       {

                           DocumentType.DeliveryNote,
                           new Dictionary<BusinessTransactionType, bool>
                           {
                               {BusinessTransactionType.Revenue, true},
                               {BusinessTransactionType.SinglePurposeVoucher, true},
                               {BusinessTransactionType.MultiPurposeVoucher, true},
                               {
                                   BusinessTransactionType.DepositOnEmpties, true
                               },
                               {BusinessTransactionType.Tip, true},
                               {BusinessTransactionType.CompanyTip, true},
                               {BusinessTransactionType.Deposit, true},
                               {BusinessTransactionType.MoneyTransfer, false},
                               {BusinessTransactionType.PayIn, false},
                               {BusinessTransactionType.PayOut, false}
                           }
                       },
                       // document types which support fewer business transaction types
                       {

                           DocumentType.PayIn,
                           new Dictionary<BusinessTransactionType, bool>
                           {
                               {BusinessTransactionType.MoneyTransfer, true},
                               {BusinessTransactionType.PayIn, true},
                               {BusinessTransactionType.Deposit, true},
                               {BusinessTransactionType.Revenue, false},
                               {BusinessTransactionType.SinglePurposeVoucher, false},
                               {BusinessTransactionType.MultiPurposeVoucher, false},
                               {
                                   BusinessTransactionType.DepositOnEmpties, false
                               },
                               {BusinessTransactionType.Tip, false},
                               {BusinessTransactionType.CompanyTip, false},
                               {BusinessTransactionType.PayOut, false}
                           }
                       },
                       {

                           DocumentType.OpeningBalance,
                           new Dictionary<BusinessTransactionType, bool>
                           {
                               {BusinessTransactionType.MoneyTransfer, true},
                               {BusinessTransactionType.PayIn, true},
                               {BusinessTransactionType.Deposit, true},
                               {BusinessTransactionType.Revenue, false},
                               {BusinessTransactionType.SinglePurposeVoucher, false},
                               {BusinessTransactionType.MultiPurposeVoucher, false},
                               {
                                   BusinessTransactionType.DepositOnEmpties, false
                               },
                               {BusinessTransactionType.Tip, false},
                               {BusinessTransactionType.CompanyTip, false},
                               {BusinessTransactionType.PayOut, false}
                           }
                       },
                       {
                           DocumentType.PayOut,
                           new Dictionary<BusinessTransactionType, bool>
                           {
                               {BusinessTransactionType.MoneyTransfer, true},
                               {BusinessTransactionType.PayOut, true},
                               {BusinessTransactionType.Deposit, true},
                               {BusinessTransactionType.Revenue, false},
                               {BusinessTransactionType.SinglePurposeVoucher, false},
                               {BusinessTransactionType.MultiPurposeVoucher, false},
                               {
                                   BusinessTransactionType.DepositOnEmpties, false
                               },
                               {BusinessTransactionType.Tip, false},
                               {BusinessTransactionType.CompanyTip, false},
                               {BusinessTransactionType.PayIn, false}
                           }
                       },
                       // document types which support no business transaction types
                       {DocumentType.PrintingReceipt, new Dictionary<BusinessTransactionType, bool>()},
                       {DocumentType.EndOfDay, null},
                       { DocumentType.CashCheck, null}
                   };
        }

        /// <summary>
        /// Returns true when the check fails and an error was added, and false when the combination
        /// is accepted or the document type accepts none. The caller in ValidateElement ignores the
        /// return value and relies only on errorList.
        /// </summary>
        public static bool CheckDocumentTypeBusinessTransactionType(
            Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> mappingDictionary,
            DocumentType documentType,
            BusinessTransactionType businessTransactionType,
            List<DocumentValidationError> errorList = null,
            bool useErrorList = true
        )
        {
            // Document type (invalid)
            if (!mappingDictionary.ContainsKey(documentType))
            {
                if (useErrorList)
                {
                    errorList?.Add(
                        new DocumentValidationError(
                               ErrorLevel.Warning,
                               DocumentLevel.Header,
                               $"Document type check for business transaction type not implemented for this document type ('{documentType}').",
                               ""));
                }

                // Document types missing from the map are let through with only a warning, so
                // adding a new DocumentType does not break validation until it is mapped.
                return true;
            }

            // Document type (accepting none)
            if (mappingDictionary[documentType] == null)
            {
                // A null map (EndOfDay, CashCheck) returns false without adding any error. That is
                // different from an empty map (PrintingReceipt), which falls through to the
                // unknown-business-transaction-type warning below.
                return false;
            }

            // Business transaction type (unknown)
            if (!mappingDictionary[documentType].ContainsKey(businessTransactionType))
            {
                if (useErrorList)
                {
                    errorList?.Add(
                        new DocumentValidationError(
                            ErrorLevel.Warning,
                            DocumentLevel.Header,
                            $"Business transaction type check for document type not implemented for this business transaction type ('{documentType}').",
                            ""));
                }

                // An unknown business transaction type for a mapped document type is also only a
                // warning. PrintingReceipt's empty map always ends here.
                return true;
            }

            // Business transaction type (not accepted)
            if (!mappingDictionary[documentType][businessTransactionType])
            {
                if (useErrorList)
                {
                    errorList?.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Position,
                            $"Business transaction type '{businessTransactionType}' is not valid at document type {documentType}.",
                            ""));
                }

                // A rejected combination is the only case that adds an Error-level entry.
                return true;
            }

            // True or accept (valid)
            return false;
        }

        internal bool CancelledDocument { get; set; }
        internal FiscalClient FiscalClient { get; set; }


        [JsonIgnore]
        public ReadOnlyDictionary<string, object> FiscalAdditionalFields
        {
            get
            {
                // Wraps the live internal dictionary without copying it. Later changes to
                // FiscalAdditionalFieldsInternal show through, but callers cannot modify it.
                return new ReadOnlyDictionary<string, object>(this.FiscalAdditionalFieldsInternal);
            }
        }

        protected override DocumentLevel DocumentLevel
        {
            get
            {
                return DocumentLevel.Header;
            }
        }

        protected override List<DocumentValidationError> ValidateElement()
        {
            List<DocumentValidationError> errorList = new List<DocumentValidationError>();

            if (DocumentGuid == Guid.Empty)
            {
                errorList.Add(
                    new DocumentValidationError(
                        ErrorLevel.Error,
                        DocumentLevel.Header,
                        "DocumentGuid was not set.",
                        VALIDATION_ERROR_SOURCE));
                // Fills in a missing DocumentGuid as a side effect of validation, even though a
                // validation error is still recorded.
                DocumentGuid = Guid.NewGuid();
            }

            if (CancellationDocument && DocumentReference == null)
            {
                errorList.Add(
                    new DocumentValidationError(
                        ErrorLevel.Error,
                        DocumentLevel,
                        "You must set DocumentReference when document is a cancellation document.",
                        ""));
            }

            // The check compares against 2020-01-01, while the message says 2021-01-01.
            if (BookDate < new DateTime(2020, 1, 1))
            {
                errorList.Add(
                    new DocumentValidationError(
                        ErrorLevel.Error,
                        DocumentLevel,
                        "BookDate must be greater or equal than 2021-01-01.",
                        ""));
            }

            // BookDate is compared with local midnight today, so any earlier book date only
            // produces a warning.
            if (BookDate < DateTime.Now.Date)
            {
                errorList.Add(
                    new DocumentValidationError(
                        ErrorLevel.Warning,
                        DocumentLevel,
                        "BookDate smaller today.",
                        ""));
            }

            if (DocumentType != DocumentType.AuditLog)
            {
                // PositionCount is optional. When it is null the check is skipped, and AuditLog
                // documents are exempt from it.
                if (PositionCount != null && PositionCount != Positions.Count)
                {
                    errorList.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Header,
                            $"Number of positions ({Positions.Count}) does not match property {nameof(PositionCount)} ({PositionCount.Value}).",
                            ""));
                }
            }

            if (DocumentType == DocumentType.AuditLog)
            {
                if (!AuditLogEntryType.HasValue)
                {
                    errorList.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Header,
                            $"You must set AuditLogEntryType if document type is AuditLog.",
                            ""));
                }
            }

            // XOR: exactly one of the two service period bounds being set is an error. Both null
            // is allowed.
            if (ServicePeriodStart == null ^ ServicePeriodEnd == null)
            {
                errorList.Add(
                    new DocumentValidationError(
                        ErrorLevel.Error,
                        DocumentLevel,
                        "If ServicePeriodStart is set ServicePeriodEnd must also be set and vice versa.",
                        ""));
            }

            if (ServicePeriodStart != null && ServicePeriodEnd != null)
            {
                if (ServicePeriodEnd < ServicePeriodStart)
                {
                    errorList.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel,
                            "ServicePeriodStart must be before ServicePeriodEnd.",
                            ""));
                }
            }

            if (CreateDate < new DateTime(2000, 1, 1))
            {
                errorList.Add(
                    new DocumentValidationError(
                        ErrorLevel.Error,
                        DocumentLevel,
                        "CreateDate must be greater or equal than 2000-01-01.",
                        ""));
            }

            // The 255-character limit on Notes is only a warning and does not reject the document.
            if (!string.IsNullOrEmpty(Notes) && Notes.Length > 255)
            {
                errorList.Add(
                    new DocumentValidationError(
                        ErrorLevel.Warning,
                        DocumentLevel,
                        "Notes must be smaller or equal 255 characters.",
                        ""));
            }

            if (DocumentReference != null)
            {
                errorList.AddRange(DocumentReference.Validate());
                // CancellationDocument and a Cancellation reference type must always come
                // together. Each direction of mismatch is a separate error.
                if (DocumentReference.ReferenceType != ReferenceType.Cancellation && CancellationDocument)
                {
                    errorList.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel,
                            "Document reference type mismatch. Must be a document reference of reference type Cancellation.",
                            ""));
                }

                if (DocumentReference.ReferenceType == ReferenceType.Cancellation && !CancellationDocument)
                {
                    errorList.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel,
                            "You must set CancellationDocument when setting document reference to reference type Cancellation.",
                            ""));
                }
            }

            if (TaxPositions != null && TaxPositions.Count > 0)
            {
                // Recalculated tax positions are compared with the transmitted TaxPositions only
                // when the caller sent some. An empty list skips the whole comparison.
                IEnumerable<DocumentTaxPosition> calculatedPositions = this.GetTaxPositions(true, null, false);

                foreach (DocumentTaxPosition calculatedPosition in calculatedPositions)
                {
                    DocumentTaxPosition position = TaxPositions.FirstOrDefault(f => f.VatIdentification == calculatedPosition.VatIdentification);

                    if (position == null)
                    {
                        errorList.Add(
                            new DocumentValidationError(
                                ErrorLevel.Warning,
                                DocumentLevel.Header,
                                $"Tax position for vat identification {calculatedPosition.VatIdentification} missing.",
                                ""));
                        // A calculated VAT identification with no matching transmitted position
                        // gives a warning and skips the amount checks. Transmitted positions that
                        // have no calculated counterpart are never reported.
                        continue;
                    }

                    // Gross is not compared under GrossValueCalculation, and net is not compared
                    // under NetValueCalculation. VAT amounts are compared only when
                    // AutomaticVatCalculation is None.
                    if (AutomaticVatCalculation != AutomaticVatCalculation.GrossValueCalculation
                        && position.GrossAmount != calculatedPosition.GrossAmount)
                    {
                        // A difference of 0.05 or more (for example 0.10) is an Error, and a
                        // smaller one (for example 0.01, a rounding difference) is only a Warning.
                        // The same pattern repeats for net, VAT and VatAmount2.
                        if (Math.Abs(position.GrossAmount - calculatedPosition.GrossAmount) >= 0.05m)
                        {
                            errorList.Add(
                                new DocumentValidationError(
                                    ErrorLevel.Error,
                                    DocumentLevel.Header,
                                    $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(position.GrossAmount)}: {position.GrossAmount - calculatedPosition.GrossAmount}.",
                                    ""));
                        }
                        else
                        {
                            errorList.Add(
                                new DocumentValidationError(
                                    ErrorLevel.Warning,
                                    DocumentLevel.Header,
                                    $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(position.GrossAmount)}: {position.GrossAmount - calculatedPosition.GrossAmount}.",
                                    ""));
                        }
                    }

                    if (AutomaticVatCalculation != AutomaticVatCalculation.NetValueCalculation
                        && position.NetAmount != calculatedPosition.NetAmount)
                    {
                        if (Math.Abs(position.NetAmount - calculatedPosition.NetAmount) >= 0.05m)
                        {
                            errorList.Add(
                                new DocumentValidationError(
                                    ErrorLevel.Error,
                                    DocumentLevel.Header,
                                    $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(position.NetAmount)}: {position.NetAmount - calculatedPosition.NetAmount}.",
                                    ""));
                        }
                        else
                        {
                            errorList.Add(
                                new DocumentValidationError(
                                    ErrorLevel.Warning,
                                    DocumentLevel.Header,
                                    $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(position.NetAmount)}: {position.NetAmount - calculatedPosition.NetAmount}.",
                                    ""));
                        }
                    }

                    if (AutomaticVatCalculation == AutomaticVatCalculation.NoCalculation)
                    {
                        if (position.VatAmount != calculatedPosition.VatAmount)
                        {
                            if (Math.Abs(position.VatAmount - calculatedPosition.VatAmount) >= 0.05m)
                            {
                                errorList.Add(
                                    new DocumentValidationError(
                                        ErrorLevel.Error,
                                        DocumentLevel.Header,
                                        $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(position.VatAmount)}: {position.VatAmount - calculatedPosition.VatAmount}.",
                                        ""));
                            }
                            else
                            {
                                errorList.Add(
                                    new DocumentValidationError(
                                        ErrorLevel.Warning,
                                        DocumentLevel.Header,
                                        $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(position.VatAmount)}: {position.VatAmount - calculatedPosition.VatAmount}.",
                                        ""));
                            }
                        }

                        // A missing VatAmount2 on either side counts as 0, so null against 0.00 is
                        // not a difference.
                        if ((position.VatAmount2 ?? 0.0m) != (calculatedPosition.VatAmount2 ?? 0.0m))
                        {
                            if (Math.Abs((position.VatAmount2 ?? 0.0m) - (calculatedPosition.VatAmount2 ?? 0.0m)) >= 0.05m)
                            {
                                errorList.Add(
                                    new DocumentValidationError(
                                        ErrorLevel.Error,
                                        DocumentLevel.Header,
                                        $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(position.VatAmount2)} {nameof(position.VatAmount2)}: {(position.VatAmount2 ?? 0.0m) - (calculatedPosition.VatAmount2 ?? 0.0m)}.",
                                        ""));
                            }
                            else
                            {
                                errorList.Add(
                                    new DocumentValidationError(
                                        ErrorLevel.Warning,
                                        DocumentLevel.Header,
                                        $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(position.VatAmount2)} {nameof(position.VatAmount2)}: {(position.VatAmount2 ?? 0.0m) - (calculatedPosition.VatAmount2 ?? 0.0m)}.",
                                        ""));
                            }
                        }
                    }
                }
            }

            if (this.DocumentType == DocumentType.LongTermOrder)
            {
                if (AllocationGroups == null || AllocationGroups.Count == 0)
                {
                    errorList.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Header,
                            "You must have at least one table reference (allocation group) at document type tableOrder.",
                            ""));
                }
            }

            // A null FiscalClient compares as not equal to NoFiscalisation, so documents with no
            // client still require FiscalDocumentStartTime.
            if (FiscalClient?.FiscalModulImplementationConfiguration.FiscalCountry
                != FiscalCountry.NoFiscalisation)
            {
                if (FiscalDocumentStartTime == null && DocumentType != DocumentType.EndOfDay && DocumentType != DocumentType.CashCheck)
                {
                    errorList.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Header,
                            "FiscalDocumentStartTime must be set (with value from FiscalResponse of CreateDocument) on all documents except with type EndOfDay.",
                            ""));
                }
            }

            if (AllocationGroups != null && AllocationGroups.Count > 0)
            {
                foreach (string t in AllocationGroups)
                {
                    if (string.IsNullOrEmpty(t))
                    {
                        errorList.Add(
                               new DocumentValidationError(
                                   ErrorLevel.Error,
                                   DocumentLevel.Header,
                                   "AllocationGroups must not contain empty entries.",
                                   ""));
                    }
                }

                // Any non-empty AllocationGroups without ProcessStartDate gives a warning, not
                // only on LongTermOrder.
                if (ProcessStartDate == null)
                {
                    errorList.Add(
                           new DocumentValidationError(
                               ErrorLevel.Warning,
                               DocumentLevel.Header,
                               "If you set allocation group to reference a long term order property ProcessStartDate must be set.",
                               ""));
                }
            }

            // DocumentId must be usable as a file name. Any character from
            // Path.GetInvalidFileNameChars, such as '/', rejects it.
            if (!string.IsNullOrEmpty(DocumentId) && DocumentId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                errorList.Add(
                    new DocumentValidationError(
                        ErrorLevel.Error,
                        DocumentLevel.Header,
                        "DocumentId must not contain characters which are invalid in file path.",
                        ""));
            }

            if (Positions != null)
            {
                foreach (DocumentPositionBase t in Positions)
                {
                    // Each position validates itself first. Then its business transaction type is
                    // checked against the document type, and for VAT positions the net plus tax is
                    // checked against the gross.
                    errorList.AddRange(t.Validate());

                    // Validation of BusinessTransactionType
                    if (t is IBusinessTransactionTypePosition)
                    {
                        CheckDocumentTypeBusinessTransactionType(
                                        GetDocumentTypeBusinessTransactionTypeSupport(),
                                        DocumentType,
                                        ((IBusinessTransactionTypePosition)t).BusinessTransactionType,
                                       errorList,
                                        true);
                    }

                    // Validation of VAT sum
                    if (t is DocumentPositionVatPosition position)
                    {
                        decimal calculatedGrossValue = decimal.Round(position.GrossValue, 2);
                        // The sum is rounded only for the comparison. For example, net 8.403 plus
                        // tax 1.597 gives 10.000, which against a gross of 10.00 is a difference
                        // of 0.
                        decimal calculatedGrossValueSum = position.NetValue + position.TaxValue + (position.TaxValue2 ?? 0);

                        decimal difference = Math.Abs(calculatedGrossValue - decimal.Round(calculatedGrossValueSum, 2));

                        // AllowedVatDeviation defaults to 0, so any rounded difference such as
                        // 0.01 is an error unless a deviation is allowed. A negative value is
                        // treated by its absolute value.
                        if (difference > Math.Abs(this.AllowedVatDeviation))
                        {
                            errorList.Add(new DocumentValidationError(
                                ErrorLevel.Error,
                                DocumentLevel.Position,
                                $"NetValue + TaxValue does not equal GrossValue: PosNr: {t.PositionNumber}, deviation: {difference}, allowed: {Math.Abs(this.AllowedVatDeviation)}.",
                                ""));
                        }
                    }
                }

                DocumentPositionTotal totalPos = null;
                for (int i = 0; i < Positions.Count; i++)
                {
                    // PositionNumber must equal the list index, starting at 0. For example,
                    // positions numbered 1, 2, 3 give three errors.
                    if (Positions[i].PositionNumber != i)
                    {
                        errorList.Add(
                                 new DocumentValidationError(
                                     ErrorLevel.Error,
                                     DocumentLevel.Position,
                                     $"Incorrect numbering of document position at position {i}, number was {Positions[i].PositionNumber}.",
                                     VALIDATION_ERROR_SOURCE));
                    }

                    if (Positions[i].Type == DocumentPositionType.Total)
                    {
                        // When several total positions exist, only the last one found is checked
                        // for being in last place.
                        totalPos = (DocumentPositionTotal)Positions[i];
                    }
                }

                if (totalPos != null && totalPos.PositionNumber != Positions.Count - 1)
                {
                    errorList.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Position,
                            "Total position must be the last position (position number).",
                            VALIDATION_ERROR_SOURCE));
                }
            }
            else if (DocumentType != DocumentType.AuditLog)
            {
                // Document type audit log might be broken and also have no positions.
                errorList.Add(
                    new DocumentValidationError(
                        ErrorLevel.Error,
                        DocumentLevel.Header,
                        "At least one position has to be transmitted.",
                        VALIDATION_ERROR_SOURCE));
            }

            // If Payments is null, the document is instead checked for a missing payment when the
            // Booking/Item gross total is non-zero.
            if (Payments != null)
            {
                if (DocumentType != DocumentType.EndOfDay && DocumentType != DocumentType.CashCheck)
                {
                    foreach (DocumentPayment payment in Payments)
                    {
                        if (payment.PaymentType != null
                            && (payment.PaymentType.Value == PaymentType.MultiPurposeVoucher
                                || payment.PaymentType.Value == PaymentType.SinglePurposeVoucher))
                        {
                            if (string.IsNullOrEmpty(payment.GetVoucherId()))
                            {
                                errorList.Add(
                                    new DocumentValidationError(
                                        ErrorLevel.Error,
                                        DocumentLevel.Payment,
                                        "If business transaction type is set to SinglePurposeVoucher or MultiPurposeVoucher the additional field VoucherId must be set.",
                                        ""));
                            }
                        }
                    }
                }

                // Documents cancelled immediately must carry no payments. In that case the sum
                // checks below are skipped entirely.
                if (CancelledDocument && Payments.Count > 0)
                {
                    errorList.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment,
                        "A immediate cancelled document must not have payments.", ""));
                }
                else if (DocumentType != DocumentType.DeliveryNote && DocumentType != DocumentType.NullReceipt
                         && DocumentType != DocumentType.LongTermOrder && DocumentType != DocumentType.Invoice
                         && DocumentType != DocumentType.Inventory
                         && DocumentType != DocumentType.ProformaInvoice && DocumentType != DocumentType.PreliminaryReceipt)
                {
                    // Check every payment, when set.
                    foreach (DocumentPayment payment in Payments)
                    {
                        errorList.AddRange(payment.Validate());
                    }

                    // Check sum of positions against sum of payments.
                    if (Positions != null && !CancelledDocument)
                    {
                        // Only Booking and Item VAT positions count toward the total. The Total
                        // position's Rounding is then added, so for items of 9.98 with Rounding
                        // 0.02, the payments must sum to exactly 10.00.
                        decimal sumOfPositions = Positions.Where(w => w is DocumentPositionVatPosition &&
                                                                      new List<DocumentPositionType>
                                                                      {
                                                                          DocumentPositionType.Booking,
                                                                          DocumentPositionType.Item
                                                                      }.Contains(w.Type)).Cast<DocumentPositionVatPosition>().Sum(s => s.GrossValue);

                        decimal? totalRounding = (Positions.FirstOrDefault(f => f.Type == DocumentPositionType.Total) as DocumentPositionTotal)?.Rounding;

                        if (totalRounding != null)
                        {
                            sumOfPositions += totalRounding.Value;
                        }

                        // This is an exact decimal comparison with no tolerance, not even
                        // AllowedVatDeviation.
                        if (Payments.Sum(s => s.Amount) != sumOfPositions)
                        {
                            errorList.Add(
                                new DocumentValidationError(
                                    ErrorLevel.Error,
                                    DocumentLevel.Header,
                                    "Total sum of payments must equal total sum of gross value of positions.",
                                    ""));
                        }
                    }

                    if (Positions == null && Payments.Count > 0)
                    {
                        if (Payments.Sum(s => s.Amount) > 0)
                        {
                            errorList.Add(
                                new DocumentValidationError(
                                    ErrorLevel.Error,
                                    DocumentLevel.Header,
                                    "Total sum of payments must equal total sum of gross value of positions.",
                                    ""));
                        }
                    }
                }

                // These document types may not carry payments. For Portugal and Canada,
                // ProformaInvoice and PreliminaryReceipt are allowed payments.
                var invalidPaymentDocumentTypes = new List<DocumentType>
                                                  {
                                                      DocumentType.Invoice,
                                                      DocumentType.LongTermOrder,
                                                      DocumentType.NullReceipt,
                                                      DocumentType.Inventory,
                                                      DocumentType.ProformaInvoice,
                                                      DocumentType.PreliminaryReceipt
                                                  };

                if (FiscalClient?.FiscalModulImplementationConfiguration.FiscalCountry is
                    FiscalCountry.Portugal or FiscalCountry.Canada)
                {
                    invalidPaymentDocumentTypes = new List<DocumentType>
                                                  {
                                                      DocumentType.Invoice,
                                                      DocumentType.LongTermOrder,
                                                      DocumentType.NullReceipt,
                                                      DocumentType.Inventory
                                                  };
                }

                if (DocumentType.In(invalidPaymentDocumentTypes.ToArray()) && Payments != null
                                                                           && Payments.Count > 0)
                {
                    errorList.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Payment,
                            $"Payment not allowed on following document types: '{string.Join(",", invalidPaymentDocumentTypes)}'.",
                            ""));
                }
            }
            else if (!CancelledDocument && Positions != null)
            {
                if (Positions.Any(w => w is DocumentPositionVatPosition && new List<DocumentPositionType>
                                       {
                                           DocumentPositionType.Booking, DocumentPositionType.Item
                                       }.Contains(w.Type)))
                {
                    decimal totalSum = Positions
                                       .Where(w => w is DocumentPositionVatPosition
                                                   && new List<DocumentPositionType>
                                                      {
                                                          DocumentPositionType.Booking,
                                                          DocumentPositionType.Item
                                                      }.Contains(w.Type)).Cast<DocumentPositionVatPosition>().Sum(
                                              s => s.GrossValue);
                    // With no payments, a non-zero item total is an error only for Receipt,
                    // PayOut, PayIn and OpeningBalance. Other document types pass.
                    if (totalSum != 0)
                    {
                        switch (DocumentType)
                        {
                            case DocumentType.Receipt:
                            case DocumentType.PayOut:
                            case DocumentType.PayIn:
                            case DocumentType.OpeningBalance:
                                errorList.Add(
                                    new DocumentValidationError(
                                        ErrorLevel.Error,
                                        DocumentLevel.Header,
                                        $"At least one payment has to be transmitted as document type '{this.DocumentType}' when total sum <> 0.",
                                        this.VALIDATION_ERROR_SOURCE));
                                break;
                        }
                    }
                }
            }

            if (this.Partner != null)
            {
                // CountryCode is optional, but when set it must be a key of the alpha-3 map.
                if (!string.IsNullOrEmpty(this.Partner.CountryCode)
                    && !CultureInfo.CountryCodeIsoMapAlpha3.ContainsKey(this.Partner.CountryCode))
                {
                    errorList.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Header,
                            "Partner.CountryCode must be of type iso alpha 3166 three letter.",
                            ""));
                }

                // The cast through int catches PartnerType values that deserialize but match no
                // defined enum member.
                if (!Enum.GetValues(typeof(PartnerType)).Cast<int>().Any(a => a == (int)this.Partner.PartnerType))
                {
                    errorList.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Header,
                            $"PartnerType with value '{this.Partner.PartnerType}' not valid.",
                            ""));
                }

                if (!string.IsNullOrEmpty(this.Partner.VatNumber))
                {
                    // An unknown or empty CountryCode yields an empty alpha-2 code. The VAT number
                    // is still checked, just with no country prefix to expect.
                    string isoAlpha2CountryCode = CultureInfo.GetIsoAlpha2Code(this.Partner.CountryCode, "");

                    if (!NumberValidation.CheckVatNumber(this.Partner.VatNumber, isoAlpha2CountryCode))
                    {
                        // The wording of the error depends on whether a country prefix could be
                        // derived.
                        if (string.IsNullOrWhiteSpace(isoAlpha2CountryCode))
                        {
                            errorList.Add(
                                new DocumentValidationError(
                                    ErrorLevel.Error,
                                    DocumentLevel.Header,
                                    $"Document.Partner.VatNumber is not a valid vat number",
                                    ""));
                        }
                        else
                        {
                            errorList.Add(
                                new DocumentValidationError(
                                    ErrorLevel.Error,
                                    DocumentLevel.Header,
                                    $"Document.Partner.VatNumber is not a valid vat number - should start with {isoAlpha2CountryCode} based on CountryCode",
                                    ""));
                        }
                    }
                }
            }

            return errorList;
        }
    }
}
