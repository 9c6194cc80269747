/*
 * Models a fiscal document such as a receipt, invoice, cash movement or end-of-day closing, with
 * header data, positions, payments and data returned by the fiscal module, and checks it before
 * fiscalisation. A caller fills the document directly or through JSON. Most null or default-valued
 * properties are left out of the JSON. The constructor that takes a FiscalResponse copies the
 * fiscal number, revision and start time from the module's answer, so a follow-up document carries
 * them. ValidateElement overrides the base class's validation hook. It checks header rules, calls
 * the validators of the reference, positions and payments, recomputes tax positions and payment
 * totals, and consults the map built by GetDocumentTypeBusinessTransactionTypeSupport. All
 * findings are collected into one list graded Conformity, Error or Critical.
 */
using NorleZo.Common;
using NorleZo.Common.Globalization;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Annotations;
using NorleZo.Fiscalisation.Attribute;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Model.Api;
using NorleZo.Fiscalisation.Model.CompanyData;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.DeviceExtension.Recipt;
using System.Collections.ObjectModel;
using NorleZo.Cloud.Shared.Library.Api;
using NorleZo.Common.Constants;
using NorleZo.Fiscalisation.Implementation.Italy;

namespace NorleZo.Fiscalisation.Model.Document
{
    public sealed class Document : DocumentValidationBase
    {
        public const int SmallAmountInvoiceMaxAmount = 250;
        public const string VoucherIdFieldName = "VoucherId";
        public const string CLOSING_CLOSEMONTH = "CLOSEMONTH";
        /// <summary>
        /// Keys are compared case-insensitively, so "voucherid" and "VoucherId" address the same
        /// entry. Assigning a new dictionary through the setter replaces that comparer with
        /// whatever the new dictionary uses.
        /// </summary>
        public Dictionary<string, string> AdditionalFields { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Starts as NoCalculation, so automatic VAT calculation happens only when a caller opts
        /// in.
        /// </summary>
        public AutomaticVatCalculation AutomaticVatCalculation { get; set; } = AutomaticVatCalculation.NoCalculation;


        /// <summary>
        /// Backing field for AllowedVatDeviation, hidden from the debugger's variable view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal allowedVatDeviation = 0;

        /// <summary>
        /// Starts as an empty list. ValidateElement reports a missing position only when this is
        /// null, so an empty list passes that particular check.
        /// </summary>
        [Required]
        public List<DocumentPositionBase> Positions { get; set; } = new List<DocumentPositionBase>();

        /// <summary>
        /// Starts as an empty list. Whether it is null or empty chooses different validation
        /// branches: null triggers the "payment required" check, while an empty list goes through
        /// the sum comparison instead.
        /// </summary>
        public List<DocumentPayment> Payments { get; set; } = new List<DocumentPayment>();

        /// <summary>
        /// AllocationGroups starts as an empty list rather than null. Null values are omitted from
        /// JSON but empty lists are not, so a new document serializes an empty array.
        /// </summary>
        public Document()
        {
            AllocationGroups = new List<string>();
        }

        /// <summary>
        /// Seeds a follow-up document with the fiscal module's number, revision and start time, so
        /// it passes the FiscalDocumentStartTime check in ValidateElement.
        /// </summary>
        public Document(FiscalResponse response) : this()
        {
            if (response == null)
                throw new ArgumentNullException(nameof(response));
            this.FiscalDocumentNumber = response.FiscalisationDocumentNumber;
            // The revision arrives as a loosely typed additional field and is converted with
            // Convert.ToInt32, which throws if the stored value cannot be read as an int. A
            // missing key gives revision 0.
            if (response.AdditionalFields.ContainsKey("FiscalDocumentRevision"))
                this.FiscalDocumentRevision = Convert.ToInt32(response.AdditionalFields["FiscalDocumentRevision"]);
            else
                this.FiscalDocumentRevision = 0;

            // The parameterless constructor only sets AllocationGroups, so the start time is still
            // null here and is always copied from the response.
            if (!FiscalDocumentStartTime.HasValue)
                this.FiscalDocumentStartTime = response.FiscalDocumentStartTime;
        }

        /// <summary>
        /// Always returns "1.4.1". Json.NET also serializes get-only public properties, so the
        /// value appears in the JSON output.
        /// </summary>
        public string ModelVersion
        {
            get
            {
                var version = new Version(1, 4, 1);
                return version.ToString();
            }
        }

        /// <summary>
        /// Unique id of client (android client, client of deutsche fiskal, ...)
        /// </summary>
        [Required]
        public Guid UniqueClientId { get; set; }

        /// <summary>
        /// Version of application (as example android client, client of deutsche fiskal)
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Version of fiscal module used.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string FiscalModuleVersion { get; set; }

        /// <summary>
        /// Version of fiscal country module used.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string FiscalCountryModuleVersion { get; set; }

        /// <summary>
        /// Software Name.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SoftwareName { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string NorleZoReceiptId { get; set; }

        /// <summary>
        /// Tolerance used in ValidateElement when comparing a VAT position's rounded GrossValue
        /// with NetValue + TaxValue. Its absolute value is used, so a negative setting behaves like
        /// the positive one. The default of 0 is omitted from JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal AllowedVatDeviation { get => allowedVatDeviation; set => allowedVatDeviation = value; }

        #region Printing

        /// <summary>
        /// Obsolete printing counters; while they stay null they are omitted from the JSON.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete]
        public int? PrintCount { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete]
        public int? ProformaPrintCount { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete]
        public int? DeliveryPrintCount { get; set; }

        #endregion Printing

        #region Document Data

        /// <summary>
        /// Unique document guid.
        /// </summary>
        public Guid DocumentGuid { get; set; }

        /// <summary>
        /// Id of document. Number of receipt.
        /// </summary>
        [GermanFiscalisationRequired]
        public string DocumentId { get; set; }

        /// <summary>
        /// Date of creation.
        /// </summary>
        [Required]
        public DateTimeOffset CreateDate { get; set; }

        /// <summary>
        /// Date for booking a document (PosDataImport)
        /// </summary>
        [Required]
        public DateTimeOffset BookDate { get; set; }

        /// <summary>
        /// Accounting date for the transaction, relevant for cashup receipts.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? AccountingDate { get; set; }

        /// <summary>
        /// date of beginning of long order.
        /// ProcessStartDate must be set if you are creating a 
        /// document to reference a long order (setting allocation group)
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ProcessStartDate { get; set; }

        /// <summary>
        /// The last opening balance document number.
        /// </summary>
        [DenmarkFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentNumber { get; set; }

        /// <summary>
        /// Series of the document number.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentNumberSeries { get; set; }

        /// <summary>
        /// Indicates whether the document contains only cancellation values.
        /// Ignored in fiscal processes. Still needed to indicate 
        /// a immediate cancelled document. If an immediate cancelled
        /// document is set to true the fiscal modul will not record 
        /// the document and the reversals and payments of the positions 
        /// will be checked.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CancellationDocument { get; set; }

        /// <summary>
        /// Reference to other documents.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentReference DocumentReference { get; set; }

        /// <summary>
        /// Indicates whether the document has been generated for training purposes or not.
        /// </summary>
        [Required]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsTraining { get; set; }

        /// <summary>
        /// Document type.
        /// </summary>
        [Required]
        public DocumentType DocumentType { get; set; }

        /// <summary>
        /// The document type caption.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentTypeCaption { get; set; }

        /// <summary>
        /// Person who has generated the document.
        /// </summary>
        [GermanFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User User { get; set; }

        /// <summary>
        /// The salesperson who is Responsible for the document / contact partner
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User SalesPerson { get; set; }

        /// <summary>
        /// References to another table or room.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> AllocationGroups { get; set; }

        /// <summary>
        /// Partner of ordering document.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Partner Partner { get; set; }

        /// <summary>
        /// Notes or remarks on the delivery or on the order in general.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Notes { get; set; }

        /// <summary>
        /// Number of customers.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? CustomerCount { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public PaymentTerms PaymentTerms { get; set; }

        /// <summary>
        /// Start date of the service period.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ServicePeriodStart { get; set; }

        /// <summary>
        /// End date of the service period.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ServicePeriodEnd { get; set; }

        /// <summary>
        /// When set, ValidateElement requires it to equal Positions.Count exactly.
        /// CreateStartDocument sets it to 0 to match its empty position list.
        /// </summary>
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public uint? PositionCount { get; set; }

        #endregion Document Data

        /// <summary>
        /// Optional tax summary supplied by the caller. When it is non-empty, ValidateElement
        /// compares each entry against tax positions recomputed from the document's positions.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<DocumentTaxPosition> TaxPositions { get; set; }



        #region Fiscal Data

        /// <summary>
        /// Response from fiscal module.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public FiscalResponse FiscalResponse { get; internal set; }

        /// <summary>
        /// Fiscalisation document number of fiscal module.
        /// </summary>
        [GermanFiscalisationRequired]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int FiscalDocumentNumber { get; set; }

        /// <summary>
        /// Revision number of the document.
        /// </summary>
        [GermanFiscalisationRequired]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int FiscalDocumentRevision { get; set; }

        /// <summary>
        /// Stored as a long. CreateStartDocument fills it with DateTimeOffset.ToFileTime, which
        /// counts 100-nanosecond intervals since 1601-01-01 UTC. It must be set on every document
        /// except EndOfDay unless the fiscal client's country is NoFiscalisation.
        /// </summary>
        [JsonProperty("FiscalDocumentStartTime", NullValueHandling = NullValueHandling.Ignore)]
        public long? FiscalDocumentStartTime { get; set; }

        /// <summary>
        /// Serialized under the JSON name "FiscalAdditionalFields" because the explicit
        /// JsonProperty attribute makes Json.NET include this internal member. Outside code reads
        /// it only through the read-only FiscalAdditionalFields view.
        /// </summary>
        [JsonProperty("FiscalAdditionalFields")]
        internal Dictionary<string, object> FiscalAdditionalFieldsInternal { get; } = new Dictionary<string, object>();
        #endregion Fiscal Data

        /// <summary>
        /// The gross value is computed on every call by GetTotalGrossAmount, so the text reflects
        /// the positions at that moment.
        /// </summary>
        public override string ToString()
        {
            return $"Type:{DocumentType},Number:{DocumentNumber},Value:{this.GetTotalGrossAmount()}";
        }

        /// <summary>
        /// Builds a NullReceipt start document with number "1", no positions and PositionCount 0,
        /// so the count check passes. NullReceipt documents may not carry payments, and Payments is
        /// left empty. When bookDate is null, DateTimeOffset.Now is read separately for CreateDate,
        /// BookDate and the start time, so these can differ by a few ticks. Without a user, a
        /// placeholder user with id "1" is created.
        /// </summary>
        public static Document CreateStartDocument(Guid uniqueClientId, DateTimeOffset? bookDate = null, User user = null)
        {
            var document = new Document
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
                User = user ?? new User { Caption = "User 1", Id = "1", FirstName = "1", LastName = "User", DateOfEntry = DateTimeOffset.Now }
            };
            // No Positions or Payments are added, so the document keeps the empty lists assigned
            // by the property initializers.
            return document;
        }


        /// <summary>
        /// Builds a new dictionary on every call; ValidateElement calls it once for each position
        /// that carries a business transaction type. Sales-like types (Receipt, PreliminaryReceipt,
        /// LongTermOrder, Invoice, DeliveryNote) allow revenue, vouchers, empties deposit, tips and
        /// Deposit, and forbid MoneyTransfer, PayIn and PayOut. Cash-movement types allow
        /// MoneyTransfer, Deposit and their own direction. PrintingReceipt has an empty map and
        /// EndOfDay a null map, which CheckDocumentTypeBusinessTransactionType treats differently.
        /// </summary>
        public static Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> GetDocumentTypeBusinessTransactionTypeSupport() => new Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>>
        {
            {
                DocumentType.Receipt,new Dictionary<BusinessTransactionType, bool>
                {
                    {BusinessTransactionType.Revenue,true},
                    {BusinessTransactionType.SinglePurposeVoucher,true},
                    {BusinessTransactionType.MultiPurposeVoucher,true},
                    {BusinessTransactionType.DepositOnEmpties,true},
                    {BusinessTransactionType.Tip,true},
                    {BusinessTransactionType.CompanyTip,true},
                    {BusinessTransactionType.Deposit,true},
                    {BusinessTransactionType.MoneyTransfer,false},
                    {BusinessTransactionType.PayIn,false},
                    {BusinessTransactionType.PayOut,false}

                }
            },
            {
                DocumentType.PreliminaryReceipt,new Dictionary<BusinessTransactionType, bool>
                {
                    {BusinessTransactionType.Revenue,true},
                    {BusinessTransactionType.SinglePurposeVoucher,true},
                    {BusinessTransactionType.MultiPurposeVoucher,true},
                    {BusinessTransactionType.DepositOnEmpties,true},
                    {BusinessTransactionType.Tip,true},
                    {BusinessTransactionType.CompanyTip,true},
                    {BusinessTransactionType.Deposit,true},
                    {BusinessTransactionType.MoneyTransfer,false},
                    {BusinessTransactionType.PayIn,false},
                    {BusinessTransactionType.PayOut,false}

                }
            },
            {
                DocumentType.LongTermOrder,new Dictionary<BusinessTransactionType, bool>
                {
                    {BusinessTransactionType.Revenue,true},
                    {BusinessTransactionType.SinglePurposeVoucher,true},
                    {BusinessTransactionType.MultiPurposeVoucher,true},
                    {BusinessTransactionType.DepositOnEmpties,true},
                    {BusinessTransactionType.Tip,true},
                    {BusinessTransactionType.CompanyTip,true},
                    {BusinessTransactionType.Deposit,true},
                    {BusinessTransactionType.MoneyTransfer,false},
                    {BusinessTransactionType.PayIn,false},
                    {BusinessTransactionType.PayOut,false}

                }
            },
            {
                DocumentType.Invoice,new Dictionary<BusinessTransactionType, bool>
                {
                    {BusinessTransactionType.Revenue,true},
                    {BusinessTransactionType.SinglePurposeVoucher,true},
                    {BusinessTransactionType.MultiPurposeVoucher,true},
                    {BusinessTransactionType.DepositOnEmpties,true},
                    {BusinessTransactionType.Tip,true},
                    {BusinessTransactionType.CompanyTip,true},
                    {BusinessTransactionType.Deposit,true},
                    {BusinessTransactionType.MoneyTransfer,false},
                    {BusinessTransactionType.PayIn,false},
                    {BusinessTransactionType.PayOut,false}

                }
            },
            {
                DocumentType.DeliveryNote,new Dictionary<BusinessTransactionType, bool>
                {
                    {BusinessTransactionType.Revenue,true},
                    {BusinessTransactionType.SinglePurposeVoucher,true},
                    {BusinessTransactionType.MultiPurposeVoucher,true},
                    {BusinessTransactionType.DepositOnEmpties,true},
                    {BusinessTransactionType.Tip,true},
                    {BusinessTransactionType.CompanyTip,true},
                    {BusinessTransactionType.Deposit,true},
                    {BusinessTransactionType.MoneyTransfer,false},
                    {BusinessTransactionType.PayIn,false},
                    {BusinessTransactionType.PayOut,false}

                }
            },
            {
                DocumentType.PayIn,new Dictionary<BusinessTransactionType, bool>
                {
                    {BusinessTransactionType.MoneyTransfer,true},
                    {BusinessTransactionType.PayIn,true},
                    {BusinessTransactionType.Deposit,true},

                    {BusinessTransactionType.Revenue,false},
                    {BusinessTransactionType.SinglePurposeVoucher,false},
                    {BusinessTransactionType.MultiPurposeVoucher,false},
                    {BusinessTransactionType.DepositOnEmpties,false},
                    {BusinessTransactionType.Tip,false},
                    {BusinessTransactionType.CompanyTip,false},
                    {BusinessTransactionType.PayOut,false}

                }
            },
            {
                DocumentType.OpeningBalance,new Dictionary<BusinessTransactionType, bool>
                {
                    {BusinessTransactionType.MoneyTransfer,true},
                    {BusinessTransactionType.PayIn,true},
                    {BusinessTransactionType.Deposit,true},

                    {BusinessTransactionType.Revenue,false},
                    {BusinessTransactionType.SinglePurposeVoucher,false},
                    {BusinessTransactionType.MultiPurposeVoucher,false},
                    {BusinessTransactionType.DepositOnEmpties,false},
                    {BusinessTransactionType.Tip,false},
                    {BusinessTransactionType.CompanyTip,false},
                    {BusinessTransactionType.PayOut,false}
                }
            },
            {
                DocumentType.PayOut,new Dictionary<BusinessTransactionType, bool>
                {
                    {BusinessTransactionType.MoneyTransfer,true},
                    {BusinessTransactionType.PayOut,true},
                    {BusinessTransactionType.Deposit,true},

                    {BusinessTransactionType.Revenue,false},
                    {BusinessTransactionType.SinglePurposeVoucher,false},
                    {BusinessTransactionType.MultiPurposeVoucher,false},
                    {BusinessTransactionType.DepositOnEmpties,false},
                    {BusinessTransactionType.Tip,false},
                    {BusinessTransactionType.CompanyTip,false},
                    {BusinessTransactionType.PayIn,false}
                }
            },
            {
                DocumentType.PrintingReceipt,new Dictionary<BusinessTransactionType, bool>
                {
                }
            },
            {
                DocumentType.EndOfDay,null
            }
        };


        /// <summary>
        /// Returns true for a document type missing from the map, for a business transaction type
        /// missing from a type's map, and for a combination mapped to false. It returns false for a
        /// combination mapped to true and for a type whose map is null, as with EndOfDay, and adds
        /// no error in those cases. For example, Receipt with PayIn adds a Critical entry and
        /// returns true. Findings go into errorList only when useErrorList is true; a null list is
        /// skipped through the null-conditional call.
        /// </summary>
        public static bool CheckDocumentTypeBusinessTransactionType(Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> mappingDictionary, DocumentType documentType, BusinessTransactionType businessTransactionType, List<DocumentValidationError> errorList, bool useErrorList = true)
        {
            // Unknown document types are only a Conformity note and are not rejected.
            // PrintingReceipt reaches the similar branch further down because its inner map is
            // empty.
            if (!mappingDictionary.ContainsKey(documentType))
            {
                if (useErrorList)
                    errorList?.Add(new DocumentValidationError(ErrorLevel.Conformity, DocumentLevel.Header, $"Document type check for business transaction type not implemented for this document type ('{documentType}').", ""));
                return true;
            }

            // A null inner map means the check does not apply to this document type, so it returns
            // without recording anything.
            if (mappingDictionary[documentType] == null)
                return false;

            if (!mappingDictionary[documentType].ContainsKey(businessTransactionType))
            {
                if (useErrorList)
                    errorList?.Add(new DocumentValidationError(ErrorLevel.Conformity, DocumentLevel.Header, $"Business transaction type check for document type not implemented for this business transaction type ('{documentType}').", ""));
                return true;
            }

            // otherwise check dictionary
            if (!mappingDictionary[documentType][businessTransactionType])
            {
                if (useErrorList)
                    errorList?.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Position, $"Business transaction type '{businessTransactionType}' is not valid at document type {documentType}.", ""));

                return true;
            }

            return false;
        }

