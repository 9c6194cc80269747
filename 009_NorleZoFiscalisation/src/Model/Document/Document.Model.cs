using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Model.Document
{
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;
    using NorleZo.Common.Validation;
    using NorleZo.Fiscalisation.Configuration;
    using NorleZo.Fiscalisation.Implementation.Denmark;
    using NorleZo.Fiscalisation.Implementation.France;
    using NorleZo.Fiscalisation.Implementation.Germany;
    using NorleZo.Fiscalisation.Model.AuditLog;

    /// <summary>
    /// Kassenbondokument
    /// </summary>
    public sealed class Document : DocumentValidationBase
    {
        /// <summary>
        /// Amount limit used for small-amount invoices. It is not referenced anywhere in this
        /// class.
        /// </summary>
        public const int SmallAmountInvoiceMaxAmount = 250;
        public const string VoucherIdFieldName = "VoucherId";
        /// <summary>
        /// Closing key name. It is not referenced anywhere in this class.
        /// </summary>
        public const string CLOSING_CLOSEMONTH = "CLOSEMONTH";

        /// <summary>
        /// Initializes a new instance of the <see cref="Document"/> class.
        /// </summary>
        public Document()
        {
            // Starts with an empty list so ValidateElement's allocation-group checks see "none"
            // rather than null. A caller can still assign null, and JSON then omits the property.
            this.AllocationGroups = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Document"/> class.
        /// </summary>
        /// <param name="response">The fiscal response.</param>
        public Document(FiscalResponse response)
            : this()
        {
            // Rejects null before SetFiscalResponse runs, so the constructor fails with the same
            // parameter name as that method.
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            // Copies the fiscal number, revision and start time from the response. Because this is
            // a fresh instance, FiscalDocumentStartTime is still unset, so the response's start
            // time is always taken.
            this.SetFiscalResponse(response);
        }

        /// <summary>
        /// Gets the model version.
        /// </summary>
        /// <value>
        /// The model version.
        /// </value>
        public string ModelVersion => new Version(1, 6, 0).ToString();

        /// <summary>
        /// Gets or sets the unique client id. GUID which describes the sales system and is issued from fiscalisation system once.
        /// </summary>
        /// <value>
        /// The unique client id.
        /// </value>
        [Required]
        public Guid UniqueClientId { get; set; }

        /// <summary>
        /// Gets the unique cash register id. Queried via GetUniqueCashRegisterId.
        /// </summary>
        /// <value>
        /// The unique cash register id.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string UniqueCashRegisterId { get; internal set; }

        /// <summary>
        /// Gets or sets the application version. E.g. for POS the POS Version or for the accounting the version of the accounting software
        /// </summary>
        /// <value>
        /// The application version.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Gets or sets the fiscal module version.
        /// </summary>
        /// <value>
        /// The fiscal module version.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string FiscalModuleVersion { get; set; }

        /// <summary>
        /// Gets or sets the fiscal country module version.
        /// </summary>
        /// <value>
        /// The fiscal country module version.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string FiscalCountryModuleVersion { get; set; }

        /// <summary>
        /// Gets or sets the name of the software. E.g. for POS the POS name or for the accounting the name of the accounting software
        /// </summary>
        /// <value>
        /// The name of the software.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SoftwareName { get; set; }

        /// <summary>
        /// NorleZo unique receipt id, which can be used for receipt information search service
        /// </summary>
        /// <value>
        /// NorleZo unique receipt id
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string NorleZoReceiptId { get; set; }

        /// <summary>
        /// Plain backing field. Validation compares against the absolute value, so a negative
        /// setting acts like its positive counterpart.
        /// </summary>
        private decimal allowedVatDeviation;

        /// <summary>
        /// Gets or sets the allowed VAT deviation.
        /// </summary>
        /// <value>
        /// The allowed VAT deviation.
        /// </value>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal AllowedVatDeviation
        {
            // Zero, the default, means no rounding tolerance on position VAT sums. JSON also omits
            // this property when it is zero.
            get
            {
                return this.allowedVatDeviation;
            }

            set
            {
                this.allowedVatDeviation = value;
            }
        }

        /// <summary>
        /// Gets or sets the print count. Only used by external printing.
        /// </summary>
        /// <value>
        /// The print count.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete]
        public int? PrintCount { get; set; }

        /// <summary>
        /// Gets or sets the print count. Only used by external printing.
        /// </summary>
        /// <value>
        /// The print count.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete]
        public int? ProformaPrintCount { get; set; }

        /// <summary>
        /// Gets or sets the print count. Only used by external printing.
        /// </summary>
        /// <value>
        /// The print count.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete]
        public int? DeliveryPrintCount { get; set; }

        /// <summary>
        /// Gets or sets the terminal slave id. Only used by external printing.
        /// </summary>
        /// <value>
        /// The terminal slave id.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string TerminalSlaveId { get; set; }

        /// <summary>
        /// Gets or sets the external footer graphic index. Only used by external printing.
        /// </summary>
        /// <value>
        /// The external footer graphic index.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? FooterGraphicIndex { get; set; }

        /// <summary>
        /// Gets the audit log entry type.
        /// </summary>
        /// <value>
        /// The audit log entry type.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public LogEntryType AuditLogEntryType { get; set; }

        /// <summary>
        /// Amount of document without change penny. Setting amount is needed for TransmitAuthenticityData
        /// </summary>  
        /// <value>
        /// Amount
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Amount { get; set; }

        /// <summary>
        /// Ticket identifier. Mostly printed id on receipt after document was written.
        /// </summary>
        /// <value>Ticket identifier</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { get; set; }

        /// <summary>
        /// Unique identification of the document
        /// </summary>
        public Guid DocumentGuid { get; set; }

        /// <summary>
        /// Style: RF-20180816-0005
        /// </summary>
        [GermanFiscalisationRequired]
        public string DocumentId { get; set; }

        /// <summary>
        /// Gets or sets the document creation date. Must be set to an UTC Date. Can describes the document generation but not the maybe later book date.
        /// </summary>
        /// <value>Document creation date</value>
        [Required]
        public DateTimeOffset CreateDate { get; set; }

        /// <summary>
        /// Gets or sets the document book date. Must be set to an UTC Date. Must describe the date in which the document event happend and should be with time.
        /// </summary>
        /// <value>Document book date</value>
        [Required]
        public DateTimeOffset BookDate { get; set; }

        /// <summary>
        /// Gets or sets the document book date. Must be set to an UTC Date. Is current persisted from NorleZo. Do not set when InsertDocument!
        /// </summary>
        /// <value>Document book date</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? AccountingDate { get; set; }

        /// <summary>
        /// Gets or sets the document process start date. Should be set to an UTC date. Is most likely the server date and time when the POS user started the document processing.
        /// </summary>
        /// <value>Document process start date</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ProcessStartDate { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Document"/> is a training document.
        /// Used in RegisterCash mode.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is a training document; otherwise, <c>false</c>.
        /// </value>
        [Required]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsTraining { get; set; }

        /// <summary>
        /// Gets or sets the document number. Mostly printed id on receipt after document was written.
        /// </summary>
        /// <value>Document number</value>
        [DenmarkFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentNumber { get; set; }

        /// <summary>
        /// Gets or sets the document number series.
        /// </summary>
        /// <value>Document id series</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentNumberSeries { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Document"/> is a cancellation document.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is a cancellation document; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CancellationDocument { get; set; }

        /// <summary>
        /// Gets or sets the document reference. Must be set when cancellation document. Also used to store order ticket informations as reference type copy which can be used with LongTermOrderUpdate.
        /// </summary>
        /// <value>Document reference</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentReference DocumentReference { get; set; }

        /// <summary>
        /// Gets or sets the type of the document.
        /// </summary>
        /// <value>Type of the document</value>
        [Required]
        public DocumentType DocumentType { get; set; }

        /// <summary>
        /// Gets or sets the document type caption. Will be printed on receipt. What caption should be printed at receipt on this document copy. Translated.
        /// </summary>
        /// <value>Document type caption</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentTypeCaption { get; set; }

        /// <summary>
        /// Gets or sets the user which this document belongs to. User is mostly the cashier in whose profile the document was written.
        /// </summary>
        /// <value>User</value>
        [GermanFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User User { get; set; }

        /// <summary>
        /// Gets or sets the sales person. Used if transaction person is a different than the person who is logged in. E.g. he books on on his profile, but processes the document for a colleague.
        /// </summary>
        /// <value>Sales person</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User SalesPerson { get; set; }

        /// <summary>
        /// Gets or sets the allocation group.
        /// </summary>
        /// <value>The allocation groups.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> AllocationGroups { get; set; }

        /// <summary>
        /// Gets or sets the partner. For which partner the document was written.
        /// </summary>
        /// <value>Partner</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Partner Partner { get; set; }

        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        /// <value>Notes</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets the customer count. How much person this illustration belongs to.
        /// </summary>
        /// <value>Customer count</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? CustomerCount { get; set; }

        /// <summary>
        /// Gets or sets the payment terms.
        /// </summary>
        /// <value>The payment terms.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public PaymentTerms PaymentTerms { get; set; }

        /// <summary>
        /// Gets or sets the service period start. Only for services a start date in C#1.3 document header normally set only once.
        /// </summary>
        /// <value>Service period start</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ServicePeriodStart { get; set; }

        /// <summary>
        /// Gets or sets the service period end. Only for services a end date in C#1.3 document header.
        /// </summary>
        /// <value>Service period end</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ServicePeriodEnd { get; set; }

        /// <summary>
        /// Gets or sets the number of positions. Must have the same number as there are positions passed on this document. 
        /// </summary>
        /// <value>Position count</value>
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public uint? PositionCount { get; set; }

        /// <summary>
        /// Gets or sets the type of the document issue. For example printed or reprinted.
        /// </summary>
        /// <value>The type of the document issue.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentIssueType? DocumentIssueType { get; set; }

        /// <summary>
        /// Gets or sets the coupon. C#1.5
        /// </summary>
        /// <value>The coupon.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentCoupon Coupon { get; set; }

        /// <summary>
        /// Gets or sets the type of the service. C#1.6. #Mexico only. Describes the service type.
        /// </summary>
        /// <value>The type of the service.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ServiceType { get; set; }

        /// <summary>
        /// Gets or sets whether transaction is an ECommerce transaction. C#1.12
        /// </summary>
        /// <value>Yes/No, or null for not defined.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsEcommerceTransaction  { get; set; }

        /// <summary>
        /// Gets or sets the tax positions. A summation of tax amounts by tax class.
        /// </summary>
        /// <value>The tax classes.</value>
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
        /// Gets or sets the fiscal number.
        /// </summary>
        /// <value>
        /// The fiscal number.
        /// </value>
        [GermanFiscalisationRequired]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int FiscalDocumentNumber { get; set; }

        /// <summary>
        /// Gets or sets the fiscal document revision.
        /// </summary>
        /// <value>
        /// The fiscal document revision.
        /// </value>
        [GermanFiscalisationRequired]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int FiscalDocumentRevision { get; set; }

        /// <summary>
        /// Gets or sets the fiscal document start time. Normally not to be set manually - is passed back by NorleZo. Needed for TransmitAuthenticityData and insert document with signing service.
        /// </summary>
        /// <value>
        /// The fiscal document start time.
        /// </value>
        [JsonProperty("FiscalDocumentStartTime", NullValueHandling = NullValueHandling.Ignore)]
        public long? FiscalDocumentStartTime { get; set; }

        /// <summary>
        /// Must not be set.
        /// </summary>
        /// <value>
        /// The fiscal client.
        /// </value>
        internal FiscalClient FiscalClient { get; set; }

        /// <summary>
        /// Must not be set.
        /// </summary>
        /// <value>
        /// Whether the document was cancelled immediately.
        /// </value>
        internal bool CancelledDocument { get; set; }

        /// <summary>
        /// Sets the fiscal response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <exception cref="ArgumentNullException">response</exception>
        public void SetFiscalResponse(FiscalResponse response)
        {
            // Without this check a null response would fail on the property access below with a
            // NullReferenceException.
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            this.FiscalDocumentNumber = response.FiscalisationDocumentNumber;

            // The revision travels as an untyped additional field. Convert.ToInt32 accepts boxed
            // numbers and numeric strings, and throws FormatException or OverflowException
            // otherwise.
            if (response.AdditionalFields.ContainsKey("FiscalDocumentRevision"))
            {
                this.FiscalDocumentRevision = Convert.ToInt32(response.AdditionalFields["FiscalDocumentRevision"]);
            }
            else
            {
                // A missing key resets the revision to 0 instead of keeping an older value. At 0
                // the JSON output omits FiscalDocumentRevision.
                this.FiscalDocumentRevision = 0;
            }

            // An existing start time is kept, so a value set earlier (for example by
            // CreateStartDocument) is not overwritten by a later response.
            if (!this.FiscalDocumentStartTime.HasValue)
            {
                this.FiscalDocumentStartTime = response.FiscalDocumentStartTime;
            }
        }

        /// <summary>
        /// Returns the document type and number.
        /// </summary>
        /// <returns>A string describing this document.</returns>
        public override string ToString()
        {
            // Output looks like "Type:Receipt,Number:42". A null DocumentNumber prints as an empty
            // number.
            return string.Format("Type:{0},Number:{1}", this.DocumentType, this.DocumentNumber);
        }

        /// <summary>
        /// Serialized under the public name "FiscalAdditionalFields". The getter-only dictionary is
        /// filled in place during deserialization rather than replaced.
        /// </summary>
        [JsonProperty("FiscalAdditionalFields")]
        internal Dictionary<string, object> FiscalAdditionalFieldsInternal { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Gets the additional fields. Not needed when using C#. Used for Serbian Fiscalisation ReferentDocumentNumeratorSR or for Greek Fiscalization done automaticaly by NorleZo.
        /// </summary>
        /// <value>
        /// The additional fields.
        /// </value>
        [JsonIgnore()]
        public ReadOnlyDictionary<string, object> FiscalAdditionalFields
        {
            get
            {
                // Each call wraps the live dictionary again. Later changes to the internal fields
                // show through an earlier wrapper, but callers cannot add entries through it.
                return new ReadOnlyDictionary<string, object>(this.FiscalAdditionalFieldsInternal);
            }
        }

        /// <summary>
        /// Gets or sets the automatic vat calculation. Only used by NorleZo Touch POS, not needed by sending document to fiscalisation server. If required used for inserting documents to validate that sended data are correct.
        /// </summary>
        /// <value>
        /// The automatic vat calculation.
        /// </value>
        public AutomaticVatCalculation AutomaticVatCalculation { get; set; }

        /// <summary>
        /// Gets or sets additional header information.
        /// </summary>
        /// <value>Additional header information</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> AdditionalHeader { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets additional footer information.
        /// </summary>
        /// <value>Additional footer information</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> AdditionalFooter { get; set; } = new List<string>();

        /// <summary>
        /// Gets additional parameter from fiscalisation adapter. Used by NorleZo POS for example FiskalSignatur or EBDID
        /// </summary>
        /// <value>
        /// The signing parameters.
        /// </value>
        public Dictionary<string, string> AdditionalFields { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets or sets the payments. Normaly at least one paymen has to be present.
        /// </summary>
        /// <value>Payments</value>
        public List<DocumentPayment> Payments { get; set; } = new List<DocumentPayment>();

        /// <summary>
        /// Gets or sets the positions. Positions should be transmitted in the same sequence as the customer sees the positions.
        /// </summary>
        /// <value>Positions</value>
        [Required]
        public List<DocumentPositionBase> Positions { get; set; } = new List<DocumentPositionBase>();

        /// <summary>
        /// Gets the document level.
        /// </summary>
        /// <value>The document level.</value>
        protected override DocumentLevel DocumentLevel => DocumentLevel.Header;

        /// <summary>
        /// Creates the start document.
        /// This document can only be created with RF services directly and can not be transmitted via SignDocumentSigningService.
        /// </summary>
        /// <param name="uniqueClientId">The unique client identifier.</param>
        /// <param name="bookDate">The book date.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public static Document CreateStartDocument(Guid uniqueClientId, DateTimeOffset? bookDate = null, User user = null)
        {
            // Builds a fixed start-up null receipt with zero positions and no payments. It is
            // numbered "1" under both DocumentId and DocumentNumber.
            return new Document
            {
                UniqueClientId = uniqueClientId,
                DocumentType = DocumentType.NullReceipt,
                CreateDate = bookDate ?? DateTimeOffset.Now,
                BookDate = bookDate ?? DateTimeOffset.Now,
                FiscalDocumentStartTime = (bookDate ?? DateTimeOffset.Now).ToFileTime(),
                CancellationDocument = false,
                DocumentGuid = Guid.NewGuid(),
                DocumentId = "1",
                DocumentTypeCaption = "Startbeleg",
                DocumentNumber = "1",
                PositionCount = 0,
                User = user ?? new User
                {
                    Caption = "User 1",
                    Id = "1",
                    FirstName = "1",
                    LastName = "User",
                    DateOfEntry = DateTimeOffset.Now
                }
            };
        }

        /// <summary>
        /// Builds a new table on every call. For each document type it says which business
        /// transaction types a position may carry: true means allowed, false means rejected.
        /// PrintingReceipt has an empty map, so every type falls into the "not implemented" warning
        /// branch. EndOfDay maps to null. Document types not listed are not checked.
        /// </summary>
        public static Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> GetDocumentTypeBusinessTransactionTypeSupport()
        {
            // Sales-type documents allow revenue, vouchers, empties, tips and deposits, and
            // exclude cash movements. PayIn, OpeningBalance and PayOut allow only money transfer,
            // deposit and their own direction.
            return new Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> {
            { DocumentType.Receipt, new Dictionary<BusinessTransactionType, bool> {
                { BusinessTransactionType.Revenue, true },
                { BusinessTransactionType.SinglePurposeVoucher, true },
                { BusinessTransactionType.MultiPurposeVoucher, true },
                { BusinessTransactionType.DepositOnEmpties, true },
                { BusinessTransactionType.Tip, true },
                { BusinessTransactionType.CompanyTip, true },
                { BusinessTransactionType.Deposit, true },
                { BusinessTransactionType.MoneyTransfer, false },
                { BusinessTransactionType.PayIn, false },
                { BusinessTransactionType.PayOut, false },
            } },
            { DocumentType.PreliminaryReceipt, new Dictionary<BusinessTransactionType, bool> {
                { BusinessTransactionType.Revenue, true },
                { BusinessTransactionType.SinglePurposeVoucher, true },
                { BusinessTransactionType.MultiPurposeVoucher, true },
                { BusinessTransactionType.DepositOnEmpties, true },
                { BusinessTransactionType.Tip, true },
                { BusinessTransactionType.CompanyTip, true },
                { BusinessTransactionType.Deposit, true },
                { BusinessTransactionType.MoneyTransfer, false },
                { BusinessTransactionType.PayIn, false },
                { BusinessTransactionType.PayOut, false },
            } },
            { DocumentType.LongTermOrder, new Dictionary<BusinessTransactionType, bool> {
                { BusinessTransactionType.Revenue, true },
                { BusinessTransactionType.SinglePurposeVoucher, true },
                { BusinessTransactionType.MultiPurposeVoucher, true },
                { BusinessTransactionType.DepositOnEmpties, true },
                { BusinessTransactionType.Tip, true },
                { BusinessTransactionType.CompanyTip, true },
                { BusinessTransactionType.Deposit, true },
                { BusinessTransactionType.MoneyTransfer, false },
                { BusinessTransactionType.PayIn, false },
                { BusinessTransactionType.PayOut, false },
            } },
            { DocumentType.Invoice, new Dictionary<BusinessTransactionType, bool> {
                { BusinessTransactionType.Revenue, true },
                { BusinessTransactionType.SinglePurposeVoucher, true },
                { BusinessTransactionType.MultiPurposeVoucher, true },
                { BusinessTransactionType.DepositOnEmpties, true },
                { BusinessTransactionType.Tip, true },
                { BusinessTransactionType.CompanyTip, true },
                { BusinessTransactionType.Deposit, true },
                { BusinessTransactionType.MoneyTransfer, false },
                { BusinessTransactionType.PayIn, false },
                { BusinessTransactionType.PayOut, false },
            } },
            { DocumentType.DeliveryNote, new Dictionary<BusinessTransactionType, bool> {
                { BusinessTransactionType.Revenue, true },
                { BusinessTransactionType.SinglePurposeVoucher, true },
                { BusinessTransactionType.MultiPurposeVoucher, true },
                { BusinessTransactionType.DepositOnEmpties, true },
                { BusinessTransactionType.Tip, true },
                { BusinessTransactionType.CompanyTip, true },
                { BusinessTransactionType.Deposit, true },
                { BusinessTransactionType.MoneyTransfer, false },
                { BusinessTransactionType.PayIn, false },
                { BusinessTransactionType.PayOut, false },
            } },
            { DocumentType.PayIn, new Dictionary<BusinessTransactionType, bool> {
                { BusinessTransactionType.MoneyTransfer, true },
                { BusinessTransactionType.PayIn, true },
                { BusinessTransactionType.Deposit, true },
                { BusinessTransactionType.Revenue, false },
                { BusinessTransactionType.SinglePurposeVoucher, false },
                { BusinessTransactionType.MultiPurposeVoucher, false },
                { BusinessTransactionType.DepositOnEmpties, false },
                { BusinessTransactionType.Tip, false },
                { BusinessTransactionType.CompanyTip, false },
                { BusinessTransactionType.PayOut, false },
            } },
            { DocumentType.OpeningBalance, new Dictionary<BusinessTransactionType, bool> {
                { BusinessTransactionType.MoneyTransfer, true },
                { BusinessTransactionType.PayIn, true },
                { BusinessTransactionType.Deposit, true },
                { BusinessTransactionType.Revenue, false },
                { BusinessTransactionType.SinglePurposeVoucher, false },
                { BusinessTransactionType.MultiPurposeVoucher, false },
                { BusinessTransactionType.DepositOnEmpties, false },
                { BusinessTransactionType.Tip, false },
                { BusinessTransactionType.CompanyTip, false },
                { BusinessTransactionType.PayOut, false },
            } },
            { DocumentType.PayOut, new Dictionary<BusinessTransactionType, bool> {
                { BusinessTransactionType.MoneyTransfer, true },
                { BusinessTransactionType.PayOut, true },
                { BusinessTransactionType.Deposit, true },
                { BusinessTransactionType.Revenue, false },
                { BusinessTransactionType.SinglePurposeVoucher, false },
                { BusinessTransactionType.MultiPurposeVoucher, false },
                { BusinessTransactionType.DepositOnEmpties, false },
                { BusinessTransactionType.Tip, false },
                { BusinessTransactionType.CompanyTip, false },
                { BusinessTransactionType.PayIn, false },
            } },
            { DocumentType.PrintingReceipt, new Dictionary<BusinessTransactionType, bool> {}},
            { DocumentType.EndOfDay, null}
            };
        }

        /// <summary>
        /// Looks up documentType and then businessTransactionType in mappingDictionary and appends
        /// findings to errorList. It returns true when the document type is missing, when the
        /// transaction type is missing, and when the pair is mapped to false. It returns false when
        /// the document type maps to null or the pair is allowed. ValidateElement ignores the
        /// return value and reads only errorList. mappingDictionary must not be null. A null
        /// errorList is tolerated through ?.
        /// </summary>
        public static bool CheckDocumentTypeBusinessTransactionType(
            Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> mappingDictionary,
            DocumentType documentType,
            BusinessTransactionType businessTransactionType,
            List<DocumentValidationError> errorList,
            bool useErrorList = true)
        {
            // An unmapped document type yields only a warning and no rejection, so new document
            // types pass until they are added to the table.
            if (!mappingDictionary.ContainsKey(documentType))
            {
                if (useErrorList)
                {
                    errorList?.Add(
                        new DocumentValidationError(
                            ErrorLevel.Warning,
                            DocumentLevel.Header,
                            $"Document type check for business transaction type not implemented for this document type ('{documentType}').")
                    );
                }
                // Returns true in this unmapped case even though nothing is rejected.
                return true;
            }
            else if (mappingDictionary[documentType] == null)
            {
                // A null map, as for EndOfDay, adds no error at all.
                return false;
            }
            else if (!mappingDictionary[documentType].ContainsKey(businessTransactionType))
            {
                // A transaction type missing from an existing map is only a warning.
                if (useErrorList)
                {
                    errorList?.Add(
                        new DocumentValidationError(
                            ErrorLevel.Warning,
                            DocumentLevel.Header,
                            $"Business transaction type check for document type not implemented for this business transaction type ('{documentType}').")
                    );
                }
                return true;
            }
            else if (!mappingDictionary[documentType][businessTransactionType])
            {
                // The pair is explicitly mapped to false, so this is reported as an error at
                // position level.
                if (useErrorList)
                {
                    errorList?.Add(
                        new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Position,
                            $"Business transaction type '{businessTransactionType}' is not valid at document type {documentType}.")
                    );
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Validates the element. Will be called indirectly (with Validate).
        /// </summary>
        /// <returns>A list of document validation errors</returns>
        protected override List<DocumentValidationError> ValidateElement()
        {
            // Collects every finding instead of stopping at the first one, so callers get the full
            // list in one pass.
            List<DocumentValidationError> errors = new List<DocumentValidationError>();

            // Validation has a side effect: a missing DocumentGuid is generated here and only
            // reported as information. Running validation twice therefore does not report it
            // again.
            if (this.DocumentGuid == Guid.Empty)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Information, DocumentLevel.Header, "DocumentGuid was not set.", VALIDATION_ERROR_SOURCE));
                this.DocumentGuid = Guid.NewGuid();
            }

            // A cancellation must point at the document it cancels.
            if (this.CancellationDocument && this.DocumentReference == null)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "You must set DocumentReference when document is a cancellation document."));
            }

            // The DateTime is converted implicitly to a DateTimeOffset with the local offset
            // before comparing.
            if (this.BookDate < new DateTime(2020, 1, 1))
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "BookDate must be greater or equal than 2021-01-01."));
            }

            // The comparison is against local midnight today. Back-dated bookings are only warned
            // about, not rejected.
            if (this.BookDate < DateTime.Now.Date)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Warning, this.DocumentLevel, "BookDate smaller today."));
            }

            // AuditLog documents and a null PositionCount skip this check. Example: PositionCount
            // 3 with 2 positions is an error. If Positions is null, this line throws before the
            // null handling further down.
            if (this.DocumentType != DocumentType.AuditLog && this.PositionCount != null && this.PositionCount.Value != this.Positions.Count)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, $"Number of positions ({this.Positions.Count}) does not match property {nameof(Document.PositionCount)} ({this.PositionCount.Value})."));
            }

            // Service periods come as a pair: exactly one bound set is an error.
            if ((this.ServicePeriodEnd.HasValue && !this.ServicePeriodStart.HasValue) || (!this.ServicePeriodEnd.HasValue && this.ServicePeriodStart.HasValue))
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "If ServicePeriodStart is set ServicePeriodEnd must also be set and vice versa."));
            }

            // Equal start and end dates are accepted; only an end before the start fails.
            if (this.ServicePeriodStart.HasValue && this.ServicePeriodEnd.HasValue && this.ServicePeriodEnd.Value < this.ServicePeriodStart.Value)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "ServicePeriodStart must be before ServicePeriodEnd."));
            }

            if (this.CreateDate < new DateTime(2000, 1, 1))
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "CreateDate must be greater or equal than 2000-01-01."));
            }

            // Over-long notes are only a warning. Example: 256 characters produces a warning.
            if (!string.IsNullOrEmpty(this.Notes) && this.Notes.Length > 255)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Warning, this.DocumentLevel, "Notes must be smaller or equal 255 characters."));
            }

            if (this.DocumentReference != null)
            {
                // Reference errors are merged first, then the reference type is checked against
                // the CancellationDocument flag in both directions.
                errors.AddRange(this.DocumentReference.Validate());
                if (this.DocumentReference.ReferenceType != ReferenceType.Cancellation &&
                    this.CancellationDocument)
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "Document reference type mismatch. Must be a document reference of reference type Cancellation."));
                }

                if (this.DocumentReference.ReferenceType == ReferenceType.Cancellation &&
                    this.CancellationDocument == false)
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "You must set CancellationDocument when setting document reference to reference type Cancellation."));
                }
            }

            // Long-term orders must carry at least one allocation group, which the message calls a
            // table reference.
            if (this.DocumentType == DocumentType.LongTermOrder)
            {
                if (this.AllocationGroups == null || this.AllocationGroups.Count == 0)
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, $"You must have at least one table reference (allocation group) at document type tableOrder."));
                }
            }

            // This check also runs when FiscalClient is null, because the null-conditional result
            // differs from NoFiscalisation. In that case only EndOfDay documents may lack a start
            // time.
            if (this.FiscalClient?.FiscalModulImplementationConfiguration.FiscalCountry != FiscalCountry.NoFiscalisation &&
                !this.FiscalDocumentStartTime.HasValue &&
                this.DocumentType != DocumentType.EndOfDay)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, $"FiscalDocumentStartTime must be set (with value from FiscalResponse of CreateDocument) on all documents except with type EndOfDay."));
            }

            // Each empty or null entry adds its own error, so several blanks give several errors.
            if (this.AllocationGroups != null && this.AllocationGroups.Count > 0)
            {
                foreach (string allocationGroup in this.AllocationGroups)
                {
                    if (string.IsNullOrEmpty(allocationGroup))
                    {
                        errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, $"AllocationGroups must not contain empty entries."));
                    }
                }

                // Any allocation group, not only one on a long-term order, asks for
                // ProcessStartDate. A missing value is only a warning.
                if (this.ProcessStartDate == null)
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, "If you set allocation group to reference a long term order property ProcessStartDate must be set."));
                }
            }

            // Characters not allowed in file names are rejected. Which characters those are
            // depends on the platform the code runs on.
            if (!string.IsNullOrEmpty(this.DocumentId) && this.DocumentId.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, $"DocumentId must not contain characters which are invalid in file path."));
            }

            if (this.Positions != null)
            {
                DocumentPositionTotal total = null;
                foreach (DocumentPositionBase position in this.Positions)
                {
                    // Each position's own errors are collected before the cross-position checks
                    // run.
                    errors.AddRange(position.Validate());

                    if (position is IBusinessTransactionTypePosition businessTransactionTypePosition)
                    {
                        // Only positions that expose a business transaction type are checked
                        // against the document type table.
                        Document.CheckDocumentTypeBusinessTransactionType(Document.GetDocumentTypeBusinessTransactionTypeSupport(), this.DocumentType, businessTransactionTypePosition.BusinessTransactionType, errors);
                    }
                    if (position is DocumentPositionVatPosition vatPosition)
                    {
                        // Both sides are rounded to 2 decimals before comparing. Example: gross
                        // 11.90 against net 10.00 + tax 1.90 gives deviation 0; with net 10.00 +
                        // tax 1.894 + tax2 0.01, the right side is 11.904, which rounds to 11.90,
                        // so the deviation is 0. A missing TaxValue2 counts as 0.
                        decimal deviation = Math.Abs(Math.Round(vatPosition.GrossValue, 2) - Math.Round(vatPosition.NetValue + vatPosition.TaxValue + (vatPosition.TaxValue2 ?? 0), 2));
                        if (deviation > Math.Abs(this.AllowedVatDeviation))
                        {
                            errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"NetValue + TaxValue does not equal GrossValue: PosNr: {position.PositionNumber}, deviation: {deviation}, allowed: {Math.Abs(this.AllowedVatDeviation)}."));
                        }
                    }
                }

                // Position numbers must be zero-based and consecutive in list order. Example:
                // three positions must be numbered 0, 1 and 2.
                for (int i = 0; i < this.Positions.Count; i++)
                {
                    if (this.Positions[i].PositionNumber != i)
                    {
                        errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"Incorrect numbering of document position at position {i}, number was {this.Positions[i].PositionNumber}.", VALIDATION_ERROR_SOURCE));
                    }

                    // If there are several total positions, only the last one found is kept for
                    // the check below.
                    if (this.Positions[i].Type == DocumentPositionType.Total)
                    {
                        // The cast assumes that every position of type Total is a
                        // DocumentPositionTotal. Anything else throws InvalidCastException.
                        total = (DocumentPositionTotal)this.Positions[i];
                    }
                }

                // With correct numbering, this means the total must be the final list entry.
                if (total != null && total.PositionNumber != this.Positions.Count - 1)
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Total position must be the last position (position number).", VALIDATION_ERROR_SOURCE));
                }
            }
            else if(this.DocumentType != DocumentType.AuditLog)
            {
                // This branch runs only for a null Positions list, not for an empty one.
                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "At least one position has to be transmitted.", VALIDATION_ERROR_SOURCE));
            }

            if (this.Payments != null)
            {
                // EndOfDay documents skip the voucher-id check.
                if (this.DocumentType != DocumentType.EndOfDay)
                {
                    foreach (DocumentPayment payment in this.Payments)
                    {
                        if (
                            payment.PaymentType.HasValue &&
                            (payment.PaymentType.Value == PaymentType.MultiPurposeVoucher ||
                                payment.PaymentType.Value == PaymentType.SinglePurposeVoucher)
                        )
                        {
                            // Voucher payments must carry a voucher id, which GetVoucherId reads,
                            // presumably from the VoucherId additional field.
                            if (string.IsNullOrEmpty(payment.GetVoucherId()))
                            {
                                errors.Add(
                                    new DocumentValidationError(
                                        ErrorLevel.Error,
                                        DocumentLevel.Payment,
                                        "If business transaction type is set to SinglePurposeVoucher or MultiPurposeVoucher the additional field VoucherId must be set."
                                ));
                            }
                        }
                    }
                }

                // An immediately cancelled document with payments is rejected, and its payments
                // are then not validated one by one.
                if (this.CancelledDocument &&
                    this.Payments.Count > 0)
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "A immediate cancelled document must not have payments."));
                }
                else if (
                    this.DocumentType != DocumentType.DeliveryNote &&
                    this.DocumentType != DocumentType.NullReceipt &&
                    this.DocumentType != DocumentType.LongTermOrder &&
                    this.DocumentType != DocumentType.Invoice &&
                    this.DocumentType != DocumentType.Inventory &&
                    this.DocumentType != DocumentType.ProformaInvoice &&
                    this.DocumentType != DocumentType.PreliminaryReceipt
                )
                {
                    foreach (DocumentPayment payment in this.Payments)
                    {
                        errors.AddRange(payment.Validate());
                    }
                }
            }

            return errors;
        }
    }
}
