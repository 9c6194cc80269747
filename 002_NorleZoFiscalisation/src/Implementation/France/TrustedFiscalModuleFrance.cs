/*
 * Keeps all French fiscal state in files under a france folder of the client storage. That folder
 * holds one trail per document type, one per reprint type, a grand total trail, two JET event logs
 * and an archives folder. StoreDocument and ReprintDocument append signed texts to the trails, and
 * AddAuditLog appends JET entries. An end-of-day document goes to _Close, which reads the grand
 * total and document trails, signs new totals and writes an archive file. VerifyFiscalArchive and
 * VerifySignature later check those archives with the same text layouts. Every read-then-append
 * step runs under one static lock, so numbers and chains advance one entry at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.France.Archive;
using NorleZo.Fiscalisation.Implementation.France.Model;
using NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog;
using NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog.EventCodes;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Signing.Jcs;
using NorleZo.Fiscalisation.Storage;
using IdentificationType = NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType;

namespace NorleZo.Fiscalisation.Implementation.France
{
    /// <summary>
    /// French module (NF525): receipts, invoices, preliminary receipts and proforma invoices are
    /// signed per document type into a chain (each signed text ends with the previous signature),
    /// reprints are signed into their own chains, every closing signs the period grand totals
    /// (with the perpetual totals) and writes a signed archive of everything since the previous
    /// one; the audit log is kept as signed, chained JET entries. The signing certificate is the
    /// client's external certificate.
    /// </summary>
    public sealed class TrustedFiscalModuleFrance : TrustedFiscalModuleImplementationBase<ClientConfigurationFrance, FranceFiscalisationRequiredAttribute, FranceFiscalProperties>
    {
        /// <summary>
        /// The source name put on every ValidationError raised by archive checks.
        /// </summary>
        public const string ArchiveValidationErrorSource = "France_ValidateArchive";
        /// <summary>
        /// Second-precision timestamps with no separators, always applied to Paris wall-clock time
        /// from _LocalTime.
        /// </summary>
        private const string TimestampFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// Static, so every instance in the process shares this lock, and appends from two modules
        /// cannot interleave.
        /// </summary>
        private static readonly object _lock = new object();
        private readonly string _storagePath;
        private readonly EventLogStore _eventLog;
        private readonly EventLogStore _purgeableEventLog;
        private readonly SignatureTrail _grandTotalTrail;

        public TrustedFiscalModuleFrance(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null)
            : base(client, logger, nameof(TrustedFiscalModuleFrance), storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
            // The archives folder is created here so that _GetArchiveFiles and _WriteArchive
            // always find it.
            _storagePath = Path.Combine(GetClientStoragePath(), "france");
            Directory.CreateDirectory(Path.Combine(_storagePath, "archives"));
            // Entries whose event code is purgeable go to the second store and all others to this
            // one; see AddAuditLog.
            _eventLog = new EventLogStore(new FileStreamProvider(Path.Combine(_storagePath, "eventlog.trail"), true), logger, false);
            _purgeableEventLog = new EventLogStore(new FileStreamProvider(Path.Combine(_storagePath, "eventlog.purgeable.trail"), true), logger, true);
            // Day, month and year totals share one trail; each record holds a whole GrandTotal
            // serialized as JSON.
            _grandTotalTrail = _GetTrail("grandtotal");
        }

        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                var status = GetCountryUnspecificFiscalClientStatus();
                // The status always reports initialized and online, without checking the
                // certificate or the connection.
                status.State = FiscalClientState.Initialized;
                status.Online = true;
                return status;
            }
        }

        public override FiscalResponse InitializeClient(Document startDocument)
        {
            return GetEmptyFiscalResponse();
        }

        public override FiscalResponse CreateDocument(DocumentType documentType)
        {
            return GetEmptyFiscalResponse();
        }

        public override FiscalResponse CancelDocument(Document document)
        {
            return GetEmptyFiscalResponse();
        }

        public override string GetUniqueCashRegisterId()
        {
            return GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber);
        }

        public override FiscalResponse StoreDocument(Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // End-of-day is handled before the fiscal type filter, so a closing runs whether or
            // not EndOfDay is in the fiscal types list.
            if (document.DocumentType == DocumentType.EndOfDay)
            {
                return _Close(document);
            }

            if (!CountryProperties.FiscalDocumentTypes.Contains(document.DocumentType))
            {
                return GetEmptyFiscalResponse();
            }

            // Tax positions are computed outside the lock. A null result becomes an empty list,
            // which signs an empty VAT breakdown and a gross of "0".
            var taxPositions = document.GetTaxPositions(true, null, CountryProperties.NetValuePositionCalculation)?.ToList() ?? new List<DocumentTaxPosition>();
            lock (_lock)
            {
                // Each document type has its own trail, so each type numbers and chains on its
                // own.
                var trail = _GetTrail(document.DocumentType.ToString());
                var last = trail.FetchLast();
                // The new number is the fifth comma field of the last signed text plus one, and an
                // empty trail starts at 1. For example, a last receipt numbered 41 gives 42 and
                // the document number "Receipt-00000042".
                var number = last == null ? 1 : int.Parse(last.Value.Split(',')[4]) + 1;
                // The fields are the VAT breakdown, the gross in cents, the local book time, the
                // register id, the number, the type, N for the first entry or Y otherwise, and the
                // previous signature. The number parse above relies on this field order, and
                // _VerifyChain relies on the previous signature being the last field.
                var signedData = string.Join(",",
                    _FormatVatBreakdown(taxPositions),
                    _FormatAmount(taxPositions.Sum(s => s.GrossAmount)),
                    _LocalTime(document.BookDate).ToString(TimestampFormat, CultureInfo.InvariantCulture),
                    GetUniqueCashRegisterId(),
                    number.ToString(CultureInfo.InvariantCulture),
                    document.DocumentType.ToString(),
                    last == null ? "N" : "Y",
                    last?.Signature ?? "");
                var signature = _Sign(signedData);
                // Appending inside the lock makes the next call read this entry as the last one.
                trail.Push(new StringStorageRecord(signedData) { Signature = signature });
                return _GetFiscalResponse(number, taxPositions, signature, _GetDocumentNumber(document.DocumentType, number), signedData);
            }
        }

        /// <summary>
        /// Signs the reprint into the reprint chain of the document type; the response carries the
        /// number of reprints of this document and of all documents of the type.
        /// </summary>
        public override FiscalResponse ReprintDocument(Document document, string reason, ReprintType? reprintType = null)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            if (!CountryProperties.FiscalDocumentTypes.Contains(document.DocumentType) || document.DocumentType == DocumentType.EndOfDay)
            {
                return GetEmptyFiscalResponse();
            }

            var original = FiscalStorageProvider.DocumentStorageProvider.GetDocumentResponse(document.DocumentGuid);
            object originalNumber = null;
            // The DocumentNumber field of the stored response is preferred. Without a stored
            // response, or without that field, the document's own number is used.
            var documentNumber = original != null && original.AdditionalFields.TryGetValue("DocumentNumber", out originalNumber) ? originalNumber?.ToString() : document.DocumentNumber;
            lock (_lock)
            {
                var trail = _GetTrail("reprint." + document.DocumentType);
                // All reprints of this type are read, so both counts cover the whole trail and not
                // only the current period.
                var reprints = trail.FetchByDate(DateTime.MinValue, DateTime.MaxValue);
                var last = reprints.LastOrDefault();
                // Counts earlier reprints whose first field equals this number. For example, five
                // reprints of the type with two of this document give reprintCount 3, and
                // reprints.Count + 1 gives 6.
                var reprintCount = reprints.Count(c => c.Value.Split(',')[0] == documentNumber) + 1;
                // The signed time is the current Paris time, not the book date. The last field
                // chains to the previous reprint of the same type.
                var signedData = string.Join(",",
                    documentNumber,
                    reprintCount.ToString(CultureInfo.InvariantCulture),
                    document.DocumentType.ToString(),
                    _LocalTime(DateTimeOffset.Now).ToString(TimestampFormat, CultureInfo.InvariantCulture),
                    GetUniqueCashRegisterId(),
                    last == null ? "N" : "Y",
                    last?.Signature ?? "");
                var signature = _Sign(signedData);
                trail.Push(new StringStorageRecord(signedData) { Signature = signature });
                // The number and tax positions come from the stored response when one exists;
                // "DUPLICATA" is passed as the print message.
                return _GetFiscalResponse(original?.FiscalisationDocumentNumber ?? 0, original?.TaxPositions ?? document.TaxPositions, signature, documentNumber, signedData, reprintCount, reprints.Count + 1, "DUPLICATA");
            }
        }

        /// <summary>
        /// Writes each audit log entry as signed JET entry (chained per store, numbered across both).
        /// </summary>
        public override FiscalResponse AddAuditLog(AuditLogEntry auditLogEntry, out bool ensureRecordDateTimeAscending)
        {
            // The base call runs first and its response is returned unchanged; the JET entry is
            // added afterwards.
            var response = base.AddAuditLog(auditLogEntry, out ensureRecordDateTimeAscending);
            lock (_lock)
            {
                var store = EventCodeObject.FromAuditLogEntryType(auditLogEntry.LogEntryType).Purgeable ? _purgeableEventLog : _eventLog;
                // The event id is one above the highest last id of either store, so ids rise
                // across both files while each store chains only to its own last signature.
                var eventId = Math.Max(_eventLog.FetchLast()?.EventId ?? 0, _purgeableEventLog.FetchLast()?.EventId ?? 0) + 1;
                var jetEntry = new JetEntry(eventId, GetUniqueCashRegisterId(), auditLogEntry, store.FetchLast()?.Signature);
                // The signature covers jetEntry.ToString(), which is the same text _VerifyChain
                // later checks.
                jetEntry.Signature = _Sign(jetEntry.ToString());
                store.Push(jetEntry);
            }

            return response;
        }

        /// <summary>
        /// The JET entries recorded between both days (inclusive), in event order.
        /// </summary>
        public List<JetEntry> GetEventLog(DateTime fromDate, DateTime tillDate)
        {
            lock (_lock)
            {
                // Entries from both stores are merged and sorted by EventId to restore one
                // sequence.
                return _eventLog.FetchByDate(fromDate, tillDate).Concat(_purgeableEventLog.FetchByDate(fromDate, tillDate)).OrderBy(o => o.EventId).ToList();
            }
        }

        /// <summary>
        /// The archives (signed JSON) written between both dates.
        /// </summary>
        public IEnumerable<string> GetFrenchArchives(DateTime fromDate, DateTime tillDate)
        {
            // Both bounds are inclusive and compare the time parsed from each file name; each
            // matching file is read in full.
            return _GetArchiveFiles()
                .Where(w => w.ArchiveDateTime >= fromDate && w.ArchiveDateTime <= tillDate)
                .Select(s => File.ReadAllText(s.File))
                .ToList();
        }

        /// <summary>
        /// Checks the signatures and chains inside an archive: documents, reprints, grand totals,
        /// JET entries; with the previous archive also the chaining of the archives.
        /// </summary>
        public List<ValidationError> VerifyFiscalArchive(FrenchArchive frenchArchive, FrenchArchive previousArchive)
        {
            var errors = new List<ValidationError>();
            if (frenchArchive == null)
            {
                errors.Add(_ArchiveError("Archive is empty."));
                return errors;
            }

            // Only documents that have a signature and a SignedData field are checked. They are
            // grouped by type and ordered by fiscal number, which rebuilds each chain as
            // StoreDocument wrote it.
            foreach (var group in (frenchArchive.Documents ?? new List<FranceStoredDocument>())
                         .Where(w => !string.IsNullOrEmpty(w.FiscalResponse?.Signature) && w.FiscalResponse.AdditionalFields.ContainsKey("SignedData"))
                         .GroupBy(g => g.Document?.DocumentType))
            {
                errors.AddRange(_VerifyChain($"document {group.Key}", group.OrderBy(o => o.FiscalResponse.FiscalisationDocumentNumber).Select(s => (s.FiscalResponse.AdditionalFields["SignedData"]?.ToString(), s.FiscalResponse.Signature, (string)null))));
            }

            // Reprint records pass no previous signature, so _VerifyChain takes the chain link
            // from the last comma field of the signed text.
            errors.AddRange(_VerifyChain("reprint preliminary receipt", _TrailChain(frenchArchive.ReprintPreliminaryReceiptSignatures)));
            errors.AddRange(_VerifyChain("reprint receipt", _TrailChain(frenchArchive.ReprintReceiptSignatures)));
            errors.AddRange(_VerifyChain("reprint invoice", _TrailChain(frenchArchive.ReprintInvoiceSignatures)));
            errors.AddRange(_VerifyChain("reprint proforma invoice", _TrailChain(frenchArchive.ReprintProformaInvoiceSignatures)));
            foreach (var group in (frenchArchive.GrandTotals ?? new List<GrandTotal>()).GroupBy(g => g.Type))
            {
                // A null previous signature becomes "", which fails the chain check unless the
                // entry is the first of its group.
                errors.AddRange(_VerifyChain($"grand total {group.Key}", group.Select(s => (s.SignatureData, s.Signature, s.PreviousSignature ?? ""))));
            }

            errors.AddRange(_VerifyChain("audit trail", (frenchArchive.AuditTrail ?? new List<JetEntry>()).Select(s => (s.ToString(), s.Signature, s.PreviousSignature))));
            errors.AddRange(_VerifyChain("technical trail", (frenchArchive.TechTrail ?? new List<JetEntry>()).Select(s => (s.ToString(), s.Signature, s.PreviousSignature))));

            // Archive chaining is checked only when a previous archive is given. Its Signature and
            // ArchiveDateTime must equal this archive's PreviousSignature and LastArchiveDateTime.
            if (previousArchive != null && (frenchArchive.PreviousSignature != previousArchive.Signature || frenchArchive.LastArchiveDateTime != previousArchive.ArchiveDateTime))
            {
                errors.Add(_ArchiveError("Archive is not chained to the previous archive."));
            }

            return errors;
        }

        /// <summary>
        /// Checks the signature of an archive: the JCS canonical form of the archive without its signature, written as
        /// the archive was signed (so an archive the service sent in its own JSON form verifies as well).
        /// </summary>
        public bool VerifySignature(string frenchArchiveJson)
        {
            var archive = JsonConvert.DeserializeObject<FrenchArchive>(frenchArchiveJson);
            var signature = archive?.Signature;
            if (string.IsNullOrEmpty(signature))
            {
                return false;
            }

            // Clearing the signature before serializing reproduces the object as _WriteArchive
            // signed it, when Signature was still unset.
            archive.Signature = null;
            return VerifySignature(new JsonCanonicalizer(JsonConvert.SerializeObject(archive)).GetEncodedUTF8(), signature, true);
        }

        protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            return FranceValidation.ValidateDocument(document);
        }

        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            return FiscalResponseFrance.GetFiscalResponseFrance(0, null, 0, "", GetUniqueCashRegisterId(), "", "", "", _GetSiret(), 0, 0, "", "", "", _GetSoftwareIdentification());
        }

        protected override TimeZoneInfo GetTimeZoneInfoForModule()
        {
            // Paris zone by its IANA id, used for every signed local time.
            return TimeZoneInfo.FindSystemTimeZoneById("Europe/Paris");
        }

        #region private methods

        /// <summary>
        /// Signs the grand totals of the day (and of the month / year the day's closing ends) and
        /// writes the archive of everything since the previous archive.
        /// </summary>
        private FiscalResponse _Close(Document document)
        {
            FrenchArchive archive;
            GrandTotal dayTotal;
            lock (_lock)
            {
                // One timestamp serves every grand total of this closing and the archive, so the
                // archive's grand total filter and its file name agree.
                var now = DateTime.Now;
                var grandTotals = _ReadGrandTotals();
                var lastDay = grandTotals.LastOrDefault(w => w.Type == GrandTotalType.Day);
                // Documents are counted from the last day total's timestamp; with no day total
                // yet, from the start of the trails.
                var since = lastDay?.TimeStamp ?? DateTime.MinValue;
                var signedDocuments = new[] { DocumentType.Receipt, DocumentType.Invoice }
                    .SelectMany(s => _GetTrail(s.ToString()).FetchAllAfter(since))
                    .Select(s => s.Value.Split(','))
                    .ToList();
                // Only receipts and invoices count. Field 0 is the VAT breakdown and field 1 the
                // gross in cents.
                var vatRates = signedDocuments.SelectMany(s => _ParseVatBreakdown(s[0])).ToList();
                // For example, a previous cumulative total of 500.00 and documents of 120.00 and
                // -20.00 give a cumulative total of 600.00 and an absolute total 140.00 above the
                // previous one. The period id is the local book date.
                dayTotal = _SignGrandTotal(grandTotals, GrandTotalType.Day, _LocalTime(document.BookDate).ToString("yyyyMMdd"), now, vatRates,
                    (lastDay?.CumulativeAlgebraicGrandTotal ?? 0) + vatRates.Sum(s => s.GrossAmount),
                    (lastDay?.AbsoluteGrandTotal ?? 0) + signedDocuments.Sum(s => Math.Abs(_ParseAmount(s[1]))));

                var periods = new[] { (GrandTotalType.Month, "yyyyMM"), (GrandTotalType.Year, "yyyy") };
                foreach (var (type, format) in periods)
                {
                    var lastPeriod = grandTotals.LastOrDefault(w => w.Type == type);
                    // These are the day totals signed since the last total of this period type,
                    // including the new day total, which _SignGrandTotal has just added.
                    var previousDays = grandTotals.Where(w => w.Type == GrandTotalType.Day && w.TimeStamp > (lastPeriod?.TimeStamp ?? DateTime.MinValue)).ToList();
                    var periodId = previousDays.FirstOrDefault()?.PeriodId.Substring(0, format.Length);
                    // A period total is signed when the first such day's prefix (6 characters for
                    // a month, 4 for a year) differs from the new day's prefix, meaning that
                    // earlier period has ended. If the first such day is the new day itself,
                    // nothing is signed.
                    if (periodId != null && periodId != dayTotal.PeriodId.Substring(0, format.Length))
                    {
                        var days = previousDays.Where(w => w.PeriodId.StartsWith(periodId)).ToList();
                        // Cumulative and absolute totals are carried forward from the period's
                        // last day rather than summed.
                        _SignGrandTotal(grandTotals, type, periodId, now, days.SelectMany(s => s.VatRates).ToList(), days.Last().CumulativeAlgebraicGrandTotal, days.Last().AbsoluteGrandTotal);
                    }
                }

                // The archive is written inside the lock after all totals are signed, so it
                // contains them.
                archive = _WriteArchive(now, grandTotals);
            }

            // This is logged after the lock is released, and is skipped when TrustedFiscalModule
            // is null.
            TrustedFiscalModule?.AddAuditLog(LogEntryType.FiscalArchiveIntermediate, DateTime.Now, false, out _, $"AUTO: Archive {archive.ArchiveDateTime:yyyyMMddHHmmss} written.");
            // The closing response carries the day total: number 0, its VAT rates and signature,
            // the period id as document number, and its signed text.
            return _GetFiscalResponse(0, dayTotal.VatRates, dayTotal.Signature, dayTotal.PeriodId, dayTotal.SignatureData);
        }

        private GrandTotal _SignGrandTotal(List<GrandTotal> grandTotals, GrandTotalType type, string periodId, DateTime timeStamp, List<DocumentTaxPosition> vatRates, decimal cumulative, decimal absolute)
        {
            var previous = grandTotals.LastOrDefault(w => w.Type == type);
            // Rates are merged by VAT id and percent, summed and ordered by id, so the signed
            // breakdown does not depend on the order in which documents arrived.
            var rates = vatRates.GroupBy(g => new { g.VatIdentification, g.VatPercent1 })
                .Select(s => new DocumentTaxPosition { VatIdentification = s.Key.VatIdentification, VatPercent1 = s.Key.VatPercent1, NetAmount = s.Sum(x => x.NetAmount), VatAmount = s.Sum(x => x.VatAmount), GrossAmount = s.Sum(x => x.GrossAmount) })
                .OrderBy(o => o.VatIdentification)
                .ToList();
            var grandTotal = new GrandTotal
            {
                TimeStamp = timeStamp,
                Type = type,
                PeriodId = periodId,
                VatRates = rates,
                GrossGrandTotal = rates.Sum(s => s.GrossAmount),
                NetGrandTotal = rates.Sum(s => s.NetAmount),
                CumulativeAlgebraicGrandTotal = cumulative,
                AbsoluteGrandTotal = absolute,
                PreviousSignature = previous?.Signature
            };
            // The type and period id are joined without a separator, for example "Month" followed
            // by six digits. The previous signature is chained per type.
            grandTotal.SignatureData = string.Join(",",
                _FormatVatBreakdown(rates),
                _FormatAmount(grandTotal.GrossGrandTotal),
                _FormatAmount(cumulative),
                _FormatAmount(absolute),
                _LocalTime(timeStamp).ToString(TimestampFormat, CultureInfo.InvariantCulture),
                GetUniqueCashRegisterId(),
                type + periodId,
                previous == null ? "N" : "Y",
                previous?.Signature ?? "");
            grandTotal.Signature = _Sign(grandTotal.SignatureData);
            // The record time is the closing timestamp, which _Close and _WriteArchive compare
            // against.
            _grandTotalTrail.Push(new StringStorageRecord(JsonConvert.SerializeObject(grandTotal), timeStamp) { Signature = grandTotal.Signature });
            // Adding the total to the caller's list lets the period loop and the archive see it.
            grandTotals.Add(grandTotal);
            return grandTotal;
        }

        /// <param name="grandTotals">All grand totals signed so far, the ones of this closing included.</param>
        private FrenchArchive _WriteArchive(DateTime archiveDateTime, List<GrandTotal> grandTotals)
        {
            var previous = _GetArchiveFiles().LastOrDefault();
            // With no archive files, LastOrDefault returns the default tuple, whose File is null,
            // so there is no previous archive.
            var previousArchive = previous.File == null ? null : JsonConvert.DeserializeObject<FrenchArchive>(File.ReadAllText(previous.File));
            var since = previousArchive?.ArchiveDateTime ?? DateTime.MinValue;
            // JET entries written after the previous archive, merged by EventId and split below by
            // Purgable.
            var jetEntries = _eventLog.FetchAllAfter(since).Concat(_purgeableEventLog.FetchAllAfter(since)).OrderBy(o => o.EventId).ToList();
            var properties = CountryProperties;
            var documentStorage = FiscalStorageProvider.DocumentStorageProvider;
            var closingIdentifier = documentStorage.GetNextEndOfDayNumber();
            // Each document from GetActualDocuments is paired with its stored response and tagged
            // with the next end-of-day number.
            var archive = new FrenchArchive
            {
                LastArchiveDateTime = previousArchive?.ArchiveDateTime,
                ArchiveDateTime = archiveDateTime,
                FiscalClient = Client,
                FiscalModuleName = nameof(TrustedFiscalModuleFrance),
                FiscalModuleVersion = GetType().Assembly.GetName().Version?.ToString(),
                FiscalCountryModuleVersion = properties.CountryModuleVersion.ToString(),
                ApplicationVersion = Client.CashRegister?.Software?.Version,
                CertifiedVersion = ClientConfiguration.CertifiedVersions,
                // the documents of the period being closed (every closing writes an archive)
                Documents = documentStorage.GetActualDocuments()
                    .Select(s => (Document: s, Response: documentStorage.GetDocumentResponse(s.DocumentGuid)))
                    .Select(s => new FranceStoredDocument { ClosingIdentifier = closingIdentifier, Document = s.Document, FiscalResponse = s.Response, TaxPositions = s.Response?.TaxPositions })
                    .ToList(),
                AuditTrail = jetEntries.Where(w => !w.Purgable).ToList(),
                TechTrail = jetEntries.Where(w => w.Purgable).ToList(),
                ReprintPreliminaryReceiptSignatures = _GetTrail("reprint." + DocumentType.PreliminaryReceipt).FetchAllAfter(since).ToList(),
                ReprintReceiptSignatures = _GetTrail("reprint." + DocumentType.Receipt).FetchAllAfter(since).ToList(),
                ReprintInvoiceSignatures = _GetTrail("reprint." + DocumentType.Invoice).FetchAllAfter(since).ToList(),
                ReprintProformaInvoiceSignatures = _GetTrail("reprint." + DocumentType.ProformaInvoice).FetchAllAfter(since).ToList(),
                GrandTotals = grandTotals.Where(w => w.TimeStamp > since).ToList(),
                SignatureChaining = previousArchive == null ? 'N' : 'Y',
                PreviousSignature = previousArchive?.Signature,
                SignatureCanonicalization = true,
                IssuersRcs = Client.CompanyIdentification?.FirstOrDefault(f => f.Type == IdentificationType.CommercialRegisterNumber)?.Identification,
                SigningCertificate = Convert.ToBase64String(GetExternalCertificate().RawData)
            };
            // The signature covers the JCS canonical form of the archive while Signature is still
            // unset; the file is written afterwards, with the signature included.
            archive.Signature = _Sign(new JsonCanonicalizer(JsonConvert.SerializeObject(archive)).GetEncodedString());
            // The file name carries the archive time to the millisecond, and _GetArchiveFiles
            // parses it back for ordering and date filters.
            File.WriteAllText(Path.Combine(_storagePath, "archives", $"archive_{archiveDateTime:yyyyMMddHHmmssfff}.json"), JsonConvert.SerializeObject(archive));
            return archive;
        }

        private List<(DateTime ArchiveDateTime, string File)> _GetArchiveFiles()
        {
            // Files are ordered by the time parsed from the name; a name that does not match the
            // format makes ParseExact throw.
            return Directory.GetFiles(Path.Combine(_storagePath, "archives"), "archive_*.json")
                .Select(s => (DateTime.ParseExact(Path.GetFileNameWithoutExtension(s).Substring("archive_".Length), "yyyyMMddHHmmssfff", CultureInfo.InvariantCulture), s))
                .OrderBy(o => o.Item1)
                .ToList();
        }

        private List<GrandTotal> _ReadGrandTotals()
        {
            // Every grand total ever signed is read back in trail order.
            return _grandTotalTrail.FetchByDate(DateTime.MinValue, DateTime.MaxValue).Select(s => JsonConvert.DeserializeObject<GrandTotal>(s.Value)).ToList();
        }

        private List<ValidationError> _VerifyChain(string name, IEnumerable<(string Data, string Signature, string PreviousSignature)> chain)
        {
            var errors = new List<ValidationError>();
            string previousSignature = null;
            var index = 0;
            foreach (var link in chain)
            {
                index++;
                // A link with empty data or an empty signature counts as invalid without being
                // verified.
                if (string.IsNullOrEmpty(link.Data) || string.IsNullOrEmpty(link.Signature) || !VerifySignature(Encoding.UTF8.GetBytes(link.Data), link.Signature, true))
                {
                    errors.Add(_ArchiveError($"Signature of {name} entry {index} is not valid."));
                }

                // The link is either the explicit previous signature or, when that is null, the
                // last comma field of the signed text.
                var chainedTo = link.PreviousSignature ?? link.Data?.Split(',').Last();
                // The first link is never compared, so a chain in an archive may start from a
                // signature outside it.
                if (previousSignature != null && chainedTo != previousSignature)
                {
                    errors.Add(_ArchiveError($"Entry {index} of {name} is not chained to its predecessor."));
                }

                // This is updated even after an invalid link, so the next link is compared with
                // the signature actually stored.
                previousSignature = link.Signature;
            }

            return errors;
        }

        private static IEnumerable<(string, string, string)> _TrailChain(List<StringStorageRecord> records)
        {
            return (records ?? new List<StringStorageRecord>()).Select(s => (s.Value, s.Signature, (string)null));
        }

        private static ValidationError _ArchiveError(string text) => new ValidationError(ErrorLevel.Error, text, ArchiveValidationErrorSource);

        private SignatureTrail _GetTrail(string name)
        {
            // Each call opens a new trail object over the file named after the lower-cased name,
            // such as "receipt.trail".
            return new SignatureTrail(new FileStreamProvider(Path.Combine(_storagePath, name.ToLowerInvariant() + ".trail"), true), _logger);
        }

        private string _Sign(string data) => SignData(Encoding.UTF8.GetBytes(data), true);

        /// <summary>
        /// Converts to Paris wall-clock time and drops the offset.
        /// </summary>
        private DateTime _LocalTime(DateTimeOffset dateTime) => TimeZoneInfo.ConvertTime(dateTime, GetTimeZoneInfoForModule()).DateTime;

        /// <summary>
        /// A null signature, or one shorter than 19 characters, gives an empty fiscal mark.
        /// </summary>
        private FiscalResponse _GetFiscalResponse(int number, List<DocumentTaxPosition> taxPositions, string signature, string documentNumber, string signedData, int reprintCount = 0, int reprintCountAll = 0, string printMessage = "")
        {
            // the fiscal mark printed on the document: the 3rd, 7th, 13th and 19th character of the signature
            var fiscalMark = signature?.Length >= 19 ? new string(new[] { signature[2], signature[6], signature[12], signature[18] }) : "";
            return FiscalResponseFrance.GetFiscalResponseFrance(number, taxPositions, 0, signature, GetUniqueCashRegisterId(), printMessage, "", fiscalMark, _GetSiret(), reprintCount, reprintCountAll, documentNumber, signedData, "", _GetSoftwareIdentification());
        }

        private static string _GetDocumentNumber(DocumentType documentType, int number)
        {
            // Zero-pads to eight digits, for example "Invoice-00000007".
            return $"{documentType}-{number:D8}";
        }

        private string _GetSiret()
        {
            var storeSiret = Client.StoreParameter?.FirstOrDefault(f => f.ParameterName == FranceFiscalProperties.SIRET_STOREPARAMETER_NAME)?.ParameterValue;
            if (FranceFiscalProperties.IsAssociationLaw1901(Client))
            {
                // An association uses only the store's SIRET parameter, or "" if that parameter is
                // absent.
                return storeSiret ?? "";
            }

            var siren = Client.CompanyIdentification?.FirstOrDefault(f => f.Type == IdentificationType.BusinessIdenticationNumber)?.Identification;
            // Otherwise the result is the SIREN followed by the store's SIRET parameter or, when
            // that is empty, the store number.
            return $"{siren}{(string.IsNullOrEmpty(storeSiret) ? Client.StoreNumber : storeSiret)}";
        }

        private string _GetSoftwareIdentification()
        {
            // Trim only removes spaces at the ends left by an absent brand, version or certificate
            // number.
            return $"{Client.CashRegister?.Software?.Brand} {Client.CashRegister?.Software?.Version} NF525 {ClientConfiguration.CertificateNumber}".Trim();
        }

        /// <summary>rate (basis points):net (cents):gross (cents) per VAT rate, separated by '|'.</summary>
        private static string _FormatVatBreakdown(IEnumerable<DocumentTaxPosition> taxPositions)
        {
            // The output is actually id:percent×100:net cents:gross cents for each rate, joined by
            // '|'. For example, id 1 at 20 with net 10.00 and gross 12.00 gives
            // "1:2000:1000:1200".
            return string.Join("|", taxPositions.Select(s => $"{s.VatIdentification}:{Math.Round(s.VatPercent1 * 100M):0}:{_FormatAmount(s.NetAmount)}:{_FormatAmount(s.GrossAmount)}"));
        }

        private static IEnumerable<DocumentTaxPosition> _ParseVatBreakdown(string vatBreakdown)
        {
            // Reverses _FormatVatBreakdown and derives VAT as gross minus net; an empty breakdown
            // yields no positions.
            return vatBreakdown.Split('|', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split(':')).Select(s => new DocumentTaxPosition
            {
                VatIdentification = int.Parse(s[0], CultureInfo.InvariantCulture),
                VatPercent1 = decimal.Parse(s[1], CultureInfo.InvariantCulture) / 100M,
                NetAmount = _ParseAmount(s[2]),
                GrossAmount = _ParseAmount(s[3]),
                VatAmount = _ParseAmount(s[3]) - _ParseAmount(s[2])
            });
        }

        /// <summary>Amounts are signed in cents.</summary>
        private static string _FormatAmount(decimal amount) => Math.Round(amount * 100M).ToString("0", CultureInfo.InvariantCulture);

        /// <summary>
        /// This is the inverse of _FormatAmount, so "1200" becomes 12.00. _FormatAmount's
        /// Math.Round rounds half to even, so 0.125 is signed as 12 cents.
        /// </summary>
        private static decimal _ParseAmount(string amount) => decimal.Parse(amount, CultureInfo.InvariantCulture) / 100M;

        #endregion
    }
}