        #region Hidden Members

        /// <summary>
        /// Its implementation configuration supplies the fiscal country, which decides whether
        /// ValidateElement requires FiscalDocumentStartTime.
        /// </summary>
        [GermanFiscalisationRequired]
        internal FiscalClient FiscalClient { get; set; }

        /// <summary>
        /// Separate from the public CancellationDocument flag. When true, ValidateElement forbids
        /// any payments and skips the sums and "payment required" checks.
        /// </summary>
        internal bool CancelledDocument { get; set; }

        /// <summary>
        /// Each get wraps the internal dictionary in a new ReadOnlyDictionary view, without copying
        /// it. Later changes to the internal dictionary therefore show through, and the view is
        /// excluded from JSON so the data is not written twice.
        /// </summary>
        [JsonIgnore]
        public ReadOnlyDictionary<string, object> FiscalAdditionalFields { get => new ReadOnlyDictionary<string, object>(FiscalAdditionalFieldsInternal); }

        protected override DocumentLevel DocumentLevel => DocumentLevel.Header;
        /// <summary>
        /// Collects header findings first, then appends the findings of DocumentReference, each
        /// position and each payment, each validated with Validate(false). The method also has one
        /// side effect: an empty DocumentGuid is reported and then replaced with a new Guid, so a
        /// second validation run no longer reports it.
        /// </summary>
        protected override List<DocumentValidationError> ValidateElement()
        {
            var errorCollection = new List<DocumentValidationError>();

            if (DocumentGuid == Guid.Empty)
            {
                errorCollection.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, $"DocumentGuid was not set.", this.VALIDATION_ERROR_SOURCE));

                // Assigned after the error is recorded, so the error remains in this run's list
                // even though the document now has a Guid.
                this.DocumentGuid = Guid.NewGuid();
            }

            if (CancellationDocument && this.DocumentReference == null)
                errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, this.DocumentLevel, $"You must set DocumentReference when document is a cancellation document.", ""));

            // The DateTime literals convert implicitly to DateTimeOffset using the local time
            // zone's offset before the comparison.
            if (BookDate < new DateTime(2020, 1, 1))
                errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, this.DocumentLevel, $"BookDate must be greater or equal than 2021-01-01.", ""));

            // Any BookDate before local midnight today is only a Conformity note, so back-dated
            // documents are still accepted at a lower grade.
            if (BookDate < DateTime.Now.Date)
                errorCollection.Add(new DocumentValidationError(ErrorLevel.Conformity, this.DocumentLevel, $"BookDate smaller today.", ""));

            if (this.PositionCount.HasValue && this.PositionCount.Value != this.Positions.Count)
                errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Header, $"Number of positions ({this.Positions.Count}) does not match property {nameof(this.PositionCount)} ({this.PositionCount.Value}).", ""));

            // Reports the case where exactly one of the two service-period bounds is set; both set
            // or both unset passes.
            if (((!(this.ServicePeriodEnd.HasValue && this.ServicePeriodStart.HasValue)) && (this.ServicePeriodStart.HasValue || this.ServicePeriodEnd.HasValue)))
                errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, this.DocumentLevel, $"If ServicePeriodStart is set ServicePeriodEnd must also be set and vice versa.", ""));

            // Equal start and end pass; only an end strictly before the start is Critical.
            if (this.ServicePeriodStart.HasValue && this.ServicePeriodEnd.HasValue && this.ServicePeriodEnd.Value < this.ServicePeriodStart.Value)
                errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, this.DocumentLevel, $"ServicePeriodStart must be before ServicePeriodEnd.", ""));

            if (CreateDate < new DateTime(2000, 1, 1))
                errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, this.DocumentLevel, $"CreateDate must be greater or equal than 2000-01-01.", ""));

            // Over-long notes are a Conformity finding, so text of 256 or more characters does not
            // block the document.
            if (!String.IsNullOrEmpty(Notes) && Notes.Length > 255)
                errorCollection.Add(new DocumentValidationError(ErrorLevel.Conformity, this.DocumentLevel, $"Notes must be smaller or equal 255 characters.", ""));

            if (this.DocumentReference != null)
            {
                errorCollection.AddRange(this.DocumentReference.Validate(false));
                // Together with the checks above, a cancellation document must reference with type
                // Cancellation, and a Cancellation reference requires CancellationDocument; any
                // mismatch in either direction is Critical.
                if (this.DocumentReference.ReferenceType != DocumentReferenceType.Cancellation && CancellationDocument)
                    errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, this.DocumentLevel, "Document reference type mismatch. Must be a document reference of reference type Cancellation.", ""));
                if (this.DocumentReference.ReferenceType == DocumentReferenceType.Cancellation && !CancellationDocument)
                    errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, this.DocumentLevel, $"You must set CancellationDocument when setting document reference to reference type Cancellation.", ""));
            }

            if (this.TaxPositions != null && this.TaxPositions.Count > 0)
            {
                // Recomputes tax positions from the document's positions. Only identifications
                // present in this recomputed set are compared, so an extra supplied entry with an
                // identification that was not calculated is not reported.
                var calculatedTaxPositions = this.GetTaxPositions(true);
                foreach (var calculatedPosition in calculatedTaxPositions)
                {
                    // If several supplied entries share a VAT identification, only the first one
                    // is compared.
                    var setPosition = this.TaxPositions.FirstOrDefault(f => f.VatIdentification == calculatedPosition.VatIdentification);
                    if (setPosition == null)
                        errorCollection.Add(new DocumentValidationError(ErrorLevel.Conformity, this.DocumentLevel, $"Tax position for vat identification {calculatedPosition.VatIdentification} missing.", ""));
                    else
                    {
                        if (setPosition.GrossAmount != calculatedPosition.GrossAmount)
                        {
                            // Deviations of 0.05 or more are logged as Error and smaller ones
                            // as Conformity. Example: a set gross of 10.00 against a calculated
                            // 10.03 differs by 0.03 and is a Conformity entry; a difference of
                            // exactly 0.05 is an Error.
                            if (Math.Abs(setPosition.GrossAmount - calculatedPosition.GrossAmount) >= 0.05m)
                                errorCollection.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(DocumentTaxPosition.GrossAmount)}: {setPosition.GrossAmount - calculatedPosition.GrossAmount}.", ""));
                            else
                                errorCollection.Add(new DocumentValidationError(ErrorLevel.Conformity, this.DocumentLevel, $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(DocumentTaxPosition.GrossAmount)}: {setPosition.GrossAmount - calculatedPosition.GrossAmount}.", ""));
                        }
                        // Net and VAT amounts are compared independently with the same threshold,
                        // so one tax position can add up to three entries.
                        if (setPosition.NetAmount != calculatedPosition.NetAmount)
                        {
                            if (Math.Abs(setPosition.NetAmount - calculatedPosition.NetAmount) >= 0.05m)
                                errorCollection.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(DocumentTaxPosition.NetAmount)}: {setPosition.NetAmount - calculatedPosition.NetAmount}.", ""));
                            else
                                errorCollection.Add(new DocumentValidationError(ErrorLevel.Conformity, this.DocumentLevel, $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(DocumentTaxPosition.NetAmount)}: {setPosition.NetAmount - calculatedPosition.NetAmount}.", ""));
                        }
                        if (setPosition.VatAmount != calculatedPosition.VatAmount)
                        {
                            if (Math.Abs(setPosition.VatAmount - calculatedPosition.VatAmount) >= 0.05m)
                                errorCollection.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(DocumentTaxPosition.VatAmount)}: {setPosition.VatAmount - calculatedPosition.VatAmount}.", ""));
                            else
                                errorCollection.Add(new DocumentValidationError(ErrorLevel.Conformity, this.DocumentLevel, $"Tax position with vat identification {calculatedPosition.VatIdentification} difference at {nameof(DocumentTaxPosition.VatAmount)}: {setPosition.VatAmount - calculatedPosition.VatAmount}.", ""));
                        }
                    }

                }
            }

            // A long-term order must be tied to at least one allocation group, such as a table or
            // room reference.
            if (this.DocumentType == DocumentType.LongTermOrder)
            {
                if (this.AllocationGroups == null || this.AllocationGroups.Count == 0)
                    errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, this.DocumentLevel, $"You must have at least one table reference (allocation group) at document type tableOrder.", ""));
            }

            // When FiscalClient is null the null-conditional yields null, which is unequal to
            // NoFiscalisation, so the start time is still required.
            if (this.FiscalClient?.FiscalModulImplementationConfiguration.FiscalCountry != FiscalCountry.NoFiscalisation && !FiscalDocumentStartTime.HasValue && this.DocumentType != DocumentType.EndOfDay)
                errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Header, $"FiscalDocumentStartTime must be set (with value from FiscalResponse of CreateDocument) on all documents except with type EndOfDay.", ""));

            // Any allocation group, whatever the document type, expects ProcessStartDate; missing
            // it is only a Conformity finding.
            if (AllocationGroups != null && AllocationGroups.Count > 0)
            {
                if (!this.ProcessStartDate.HasValue)
                    errorCollection.Add(new DocumentValidationError(ErrorLevel.Conformity, this.DocumentLevel, $"If you set allocation group to reference a long term order property ProcessStartDate must be set.", ""));
            }

            // Path.GetInvalidFileNameChars depends on the platform, so the rejected characters can
            // differ between operating systems.
            if (!string.IsNullOrEmpty(this.DocumentId) && this.DocumentId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Header, $"DocumentId must not contain characters which are invalid in file path.", ""));

            if (this.Positions != null)
            {
                foreach (var pos in this.Positions)
                {
                    // Each position's own findings come first, followed by the checks that need
                    // document context.
                    errorCollection.AddRange(pos.Validate(false));

                    // The boolean result is not used here; only the entries written into
                    // errorCollection matter.
                    if (pos is IBusinessTransactionTypePosition iBussinessTransaction)
                        CheckDocumentTypeBusinessTransactionType(GetDocumentTypeBusinessTransactionTypeSupport(), this.DocumentType, iBussinessTransaction.BusinessTransactionType, errorCollection, true);

                    if (pos is DocumentPositionVatPosition vatPos)
                    {
                        // Both sides are rounded to two decimals before comparison. For example,
                        // Gross 11.90, Net 10.00 and Tax 1.894 give 11.90 against 11.89, a
                        // deviation of 0.01. That is Critical when AllowedVatDeviation is 0 and
                        // passes when it is 0.01 or more.
                        var grossDeviation = Math.Abs(Math.Round(vatPos.GrossValue, 2) - Math.Round(vatPos.NetValue + vatPos.TaxValue, 2));
                        if (grossDeviation > Math.Abs(this.AllowedVatDeviation))
                            errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Position,
                                $"NetValue + TaxValue does not equal GrossValue: PosNr: {pos.PositionNumber}, deviation: {grossDeviation}, allowed: {Math.Abs(this.AllowedVatDeviation)}.", ""));
                    }
                }

                DocumentPositionTotal totalPosition = null;
                // Position numbers must run 0, 1, 2, … in list order; each mismatch is reported
                // separately. The loop also remembers the last position whose Type is Total.
                for (int i = 0; i < this.Positions.Count; i++)
                {
                    // For example, three positions numbered 0, 2, 3 report two errors, at indexes
                    // 1 and 2.
                    if (this.Positions[i].PositionNumber != i)
                        errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Position,
                            $"Incorrect numbering of document position at position {i}, number was {this.Positions[i].PositionNumber}.",
                            this.VALIDATION_ERROR_SOURCE));
                    if (this.Positions[i].Type == DocumentPositionType.Total)
                        totalPosition = this.Positions[i] as DocumentPositionTotal;
                }

                // Compares the total's PositionNumber, not its list index, with Count - 1. With
                // several total positions only the last one found is checked.
                if (totalPosition != null && totalPosition.PositionNumber != this.Positions.Count - 1)
                    errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Position,
                        $"Total position must be the last position (position number).",
                        this.VALIDATION_ERROR_SOURCE));
            }
            else
                errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Header,
                    $"At least one position has to be transmitted.",
                    this.VALIDATION_ERROR_SOURCE));

            if (this.Payments != null)
            {
                // Voucher payments need a voucher id, read through GetVoucherId, on every document
                // type except EndOfDay.
                if (this.DocumentType != DocumentType.EndOfDay)
                {
                    foreach (var payment in this.Payments)
                        if (payment.PaymentType.HasValue && (payment.PaymentType.Value == PaymentType.MultiPurposeVoucher || payment.PaymentType.Value == PaymentType.SinglePurposeVoucher))
                            if (string.IsNullOrEmpty(payment.GetVoucherId()))
                            {
                                errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Payment,
                                    $"If business transaction type is set to {nameof(PaymentType.SinglePurposeVoucher)} or {nameof(PaymentType.MultiPurposeVoucher)} the additional field {VoucherIdFieldName} must be set.",
                                    ""));
                            }
                }

                // An internally cancelled document with payments gets only this error, and the
                // remaining payment checks in the else-if branch are skipped.
                if (this.CancelledDocument && this.Payments.Count > 0)
                    errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Payment,
                        "A immediate cancelled document must not have payments.",
                        ""));
                else if (this.DocumentType != DocumentType.DeliveryNote && this.DocumentType != DocumentType.NullReceipt && this.DocumentType != DocumentType.LongTermOrder && this.DocumentType != DocumentType.Invoice && this.DocumentType != DocumentType.Inventory 
                    && this.DocumentType != DocumentType.ProformaInvoice && this.DocumentType != DocumentType.PreliminaryReceipt)

                {
                    foreach (var payment in this.Payments)
                    {
                        errorCollection.AddRange(payment.Validate(false));
                    }
                    if (this.Positions != null && !this.CancelledDocument)
                    {
                        // Only Booking and Item positions that are VAT positions count toward the
                        // total. The Rounding of the first Total position is added, so items of
                        // 4.99 and 5.00 with a rounding of 0.01 require payments summing exactly
                        // 10.00.
                        var sum = this.Positions.Where(w => w is DocumentPositionVatPosition
                                                     && w.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item))
                                              .Cast<DocumentPositionVatPosition>()
                                              .Sum(s => s.GrossValue);
                        var totalPos = this.Positions.FirstOrDefault(f => f.Type == DocumentPositionType.Total) as DocumentPositionTotal;
                        if (totalPos?.Rounding != null)
                            sum += totalPos.Rounding.Value;

                        // The comparison is exact with no tolerance, unlike the tax-position and
                        // VAT-deviation checks.
                        if (this.Payments.Sum(s => s.Amount) != sum)
                        {
                            errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Header,
                                "Total sum of payments must equal total sum of gross value of positions.", ""));
                        }
                    }
                    // Reachable only when Positions is null: positive payments without any
                    // positions can never match.
                    if (this.Positions == null && this.Payments.Count > 0 && this.Payments.Sum(s => s.Amount) > decimal.Zero)
                    {
                        errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Header,
                            "Total sum of payments must equal total sum of gross value of positions.", ""));
                    }
                }

                // For these types any payment at all is Critical. The message lists all six types
                // joined by commas.
                var documentTypesToCheck = new List<DocumentType>() { DocumentType.Invoice, DocumentType.LongTermOrder, DocumentType.NullReceipt, DocumentType.Inventory, DocumentType.ProformaInvoice, DocumentType.PreliminaryReceipt };
                if (this.DocumentType.In(documentTypesToCheck.ToArray()))
                {
                    if (this.Payments != null && this.Payments.Count > 0)
                        errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Payment, $"Payment not allowed on following document types: '{string.Join(",", documentTypesToCheck)}'.", ""));

                }
            }
            else if (!this.CancelledDocument)
            {
                // Reached only when Payments is null. A non-zero gross sum of Booking/Item VAT
                // positions then requires payments for the four cash-relevant types in the switch;
                // other types pass.
                if (this.Positions != null && this.Positions.Any(w => w is DocumentPositionVatPosition
                                           && w.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item))
                                           && this.Positions.Where(w => w is DocumentPositionVatPosition
                                              && w.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)).Cast<DocumentPositionVatPosition>().Sum(s => s.GrossValue) != 0m)
                {
                    switch (this.DocumentType)
                    {
                        case DocumentType.Receipt:
                        case DocumentType.PayOut:
                        case DocumentType.PayIn:
                        case DocumentType.OpeningBalance:
                            errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Header, $"At least one payment has to be transmitted as document type '{this.DocumentType}' when total sum <> 0.", this.VALIDATION_ERROR_SOURCE));
                            break;
                    }
                }
            }

            if (this.Partner != null)
            {
                // The country code must be a key of the ISO 3166 alpha-3 map. An empty or null
                // code skips this check.
                if (!String.IsNullOrEmpty(this.Partner.CountryCode) && !CultureInfo.CountryCodeIsoMapAlpha3.ContainsKey(this.Partner.CountryCode))
                    errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Header, $"Partner.CountryCode must be of type iso alpha 3166 three letter.", ""));

                // Catches PartnerType values cast from integers that are not defined members of
                // the enum.
                if (!Enum.GetValues(typeof(PartnerType)).Cast<int>().Any(a => a == (int)this.Partner.PartnerType))
                    errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Header, $"PartnerType with value '{this.Partner.PartnerType}' not valid.", ""));

                // The VAT number is checked against the alpha-2 code derived from the partner's
                // alpha-3 country code, with an empty string as the fallback argument for the
                // lookup.
                if (!string.IsNullOrEmpty(this.Partner.VatNumber) && !NumberValidation.CheckVatNumber(this.Partner.VatNumber, CultureInfo.GetIsoAlpha2Code(this.Partner.CountryCode, "")))
                    errorCollection.Add(new DocumentValidationError(ErrorLevel.Critical, DocumentLevel.Header, $"Document.Partner.VatNumber is not a valid vat number", ""));
            }
            // Returns every finding. Deciding which error levels block fiscalisation is left to
            // the caller.
            return errorCollection;
        }
        #endregion Hidden Members
    }
}
