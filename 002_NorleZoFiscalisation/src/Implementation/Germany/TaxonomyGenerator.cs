/*
 * Turns fiscalised documents into German cash-register taxonomy objects and persists them per open
 * cash point closing. A document that is not end-of-day is mapped into a closing head, a
 * signing-module record and a Transaction. These go through _StoreTransaction into the file store
 * and, when one was given, the cloud store. An end-of-day document instead loads every stored
 * transaction of the open closing and aggregates them into a CashPointClosing with business-case
 * and payment totals. That closing is written, the open closing is cleaned, and the number of the
 * finished closing is returned. DocumentReferences is loaded at construction, grows with each
 * stored transaction and is written back at end of day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Common.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;
using NorleZo.Fiscalisation.Model.Document;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Vat = NorleZo.Fiscalisation.Model.Vat;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    /// Keeps one client's stores and reference map. Every public path works against the closing
    /// number that the file store reports as open at the time of the call.
    /// </summary>
    public class TaxonomyGenerator : LoggingBase
    {
        /// <summary>
        /// Required store and the only one that is read from. It supplies the open closing number,
        /// stored headers, security data, transactions and the persisted reference list.
        /// </summary>
        readonly ITaxonomyStoreBase _taxonomyFileStore;

        readonly FiscalClient _client;
        /// <summary>
        /// Optional mirror store. Every call on it uses the null-conditional operator, so passing
        /// null only skips the cloud writes. Nothing is ever read back from it.
        /// </summary>
        readonly TaxonomyCloudStore _taxonomyCloudStore;

        /// <summary>
        /// Maps a transaction head id to the Reference that later documents use to point at that
        /// transaction. The key equals Reference.Id for entries added here. A duplicate key is
        /// rejected both when loading and when adding.
        /// </summary>
        internal readonly Dictionary<string, Reference> DocumentReferences = new Dictionary<string, Reference>();

        /// <summary>
        /// The client and the file store are mandatory; the cloud store may be null. The reference
        /// map is filled here, so the file store must already answer LoadTransactionReferences for
        /// this client when the generator is built.
        /// </summary>
        public TaxonomyGenerator(ILogger logger, FiscalClient client, ITaxonomyStoreBase taxonomyFileStore, TaxonomyCloudStore taxonomyCloudStore) : base(logger, "TaxonomyGenerator")
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
            _taxonomyFileStore = taxonomyFileStore ?? throw new ArgumentNullException(nameof(taxonomyFileStore));
            _taxonomyCloudStore = taxonomyCloudStore;

            // Must run after _client and _taxonomyFileStore are assigned, because it reads both.
            _InitializeDocumentReferences();
        }

        /// <summary>
        /// Stores the document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="cancelDocument">if set to <c>true</c> [cancel document].</param>
        /// <param name="uniqueCashRegisterId"></param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">document</exception>
        /// <exception cref="System.ArgumentNullException">uniqueCashRegisterId</exception>
        public int StoreDocument(Model.Document.Document document, bool cancelDocument, string uniqueCashRegisterId)
        {
            // Returns 0 for every ordinary document. For an end-of-day document it returns the
            // number of the closing that was just finalised.
            if (document == null) throw new ArgumentNullException(nameof(document));
            if (string.IsNullOrEmpty(uniqueCashRegisterId)) throw new ArgumentNullException(nameof(uniqueCashRegisterId));

            // The three arguments are built left to right: head, then signing module, then
            // transaction. Each one rejects a document without a German FiscalResponse before
            // anything is stored.
            if (document.DocumentType != DocumentType.EndOfDay)
            {
                _StoreTransaction(GetCashPointClosingHeadFromDocument(document, uniqueCashRegisterId), _GetCashPointClosingSecurityModuleFromDocument(document), _GetTransactionFromDocument(document, cancelDocument));
            }
            else
            {
                // The end-of-day document itself is not stored as a transaction. Its head only
                // serves as the header of the closing that is built from the already stored
                // transactions.
                var finalClosing = GetOpenEndOfDayCashPointClosing(_client.UniqueClientId, document, uniqueCashRegisterId);
                return _FinalizeEndOfDay(finalClosing);
            }

            return 0;
        }

        /// <summary>
        /// Creates the end of day cash point closing.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="endOfDayHeader">The header.</param>
        /// <param name="cashPointClosingSecurity">The security.</param>
        /// <param name="transactions">The transactions.</param>
        /// <param name="cashPointClosingNumber">The cash point closing number.</param>
        /// <param name="documentReferences">The document references.</param>
        /// <returns></returns>
        public static CashPointClosing CreateEndOfDayCashPointClosing(ILogger logger, CashPointClosingHead endOfDayHeader, CashPointClosingSecurity cashPointClosingSecurity, List<Transaction> transactions, int cashPointClosingNumber, Dictionary<string, Reference> documentReferences = null)
        {
            // Mutates its inputs: the header's ids, dates and VAT definitions, the reference
            // dates, and the transactions' VAT entries are all changed in place. With no
            // transactions the statement keeps an empty business-case list and no payment, and the
            // header stays as passed in.
            var cashStatement = new CashStatement
            {
                BusinessCases = new List<BusinessCase>()
            };

            // The lifted comparison is false for both null and empty lists, so both cases take the
            // warning branch.
            if (transactions?.Count > 0)
            {
                // First and last are chosen by Head.Number, not by list order. Example: numbers 3,
                // 1, 2 give first = 1 and last = 3. CreationDate then comes from transaction 1's
                // end time and BusinessDate from transaction 3's end time.
                var firstTransaction = transactions.OrderBy(t => t.Head.Number).First();
                var lastTransaction = transactions.OrderByDescending(t => t.Head.Number).First();

                endOfDayHeader.FirstId = firstTransaction.Head.Id;
                endOfDayHeader.LastId = lastTransaction.Head.Id;
                endOfDayHeader.CreationDate = firstTransaction.Head.TimestampEnd.Date;
                endOfDayHeader.BusinessDate = lastTransaction.Head.TimestampEnd.Date;

                // Zero placeholder. It is replaced by the computed totals below, or set to null
                // when no payment types exist.
                cashStatement.Payment = new Taxonomy.Payment
                {
                    FullAmount = 0,
                    CashAmount = 0,
                    PaymentTypes = new List<PaymentPaymentType>()
                };

                // Stamps the map entries of this closing's transactions with the closing's
                // business date. The same Reference instances are written back by
                // _StoreDocumentReferenceList during _FinalizeEndOfDay.
                if (documentReferences is {Count: > 0})
                {
                    foreach (var t in transactions.Where(t => documentReferences.ContainsKey(t.Head.Id)))
                    {
                        documentReferences[t.Head.Id].Date = endOfDayHeader.BusinessDate;
                    }
                }

                // Head-level references that point to a transaction inside this same closing get
                // the closing's business date. References to other closings and external
                // references keep their own date.
                foreach (var reference in transactions
                    .Select(t => t.Head.References)
                    .Where(r => r != null)
                    .SelectMany(r => r)
                    .Where(r => r.CashPointClosing == cashPointClosingNumber && r.Type == Taxonomy.ReferenceType.Transaktion))
                {
                    reference.Date = endOfDayHeader.BusinessDate;
                }

                // Same date stamping for references attached to individual lines. The loop
                // variable holds a Reference, not a Line.
                foreach (var line in transactions
                    .Where(t => t?.Data?.Lines != null)
                    .SelectMany(t => t.Data.Lines)
                    .Where(l => l.References != null)
                    .SelectMany(l => l.References)
                    .Where(r => r.CashPointClosing == cashPointClosingNumber && r.Type == Taxonomy.ReferenceType.Transaktion))
                {
                    line.Date = endOfDayHeader.BusinessDate;
                }
                
                // Business cases might contain multiple lines with same bc class, we will merge them here per endofday
                cashStatement.BusinessCases = transactions
                    .Where(t => t.Data?.Lines != null && t.Head.Type != Taxonomy.TransactionType.AvBestellung && t.Head.Type != Taxonomy.TransactionType.AvTraining)
                    .SelectMany(l => l.Data.Lines)
                    .Select(l => l.BusinessCase.BusinessCaseLineClass)
                    .Where(bc => bc != null)
                    .GroupBy(b => b.Type)
                    .Select(u => new BusinessCase
                    {
                        Type = u.Key,
                        AmountsPerVatId = GetVatAmountsFromBusinessCasesPerType(u)
                    })
                    .ToList();

                // Groups payments by type and currency. Only AvTraining is excluded here, so
                // AvBestellung payments still count. A group in the base currency sums Amount, any
                // other group sums ForeignAmount with null read as 0. Example: 20 EUR cash plus 5
                // CHF cash with EUR as base gives two groups, 20 and 5.
                cashStatement.Payment.PaymentTypes =
                    transactions
                        .Where(t => t.Data?.PaymentTypes != null && t.Head.Type != Taxonomy.TransactionType.AvTraining)
                        .SelectMany(l => l.Data.PaymentTypes)
                        .GroupBy(l => new { l.Type, l.CurrencyCode})
                        .Select(u => new PaymentPaymentType
                        {
                            Type = u.Key.Type,
                            CurrencyCode = u.Key.CurrencyCode,
                            Amount = u.Sum(a => u.Key.CurrencyCode == endOfDayHeader.Company.Location.CashRegister.BaseCurrencyCode ? a.Amount : (a.ForeignAmount ?? 0))
                        }).ToList();

                // No payment types at all leaves the statement without a Payment object rather
                // than one holding zero totals.
                if (cashStatement.Payment?.PaymentTypes?.Count > 0)
                {
                    // Covers cash (Bar) only, grouped by currency with the same
                    // base-versus-foreign amount rule as above.
                    cashStatement.Payment.CashAmountsByCurrency =
                        transactions
                            .Where(t => t.Data?.PaymentTypes != null && t.Head.Type != Taxonomy.TransactionType.AvTraining)
                            .SelectMany(l => l.Data.PaymentTypes)
                            .Where(w => w.Type == TypeEnum.Bar)
                            .GroupBy(l => l.CurrencyCode)
                            .Select(u => new CashAmountsByCurrency
                            {
                                CurrencyCode = u.Key,
                                Amount = u.Sum(a => u.Key != endOfDayHeader.Company.Location.CashRegister.BaseCurrencyCode ? (a.ForeignAmount ?? 0) : a.Amount)
                            })
                            .ToList();
                    // Both totals add up the grouped Amount values as they stand. A group in a
                    // foreign currency contributes its foreign amount.
                    cashStatement.Payment.CashAmount = cashStatement.Payment.PaymentTypes.Where(p => p.Type == TypeEnum.Bar).Sum(s => s.Amount);
                    cashStatement.Payment.FullAmount = cashStatement.Payment.PaymentTypes.Sum(s => s.Amount);
                }
                else
                {
                    cashStatement.Payment = null;
                }

                // Keeps supported VAT definitions whose validity range, compared by date only and
                // inclusive at both ends, contains BusinessDate, or CreationDate when BusinessDate
                // is null.
                var vatDefinitionsAtBookingDate = GermanyValidation.SupportedVatDefinitions.Where(f => (endOfDayHeader.BusinessDate ?? endOfDayHeader.CreationDate).Date >= f.ValidFrom.Date
                                                                                                && (endOfDayHeader.BusinessDate ?? endOfDayHeader.CreationDate).Date <= f.ValidTo.Date).ToList();

                // Replaces the register's VAT definitions with one entry per distinct VAT id found
                // in any line's business case. Training transactions are not filtered out here.
                // Percentage and caption come from the definition valid on the booking date.
                endOfDayHeader.Company.Location.CashRegister.VatDefinitions =
                    transactions
                        .Where(t => t.Data?.Lines != null)
                        .SelectMany(l => l.Data.Lines)
                        .Select(l => l.BusinessCase.BusinessCaseLineClass)
                        .Where(bc => bc?.AmountsPerVatId != null)
                        .SelectMany(a => a.AmountsPerVatId)
                        .GroupBy(v => v.Id)
                        .Select(u =>
                        {
                            // When several supported definitions share the id within the date
                            // range, the first one in list order wins.
                            var vatDefinition = vatDefinitionsAtBookingDate.FirstOrDefault(v => v.VatIdentification == u.Key);
                            return new VatDefinition()
                            {
                                Id = u.Key,
                                Percentage = vatDefinition.VatPercent,
                                Description = vatDefinition.Caption
                            };
                        }).ToList();
            }
            else
            {
                // The closing is still built and returned, carrying only the header, security and
                // the empty statement.
                logger.LogWarning("Creating EndOfDayCashPointClosing without any transactions!");
            }

            // Has to run after the aggregation above, because it discards the net and VAT figures
            // that the business-case sums need. It runs whether or not transactions were found.
            _RemoveVatValuesFromTransactions(transactions);

            return new CashPointClosing()
            {
                Number = cashPointClosingNumber,
                Head = endOfDayHeader,
                Security = cashPointClosingSecurity,
                Transactions = transactions,
                CashStatement = cashStatement
            };
        }

        /// <summary>
        /// Accepts only this generator's own client id, non-empty. Number, security and
        /// transactions all come from the file store, and the live reference map is handed on so
        /// its dates are updated for the later save.
        /// </summary>
        internal CashPointClosing GetOpenEndOfDayCashPointClosing(Guid uniqueClientId, Model.Document.Document document, string uniqueCashRegisterId)
        {
            if(uniqueClientId == Guid.Empty) throw new ArgumentOutOfRangeException(nameof(uniqueClientId));
            if (uniqueClientId != _client.UniqueClientId) throw new ArgumentOutOfRangeException(nameof(uniqueClientId), "uniqueClientId doesn't match internal clientId!");

            // The end-of-day document's head becomes the closing header; its ids and dates are
            // overwritten when transactions exist.
            var endOfDayHeader = GetCashPointClosingHeadFromDocument(document, uniqueCashRegisterId);
            // The open closing number is read before security and transactions, so both loads
            // target the same closing.
            var cashPointClosingNumber = _taxonomyFileStore.GetOpenCashPointClosingNumber(_client.UniqueClientId);
            var cashPointClosingSecurity = _taxonomyFileStore.LoadCashPointClosingSecurity(_client.UniqueClientId, cashPointClosingNumber);
            var transactions = _taxonomyFileStore.LoadTransactions(_client.UniqueClientId, cashPointClosingNumber);

            return CreateEndOfDayCashPointClosing(_logger, endOfDayHeader, cashPointClosingSecurity, transactions, cashPointClosingNumber, DocumentReferences);
        }

        /// <summary>
        /// Writes the finished closing and only then cleans the open closing, each time in the file
        /// store first and the cloud store second. Cleaning first would discard the transactions
        /// before the closing holding them was saved.
        /// </summary>
        private int _FinalizeEndOfDay(CashPointClosing finalClosing)
        {
            if (finalClosing == null) throw new ArgumentOutOfRangeException(nameof(finalClosing));

            // Read again from the store; this is the number that gets cleaned and returned.
            var cashPointClosingNumber = _taxonomyFileStore.GetOpenCashPointClosingNumber(_client.UniqueClientId);
            _taxonomyFileStore.StoreCashPointClosing(_client.UniqueClientId, finalClosing);
            _taxonomyCloudStore?.StoreCashPointClosing(_client.UniqueClientId, finalClosing);
            _taxonomyFileStore.CleanCashPointClosing(_client.UniqueClientId, cashPointClosingNumber);
            _taxonomyCloudStore?.CleanCashPointClosing(_client.UniqueClientId, cashPointClosingNumber);
            // Saved last so the business dates stamped during closing creation are persisted.
            _StoreDocumentReferenceList();
            return cashPointClosingNumber;
        }

        /// <summary>
        /// Flattens the per-VAT entries of every business case in one group, with a null list
        /// treated as empty. It then sums per VAT id, reading missing amounts as 0. Example:
        /// entries (id 1, incl 10, excl null) and (id 1, incl 5, excl 4) give id 1 with InclVat 15
        /// and ExclVat 4.
        /// </summary>
        static List<VatAmountGrossAndNet> GetVatAmountsFromBusinessCasesPerType(IEnumerable<BusinessCaseLineClass> uniqueBusinessCases)
        {
            return uniqueBusinessCases
                .SelectMany(s => s.AmountsPerVatId ?? [])
                .GroupBy(v => v.Id)
                .Select(a => new VatAmountGrossAndNet
                {
                    Id = a.Key,
                    ExclVat = a.Sum(e => e.ExclVat ?? 0),
                    InclVat = a.Sum(e => e.InclVat ?? 0),
                    Vat = a.Sum(e => e.Vat ?? 0)
                })
                .ToList();
        }

        /// <summary>
        /// Replaces each per-VAT entry with a new object that keeps only the id and the gross
        /// amount. Net and VAT are dropped from every line and item entry, and sub-item entries
        /// also keep their net amount.
        /// </summary>
        static void _RemoveVatValuesFromTransactions(List<Transaction> transactions)
        {
            // Works in place on the transactions that end up in the returned closing. Each list is
            // replaced by new objects, so the original entry objects are left unchanged.
            foreach (var transaction in transactions)
            {
                // Null transactions, transactions without data and transactions with an empty line
                // list are skipped.
                if (transaction?.Data?.Lines.Count > 0)
                {
                    foreach (var line in transaction.Data.Lines)
                    {
                        if (line?.BusinessCase.BusinessCaseLineClass?.AmountsPerVatId?.Count > 0)
                        {
                            // Keeps only Id and InclVat. ExclVat and Vat stay unset on the new
                            // entries.
                            line.BusinessCase.BusinessCaseLineClass.AmountsPerVatId = line.BusinessCase.BusinessCaseLineClass.AmountsPerVatId.Select(oldValue => new VatAmountOnly { Id = oldValue.Id, InclVat = oldValue.InclVat}).ToList();
                        }
                        if (line?.Item?.BaseAmountsPerVatId?.Count > 0)
                        {
                            line.Item.BaseAmountsPerVatId = line.Item.BaseAmountsPerVatId.Select(oldValue => new VatAmountOnly { Id = oldValue.Id, InclVat = oldValue.InclVat}).ToList();
                        }
                        if (line?.Item?.DiscountsPerVatId?.Count > 0)
                        {
                            line.Item.DiscountsPerVatId = line.Item.DiscountsPerVatId.Select(oldValue => new VatAmountOnly { Id = oldValue.Id, InclVat = oldValue.InclVat}).ToList();
                        }
                        if (line?.Item?.ExtraAmountsPerVatId?.Count > 0)
                        {
                            line.Item.ExtraAmountsPerVatId = line.Item.ExtraAmountsPerVatId.Select(oldValue => new VatAmountOnly { Id = oldValue.Id, InclVat = oldValue.InclVat}).ToList();
                        }
                        if (line?.Item?.SubItems?.Count > 0)
                        {
                            foreach (var subItem in line.Item.SubItems)
                            {
                                if (subItem?.AmountPerVatId != null)
                                {
                                    // Sub-items keep ExclVat as well as Id and InclVat; only Vat
                                    // is dropped.
                                    subItem.AmountPerVatId = new VatAmountGrossOrNet { Id = subItem.AmountPerVatId.Id, InclVat = subItem.AmountPerVatId.InclVat, ExclVat = subItem.AmountPerVatId.ExclVat};
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends one transaction to the open closing. The first transaction of a closing writes
        /// the header, and later ones are numbered after the last stored number. The signing module
        /// id is resolved before the transaction is written, and the reference is recorded after
        /// it.
        /// </summary>
        private void _StoreTransaction(CashPointClosingHead header, Module tseModule, Transaction transaction)
        {
            // 2) Schreibe eine Transaktion in die Liste
            if(transaction == null) throw new ArgumentNullException(nameof(transaction));

            // Everything below is keyed by this number. A new closing begins only once the
            // end-of-day path has cleaned the previous one.
            var cashPointClosingNumber = _taxonomyFileStore.GetOpenCashPointClosingNumber(_client.UniqueClientId);
            var cashPointClosingHead = _taxonomyFileStore.LoadCashPointClosingHeader(_client.UniqueClientId, cashPointClosingNumber);
            // 4) Wenn der Vorgang geschlossen ist, merke die letzte Transaktionsnummer. Inkrementiere dann und starte einen neuen Vorgang. (Andernfalls hole die letzte Transaktionsnummer aus der Liste der Transaktionen)
            if (cashPointClosingHead == null)
            {
                // A missing stored header means this is the closing's first transaction, so
                // numbering starts at 1 and this document's header becomes the stored one.
                transaction.Head.Number = 1;
                _taxonomyFileStore.StoreCashPointClosingHeader(_client.UniqueClientId, cashPointClosingNumber, header);
                _taxonomyCloudStore?.StoreCashPointClosingHeader(_client.UniqueClientId, cashPointClosingNumber, header);
            }
            else
            {
                // A header that differs is only logged. The stored header stays in place until the
                // end-of-day closing replaces it with the end-of-day document's own head.
                if (!cashPointClosingHead.Equals(header))
                {
                    _logger.LogWarning("Company masterdata changed during day, will take effect after closing.");
                }

                var lastTransactionHeadNumber = _taxonomyFileStore.GetLastTransactionHeadNumber(_client.UniqueClientId, cashPointClosingNumber);
                // Continues from the highest stored number, for example last 41 gives 42. When
                // nothing is found, numbering restarts at 1.
                transaction.Head.Number = lastTransactionHeadNumber != null ? (lastTransactionHeadNumber.Value + 1) : 1;
            }

            // The module id must be assigned before storing, because the transaction refers to the
            // module only by this number.
            transaction.Security.Tse.ModuleId = _GetTseModuleNumber(cashPointClosingNumber, tseModule);
            _taxonomyFileStore.StoreTransaction(_client.UniqueClientId, cashPointClosingNumber, transaction);
            _taxonomyCloudStore?.StoreTransaction(_client.UniqueClientId, cashPointClosingNumber, transaction);
            // Throws when the transaction id is already known, but only after the transaction has
            // been written to the stores.
            _AddDocumentToReferenceList(cashPointClosingNumber, header, transaction);
        }

        /// <summary>
        /// Numbers the signing modules within one closing by serial number. The first module gets
        /// 1, a known serial reuses its id, and a new serial gets the highest id plus 1. Example:
        /// modules 1 and 2 plus an unseen serial give 3. The passed module's Id is set in both new
        /// cases.
        /// </summary>
        private long _GetTseModuleNumber(int cashPointClosingNumber, Module tseModule)
        {
            var cashPointClosingSecurity = _taxonomyFileStore.LoadCashPointClosingSecurity(_client.UniqueClientId, cashPointClosingNumber);
            var storeSecurityFile = false;
            long tseModuleNumber;

            if (cashPointClosingSecurity == null)
            {
                tseModuleNumber = 1;
                tseModule.Id = tseModuleNumber;
                // A closing without security data yet gets a fresh record holding only this
                // module, with UTF-8 process-data encoding.
                cashPointClosingSecurity = new CashPointClosingSecurity
                {
                    Tse = new PurpleTse
                    {
                        Modules = new List<Module> { tseModule },
                        ProcessDataEncoding = ProcessDataEncoding.Utf8
                    }
                };
                storeSecurityFile = true;
            }
            else
            {
                // Matching is by serial number only; certificate or algorithm changes under the
                // same serial are not recorded.
                var existingModule = cashPointClosingSecurity.Tse.Modules.FirstOrDefault(m => m.SerialNumber == tseModule.SerialNumber);
                if (existingModule != null)
                {
                    tseModuleNumber = existingModule.Id;
                }
                else
                {
                    tseModuleNumber = cashPointClosingSecurity.Tse.Modules.Max(m => m.Id) + 1;
                    tseModule.Id = tseModuleNumber;
                    cashPointClosingSecurity.Tse.Modules.Add(tseModule);
                    storeSecurityFile = true;
                }
            }

            // Writes only when a module was added, so repeated transactions from the same module
            // do no extra store writes.
            if (storeSecurityFile)
            {
                _taxonomyFileStore.StoreCashPointClosingSecurity(_client.UniqueClientId, cashPointClosingNumber, cashPointClosingSecurity);
                _taxonomyCloudStore?.StoreCashPointClosingSecurity(_client.UniqueClientId, cashPointClosingNumber, cashPointClosingSecurity);
            }
            
            return tseModuleNumber;
        }

        /// <summary>
        /// Maps a document's client data into a closing header. End-of-day documents skip the
        /// fiscal-response checks. Tax and VAT numbers stand in for each other, for example an
        /// empty tax number with VAT number X yields X for both. The register id is built from tax
        /// number, store number and terminal number.
        /// </summary>
        private CashPointClosingHead GetCashPointClosingHeadFromDocument(Model.Document.Document document, string uniqueCashRegisterId)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));

            // Only documents outside the end-of-day type must carry a fiscal response.
            if (document.DocumentType.In(new[] {DocumentType.EndOfDay}) == false && document.FiscalResponse == null)
            {
                throw new ArgumentException("Property FiscalResponse must not be null", nameof(document));
            }

            if (document.DocumentType.In(new[] { DocumentType.EndOfDay }) == false && document.FiscalResponse.FiscalCountry != FiscalCountry.Germany)
            {
                throw new ArgumentException("Property FiscalResponse must be of type FiscalResponseGermany", nameof(document));
            }

            // Takes the first identification of each type. The null-conditional chain leaves the
            // value null when the client or its list is missing.
            var taxNumber = document.FiscalClient?.CompanyIdentification?.FirstOrDefault(c => c.Type == CompanyIdentification.IdentificationType.TaxNumber)?.Identification;
            var vatNumber = document.FiscalClient?.CompanyIdentification?.FirstOrDefault(c => c.Type == CompanyIdentification.IdentificationType.VatNumber)?.Identification;
            if (string.IsNullOrEmpty(taxNumber))
            {
                taxNumber = vatNumber;
            }
            else if (string.IsNullOrEmpty(vatNumber)) 
            { 
                vatNumber = taxNumber; 
            }

            // FirstId and LastId both start as the document id cut to 40 characters, with null
            // mapped to empty. End-of-day aggregation overwrites them with the first and last
            // transaction ids.
            var taxonomyObject = new CashPointClosingHead
            {
                FirstId = document.DocumentId.CheckedSubStringNullReturn(0, 40) ?? string.Empty,
                LastId = document.DocumentId.CheckedSubStringNullReturn(0, 40) ?? string.Empty,
                CreationDate = document.CreateDate,
                BusinessDate = document.BookDate,
                Company = new Company
                {
                    Name = document.FiscalClient.CompanyName,
                    TaxNumber = taxNumber,
                    VatIdNumber = vatNumber,
                    Address = _GetAddressStrict(document.FiscalClient.CompanyAddress),
                    Location = new Location
                    {
                        Name = document.FiscalClient.StoreName,
                        Address = _GetAddressStrict(document.FiscalClient.StoreAddress),
                        VatIdNumber = vatNumber,
                        CashRegister = new Taxonomy.CashRegister
                        {
                            Id = $"{taxNumber}_{document.FiscalClient.StoreNumber}_{document.FiscalClient.TerminalNumber}",
                            Brand = document.FiscalClient.CashRegister.Brand,
                            Model = document.FiscalClient.CashRegister.Modelname,
                            SerialNumber = uniqueCashRegisterId,
                            Software = new CashRegisterSoftware
                            {
                                Brand = document.FiscalClient.CashRegister.Software?.Brand,
                                Version = document.FiscalClient.CashRegister.Software?.Version
                            },
                            BaseCurrencyCode = _GetCurrencyCode(document.FiscalClient.CashRegister.CurrencyIsoCode)
                        }
                    }
                }
            };

            return taxonomyObject;
        }

        /// <summary>
        /// Builds the signing-module record from the German fiscal response. Returns null for
        /// end-of-day documents, which take a different path in StoreDocument. The module Id is
        /// left unset here and assigned by _GetTseModuleNumber.
        /// </summary>
        private Module _GetCashPointClosingSecurityModuleFromDocument(Model.Document.Document document)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));

            if (document.DocumentType == DocumentType.EndOfDay)
            {
                return null;
            }

            if (document.FiscalResponse == null)
            {
                throw new ArgumentException("Property FiscalResponse must not be null", nameof(document));
            }

            if (document.FiscalResponse.FiscalCountry != FiscalCountry.Germany)
            {
                throw new ArgumentException("Property FiscalResponse must be of type FiscalResponseGermany", nameof(document));
            }

            // Serial, time format, algorithm and certificate are read through the static
            // FiscalResponseGermany accessors.
            var taxonomyObject = new Module
            {
                SerialNumber = FiscalResponseGermany.TseSerial(document.FiscalResponse),
                LogTimeFormat = ValidationHelper.GetLogTimeFormat(FiscalResponseGermany.TseTimeFormat(document.FiscalResponse)).Value,
                SignatureAlgorithm = ValidationHelper.GetSignatureAlgorithm(FiscalResponseGermany.TseHashAlgorithm(document.FiscalResponse)).Value,
                Certificate = FiscalResponseGermany.TseCertificate(document.FiscalResponse)
            };

            return taxonomyObject;
        }

        /// <summary>
        /// Requires an address whose country code parses case-insensitively to CountryCode after
        /// the compatibility mapping. Enum.Parse throws for a null or unknown name.
        /// </summary>
        private AddressStrict _GetAddressStrict(Configuration.Address sourceAddress)
        {
            var taxonomyObject = new AddressStrict
            {
                Street = sourceAddress.FullStreet,
                City = sourceAddress.City,
                PostalCode = sourceAddress.PostalCode,
                CountryCode = (CountryCode)Enum.Parse(typeof(CountryCode), _CountryCodeCompatibility(sourceAddress.CountryCode), true),
            };

            return taxonomyObject;
        }

        // DDS_DSC-56
        private string _CountryCodeCompatibility(string countryCode)
        {
            // Null and empty pass through unchanged and are left to the caller's parsing.
            if (string.IsNullOrEmpty(countryCode))
            {
                return countryCode;
            }

            // Only the exact upper-case string GER is rewritten to DEU; any other value is
            // returned as given.
            if (countryCode == "GER")
            {
                return "DEU";
            }

            return countryCode;
        }

        /// <summary>
        /// Null address gives null, and an empty country code gives a null CountryCode. Unlike
        /// _GetAddressStrict, no GER rewriting is applied before parsing.
        /// </summary>
        private AddressOptional _GetAddressOptional(Configuration.Address sourceAddress)
        {
            AddressOptional taxonomyObject = null;

            if (sourceAddress != null)
            {
                taxonomyObject = new AddressOptional
                {
                    Street = sourceAddress.FullStreet,
                    City = sourceAddress.City,
                    PostalCode = sourceAddress.PostalCode,
                    CountryCode = string.IsNullOrEmpty(sourceAddress.CountryCode) ? null : (CountryCode)Enum.Parse(typeof(CountryCode), sourceAddress.CountryCode, true)
                };
            }

            return taxonomyObject;
        }

        /// <summary>
        /// Builds a Transaction from head, security, lines and VAT totals. The totals are first
        /// summed from the lines' business cases. They are replaced by the document's own tax
        /// positions when all three totals agree within the document's allowed deviation.
        /// </summary>
        private Transaction _GetTransactionFromDocument(Model.Document.Document document, bool cancelDocument)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));
            if (document.FiscalResponse == null)
            {
                throw new ArgumentException("Property FiscalResponse must not be null", nameof(document));
            }

            if (document.FiscalResponse.FiscalCountry != FiscalCountry.Germany)
            {
                throw new ArgumentException("Property FiscalResponse must be of type FiscalResponseGermany", nameof(document));
            }

            var taxonomyObject = new Transaction
            {
                Head = _GetTransactionHead(document, cancelDocument),
                Security = _GetTransactionSecurityFromResponse(document.FiscalResponse)
            };

            // The lines must exist before the totals, because the totals are summed from each
            // line's business-case amounts.
            List<Line> lines = _GetLines(document, cancelDocument);
            var vatAmounts = _GetVatAmountsFromLines(lines);
            // Example: line sums of net 18.00, gross 21.42, VAT 3.42 against tax positions of
            // 18.01, 21.42, 3.41 with an allowed deviation of 0.01. DeviationAllowed accepts all
            // three, so the tax positions become the totals.
            if (document.TaxPositions != null && document.TaxPositions.Count > 0)
            {
                var controlPositionVatAmounts = document.TaxPositions.Select(p => new VatAmountOnly { Id = p.VatIdentification, ExclVat = p.NetAmount, InclVat = p.GrossAmount, Vat = p.VatAmount }).ToList();
                if (controlPositionVatAmounts.Sum(s => s.ExclVat).DeviationAllowed(vatAmounts.Sum(s => s.ExclVat), document.AllowedVatDeviation)
                    && controlPositionVatAmounts.Sum(s => s.InclVat).DeviationAllowed(vatAmounts.Sum(s => s.InclVat), document.AllowedVatDeviation)
                    && controlPositionVatAmounts.Sum(s => s.Vat).DeviationAllowed(vatAmounts.Sum(s => s.Vat), document.AllowedVatDeviation))
                {
                    // All three comparisons must pass; one mismatch keeps the line-derived
                    // amounts.
                    vatAmounts = controlPositionVatAmounts;
                }
            }

            // With no VAT amounts, AmountsPerVatId stays null and FullAmountInclVat is 0.
            // Otherwise the full amount is the sum of gross values, with nulls read as 0.
            taxonomyObject.Data = new Data
            {
                PaymentTypes = _GetPaymentTypes(document),
                Lines = lines,
                AmountsPerVatId = vatAmounts?.Select(a => new VatAmountGrossAndNetReceipt { Id = a.Id, ExclVat = a.ExclVat ?? 0, InclVat = a.InclVat ?? 0, Vat = a.Vat ?? 0 }).ToList(),
                FullAmountInclVat = vatAmounts?.Sum(v => v.InclVat ?? 0) ?? 0,
                Notes = document.Notes.CheckedSubStringNullReturn(0, 255)
            };

            return taxonomyObject;
        }

        /// <summary>
        /// Concatenates the item's base, discount and extra per-VAT entries, scales the unit
        /// amounts by quantity and derives VAT as gross minus net. It then sums per VAT id and
        /// returns null when nothing remains. Example: base 11.90/10.00 and discount -1.19/-1.00 at
        /// quantity 2 give gross 21.42, net 18.00, VAT 3.42.
        /// </summary>
        private List<VatAmountOnly> _GetVatAmountsFromLine(Line line)
        {
            var itemLines = line.Item?.BaseAmountsPerVatId.Concat(line.Item?.DiscountsPerVatId).Concat(line.Item?.ExtraAmountsPerVatId).Select(v => new VatAmountOnly
            {
                Id = v.Id,
                InclVat = v.InclVat * line.Item.Quantity,
                ExclVat = v.ExclVat * line.Item.Quantity,
                Vat = v.InclVat * line.Item.Quantity - v.ExclVat * line.Item.Quantity
            });

            var vatAmountsResult = itemLines?.GroupBy(el => el.Id).Select(el => new VatAmountOnly
            {
                Id = el.Key,
                InclVat = el.Sum(k => k.InclVat ?? 0),
                Vat = el.Sum(k => k.Vat ?? 0),
                ExclVat = el.Sum(k => k.ExclVat ?? 0)
            }).ToList();
            return vatAmountsResult?.Count > 0
                ? vatAmountsResult
                : null;
        }

        /// <summary>
        /// Sums the business-case per-VAT entries of all lines by VAT id, treating a null list as
        /// empty and missing amounts as 0. Returns null when no entry exists, which leaves the
        /// transaction totals empty.
        /// </summary>
        private List<VatAmountOnly> _GetVatAmountsFromLines(List<Line> lines)
        {
            var itemsLines = lines.SelectMany(line => line.BusinessCase.BusinessCaseLineClass.AmountsPerVatId ?? []);

            var vatAmountsResult = itemsLines
                .GroupBy(el => el.Id)
                .Select(el => new VatAmountOnly
            {
                Id = el.Key,
                InclVat = el.Sum(k => k.InclVat ?? 0),
                Vat = el.Sum(k => k.Vat ?? 0),
                ExclVat = el.Sum(k => k.ExclVat ?? 0)
            }).ToList();

            return vatAmountsResult.Count > 0
                ? vatAmountsResult
                : null;
        }

        /// <summary>
        /// Maps document metadata into the transaction head. The start time falls back to BookDate
        /// when CreateDate is DateTimeOffset.MinValue. The register id is formed exactly as in the
        /// closing header, so both refer to the same register.
        /// </summary>
        private TransactionHead _GetTransactionHead(Model.Document.Document document, bool cancelDocument)
        {
            var taxNumber = document.FiscalClient.CompanyIdentification.FirstOrDefault(c => c.Type == CompanyIdentification.IdentificationType.TaxNumber)?.Identification;
            var vatNumber = document.FiscalClient.CompanyIdentification.FirstOrDefault(c => c.Type == CompanyIdentification.IdentificationType.VatNumber)?.Identification;
            if (string.IsNullOrEmpty(taxNumber))
            {
                taxNumber = vatNumber;
            }
            else if (string.IsNullOrEmpty(vatNumber)) 
            { 
                vatNumber = taxNumber; 
            }

            var taxonomyObject = new TransactionHead
            {
                Name = document.DocumentTypeCaption,
                Type = TrustedFiscalModuleGermany._GetTseTransactionType(document.DocumentType, document.IsTraining, cancelDocument),
                TimestampStart = document.CreateDate > DateTimeOffset.MinValue ? document.CreateDate : document.BookDate,
                TimestampEnd = document.BookDate,
                Id = document.DocumentId.CheckedSubStringNullReturn(0, 40),
                User = new Taxonomy.User
                {
                    Id = document.User.Id,
                    Name = document.User.Caption
                },
                AllocationGroups = document.AllocationGroups,
                Storno = document.CancellationDocument,
                ClosingCashRegister = new ClosingCashRegister
                {
                    Id = $"{taxNumber}_{document.FiscalClient.StoreNumber}_{document.FiscalClient.TerminalNumber}",
                    SlaveId = document.TerminalSlaveId
                }
            };

            // A buyer is attached only when the partner is a customer. An unmapped partner
            // classification makes _GetBuyerType throw.
            if (document.Partner is { PartnerType: Model.PartnerType.Customer })
            {
                taxonomyObject.Buyer = new Buyer
                {
                    Name = document.Partner.Caption,
                    Id = document.Partner.Id,
                    Type = _GetBuyerType(document.Partner.PartnerClassification),
                    VatIdNumber = string.IsNullOrEmpty(document.Partner.VatNumber) ? null : document.Partner.VatNumber,
                    Address = _GetAddressOptional(document.Partner.GetDefaultAddress())
                };
            }

            // Only a reference of type Document produces a head reference. It resolves to a known
            // transaction reference or to an external one.
            List<Reference> referencesResult = null;
            if (document.DocumentReference != null && document.DocumentReference.ReferenceType == Model.Document.ReferenceType.Document)
            {
                referencesResult = new List<Reference> { _GetReferencesByDocumentId(
                    document.DocumentReference.DocumentId,
                    document.DocumentReference.DocumentBookDate.DateTime,
                    document.DocumentReference.DocumentNumber) };
            }
            taxonomyObject.References = referencesResult;

            return taxonomyObject;
        }

        /// <summary>
        /// Every payment must carry a type, otherwise the call throws. Payments whose type converts
        /// into a business case are left out here and become lines in _GetLines instead. Null or
        /// empty payments give null.
        /// </summary>
        private List<DataPaymentType> _GetPaymentTypes(Model.Document.Document document)
        {
            if (document.Payments != null && document.Payments.Any(p => p.PaymentType.HasValue == false))
            {
                throw new InvalidOperationException("All payments must have a payment type.");
            }

            List<DataPaymentType> paymentTypes;

            if (document.Payments is { Count: > 0 })
            {
                paymentTypes = document.Payments.Where(p => GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey(p.PaymentType.Value) == false).Select(s =>
                    new DataPaymentType
                    {
                        Type = GermanyValidation.SupportedPaymentTypesMapping[s.PaymentType.Value],
                        Name = s.Caption,
                        CurrencyCode = _GetCurrencyCode(s.CurrencyIsoCode),
                        Amount = s.Amount,
                        ForeignAmount = s.ForeignAmount
                    }).ToList();

                // When every payment was such a converted type, one zero-amount Keine entry named
                // after the first of them is added, so the payment list is not empty.
                if (document.Payments.Exists(p => GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey(p.PaymentType.Value)) && paymentTypes.Count == 0)
                {
                    var businessCasePayment = document.Payments.First(p => GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey(p.PaymentType.Value));
                    paymentTypes.Add(new DataPaymentType { Amount = 0, Type = TypeEnum.Keine, CurrencyCode = _GetCurrencyCode(businessCasePayment.CurrencyIsoCode), Name = businessCasePayment.Caption, ForeignAmount = 0 });
                }
            }
            else
            {
                paymentTypes = null;
            }

            return paymentTypes;
        }

        /// <summary>
        /// Turns item, booking and booking-with-VAT positions into lines with per-unit VAT entries.
        /// Payments whose type converts to a business case are then appended as extra lines with
        /// negated amounts. The cancel flag marks every line as Storno.
        /// </summary>
        private List<Line> _GetLines(Model.Document.Document document, bool cancelDocument)
        {
            var subtotalMultiplier = -1; 
            const int quantityFactor = 1;

            var taxonomyObject = new List<Line>();

            foreach (var position in document.Positions.Where(w =>
                         w.Type.In(new[] { DocumentPositionType.Item,
                             DocumentPositionType.Booking,
                             DocumentPositionType.BookingVat })).Cast<IBusinessTransactionTypePosition>())
            {
                // Exactly one of these is usually non-null; a booking position fills VoucherId, an
                // item fills the Item block.
                var item = (position as DocumentPositionItem);
                var booking = (position as DocumentPositionBooking);

                var line = new Line
                {
                    Id = position.PositionNumber.ToString(),
                    VoucherId = booking?.GetVoucherId(),
                    Text = Model.DocumentModelExtensions.GetCaption(position).SubstringChecked(0, 255),
                    Storno = cancelDocument,
                    SourceCashRegister = null,
                    InHouse = item?.InHouse,
                };

                // When true and sub-items exist, VAT entries come from each sub-item instead of
                // the item itself.
                var getDiscretVatAmountsForBasePosition = item != null && item.UseSubItemVatCalculation;
                var vatAmounts = new List<VatAmountOnly>();
                var vatDiscountAmounts = new List<VatAmountOnly>();
                var vatExtraAmounts = new List<VatAmountOnly>();
                if (item != null)
                {
                    // The item's own values are used when it has a non-zero VAT id and is not
                    // split into sub-items. An item with VAT id 0 that does not use sub-item
                    // calculation gets no VAT entries at all.
                    if (position.VatIdentification != 0 &&
                        (getDiscretVatAmountsForBasePosition == false || item.SubItems == null))
                    {
                        _AddVatValues(item, vatAmounts, vatDiscountAmounts, vatExtraAmounts);
                    }
                    else
                    {
                        if (getDiscretVatAmountsForBasePosition && item.SubItems != null)
                        {
                            foreach (var subItem in item.SubItems)
                            {
                                _AddVatValues(subItem, vatAmounts, vatDiscountAmounts, vatExtraAmounts);
                            }
                        }
                    }
                }
                else
                {
                    // Bookings store their full base values, not per-unit values, because they
                    // have no quantity.
                    _AddBookingVatValues(position, vatAmounts);
                }

                if (item != null)
                {
                    // PricePerUnit is gross divided by quantity and rounded with Math.Round's
                    // default to-even rule, or 0 when quantity is 0. The VAT lists stay per unit
                    // here and are multiplied by quantity only in _GetVatAmountsFromLine.
                    line.Item = new Item
                    {
                        Number = item.ItemId,
                        Gtin = item.GTIN,
                        GroupId = item.ItemGroupId.CheckedSubStringNullReturn(0, 40),
                        GroupName = item.ItemGroupCaption.CheckedSubStringNullReturn(0, 50),
                        Quantity = item.Quantity,
                        QuantityFactor = quantityFactor,
                        QuantityMeasure = item.QuantityUnit?.Id,
                        PricePerUnit = item.Quantity != 0 ? Math.Round(item.GrossValue / item.Quantity, 2) : 0,
                        BaseAmountsPerVatId = vatAmounts,
                        DiscountsPerVatId = vatDiscountAmounts,
                        ExtraAmountsPerVatId = vatExtraAmounts,
                        SubItems = _GetSubItems(item)
                    };

                    List<Reference> referencesResult = null;
                    // Only a cancellation position with a position reference links back to the
                    // cancelled document.
                    if (item is { PositionReference: not null, CancellationPosition: true })
                    {
                        referencesResult = [_GetReferencesByDocumentId(item.PositionReference.DocumentId, item.PositionReference.DocumentBookDate.DateTime, item.PositionReference.DocumentNumber)];
                    }
                    line.References = referencesResult;
                }

                // A line gets a business case only when its transaction type is in the supported
                // mapping. Accounting vouchers always use type 0. Item lines carry quantity-scaled
                // totals, booking lines carry their base VAT entries.
                if (GermanyValidation.SupportedBusinessTypesMapping.ContainsKey(position.BusinessTransactionType))
                {
                    line.BusinessCase = new BusinessCaseLineClass
                    {
                        Type = document.DocumentType == DocumentType.AccountingVoucher ? 0 : _GetBusinessCaseType(position.BusinessTransactionType, item?.Quantity, position.GrossValue, document.CancellationDocument),
                        Name = Model.DocumentModelExtensions.GetCaption(position).SubstringChecked(0, 40),
                        PurchaserAgencyId = null,
                        AmountsPerVatId = line.Item != null ? _GetVatAmountsFromLine(line) : vatAmounts
                    };
                }

                taxonomyObject.Add(line);
            }

            if (document.Payments != null && document.Payments.Any())
            {
                // Only payments whose type converts into a business case become lines; the rest
                // appear in the payment types.
                foreach (var documentPayment in document.Payments.Where(w =>
                             w.PaymentType.HasValue && GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey(w.PaymentType.Value)))
                {
                    var line = new Line
                    {
                        Id = (taxonomyObject.Max(l => Convert.ToInt32(l.Id)) + 1).ToString(),
                        VoucherId = documentPayment.GetVoucherId(),
                        Text = documentPayment.Caption,
                        Storno = cancelDocument,
                        SourceCashRegister = null,
                        InHouse = true
                    };

                    var vatAmounts = new List<VatAmountOnly>();
                    // Amounts are negated. Example: a payment of 50 with tax 0 gives ExclVat -50,
                    // InclVat -50 and Vat 0. The payment must carry a VAT identification.
                    vatAmounts.Add(new VatAmountOnly
                    {
                        ExclVat = (documentPayment.Amount - documentPayment.TaxValue) * subtotalMultiplier,
                        InclVat = documentPayment.Amount * (-1),
                        Vat = documentPayment.TaxValue * subtotalMultiplier,
                        Id = documentPayment.VatIdentification.Value
                    });

                    // Uses the payment-type overload, whose sign rule is the reverse of the
                    // position overload.
                    line.BusinessCase = new BusinessCaseLineClass
                    {
                        Type = _GetBusinessCaseType(documentPayment.PaymentType.Value, documentPayment.Amount, document.CancellationDocument),
                        Name = documentPayment.Caption.SubstringChecked(0, 40),
                        PurchaserAgencyId = null,
                        AmountsPerVatId = vatAmounts
                    };

                    taxonomyObject.Add(line);
                }
            }

            return taxonomyObject;
        }

        /// <summary>
        /// Appends one per-unit base entry, base values divided by quantity and rounded away from
        /// zero to 2 places. It adds a negative discount entry when net falls below base net, and a
        /// positive surcharge entry when it rises above. Example: base net 10, net 8, base gross
        /// 11.90, gross 9.52, quantity 2 give a discount of -1.00 net, -1.19 gross and -0.19 VAT.
        /// </summary>
        private void _AddVatValues(DocumentPositionItemBase pos, List<VatAmountOnly> vatList, List<VatAmountOnly> discountVatList, List<VatAmountOnly> extraVatList)
        {
            vatList.Add(new VatAmountOnly
            {
                ExclVat = pos.Quantity != 0 ? Math.Round(pos.GetBaseNetValue() / pos.Quantity, 2, MidpointRounding.AwayFromZero) : 0,
                InclVat = pos.Quantity != 0 ? Math.Round(pos.GetBaseGrossValue() / pos.Quantity, 2, MidpointRounding.AwayFromZero) : 0,
                Id = pos.VatIdentification,
                Vat = pos.Quantity != 0 ? Math.Round(pos.GetBaseTaxValue() / pos.Quantity, 2, MidpointRounding.AwayFromZero) : 0
            });
            // Equal net and base net add neither a discount nor a surcharge entry.
            if (pos.NetValue < pos.GetBaseNetValue())
            {
                discountVatList.Add(new VatAmountOnly
                {
                    ExclVat = pos.Quantity != 0 ? Math.Round((pos.GetBaseNetValue() - pos.NetValue) / pos.Quantity, 2, MidpointRounding.AwayFromZero) * -1 : 0,
                    InclVat = pos.Quantity != 0 ? Math.Round((pos.GetBaseGrossValue() - pos.GrossValue) / pos.Quantity, 2, MidpointRounding.AwayFromZero) * -1 : 0,
                    Id = pos.VatIdentification,
                    Vat = pos.Quantity != 0 ? Math.Round((pos.GetBaseGrossValue() - pos.GrossValue - (pos.GetBaseNetValue() - pos.NetValue)) / pos.Quantity, 2, MidpointRounding.AwayFromZero) * -1 : 0
                });
            }
            else if (pos.NetValue > pos.GetBaseNetValue())
            {
                extraVatList.Add(new VatAmountOnly
                {
                    ExclVat = pos.Quantity != 0 ? Math.Round((pos.NetValue - pos.GetBaseNetValue()) / pos.Quantity, 2, MidpointRounding.AwayFromZero) : 0,
                    InclVat = pos.Quantity != 0 ? Math.Round((pos.GrossValue - pos.GetBaseGrossValue()) / pos.Quantity, 2, MidpointRounding.AwayFromZero) : 0,
                    Id = pos.VatIdentification,
                    Vat = pos.Quantity != 0 ? Math.Round((pos.GrossValue - pos.GetBaseGrossValue() - (pos.NetValue - pos.GetBaseNetValue())) / pos.Quantity, 2, MidpointRounding.AwayFromZero) : 0
                });
            }
        }
        
        /// <summary>
        /// Copies base net, gross and tax unchanged, unlike _AddVatValues, which divides by
        /// quantity.
        /// </summary>
        private void _AddBookingVatValues(IBusinessTransactionTypePosition pos, List<VatAmountOnly> vatList)
        {
            vatList.Add(new VatAmountOnly
            {
                ExclVat = pos.GetBaseNetValue(),
                InclVat = pos.GetBaseGrossValue(),
                Id = pos.VatIdentification,
                Vat = pos.GetBaseTaxValue()
            });
        }

        /// <summary>
        /// Returns null when the item has no sub-items. Each sub-item keeps its own net and tax and
        /// takes group data from the parent. The VAT id comes from the sub-item only when the
        /// parent uses sub-item VAT calculation, otherwise from the parent. InclVat is left unset.
        /// </summary>
        private List<SubItem> _GetSubItems(DocumentPositionItem itemPos)
        {
            List<SubItem> taxonomyObject = null;
            if (itemPos.SubItems != null && itemPos.SubItems.Count > 0)
            {
                taxonomyObject = new List<SubItem>();

                foreach (var documentSubItem in itemPos.SubItems)
                {
                    VatAmountGrossOrNet vatAmount;
                    if (itemPos.UseSubItemVatCalculation)
                    {
                        vatAmount = new VatAmountGrossOrNet
                        {
                            ExclVat = documentSubItem.NetValue, // DvSSCD-100
                            Id = documentSubItem.VatIdentification,
                            Vat = documentSubItem.TaxValue
                        };
                    }
                    else
                    {
                        vatAmount = new VatAmountGrossOrNet
                        {
                            ExclVat = documentSubItem.NetValue, // DvSSCD-100
                            Id = itemPos.VatIdentification,
                            Vat = documentSubItem.TaxValue
                        };
                    }
                    taxonomyObject.Add(new SubItem
                    {
                        Number = documentSubItem.ItemId,
                        Gtin = documentSubItem.GTIN,
                        Name = documentSubItem.ItemCaption,
                        Quantity = documentSubItem.Quantity,
                        QuantityFactor = null,
                        QuantityMeasure = null,
                        GroupId = itemPos.ItemGroupId.CheckedSubStringNullReturn(0, 40),
                        GroupName = itemPos.ItemGroupCaption.CheckedSubStringNullReturn(0, 50),
                        AmountPerVatId = vatAmount
                    });
                }
            }

            return taxonomyObject;
        }

        /// <summary>
        /// Start and end log times are read as Unix seconds. The error description maps null to
        /// null and empty to null, and anything over 200 characters is cut to its first 200 after a
        /// warning.
        /// </summary>
        private TransactionSecurity _GetTransactionSecurityFromResponse(FiscalResponse fiscalResponse)
        {
            if (fiscalResponse == null) throw new ArgumentNullException(nameof(fiscalResponse));

            if (fiscalResponse.ErrorDescription != null && fiscalResponse.ErrorDescription.Length > 200)
            {
                LogWarning("Error description of tse will be cutted to a maximum of 200 characters.");
            }
            var taxonomyObject = new TransactionSecurity
            {
                Tse = new FluffyTse
                {
                    StartTransaction = new StartTransaction
                    {
                        LogTime = DateTimeOffset.FromUnixTimeSeconds(FiscalResponseGermany.TransactionStartTime(fiscalResponse))
                    },
                    FinishTransaction = new FinishTransaction
                    {
                        LogTime = DateTimeOffset.FromUnixTimeSeconds(FiscalResponseGermany.TransactionEndTime(fiscalResponse)),
                        Signature = fiscalResponse.Signature,
                        SignatureCounter = FiscalResponseGermany.TseSignatureCounter(fiscalResponse),
                        ProcessData = FiscalResponseGermany.ProcessData(fiscalResponse),
                        ProcessType = FiscalResponseGermany.ProcessType(fiscalResponse)
                    },
                    TransactionNumber = fiscalResponse.FiscalisationDocumentNumber,
                    ErrorDescription = fiscalResponse.ErrorDescription == null ? fiscalResponse.ErrorDescription : (fiscalResponse.ErrorDescription.Length == 0 ? null : (fiscalResponse.ErrorDescription.Length > 200 ? fiscalResponse.ErrorDescription.Substring(0, 200) : fiscalResponse.ErrorDescription))
                }
            };

            return taxonomyObject;
        }

        /// <summary>
        /// Case-insensitive parse of the ISO code into the Currency enum. Null or unknown codes
        /// make Enum.Parse throw.
        /// </summary>
        private static Currency _GetCurrencyCode(string currencyIsoCode)
        {
            return (Currency)Enum.Parse(typeof(Currency), currencyIsoCode, true);
        }

        /// <summary>
        /// Unmapped classifications throw NotImplementedException, which stops the whole
        /// transaction from being built.
        /// </summary>
        private static BuyerType _GetBuyerType(string partnerClassification)
        {
            if (GermanyValidation.SupportedBuyerTypeMapping.ContainsKey(partnerClassification))
            {
                return GermanyValidation.SupportedBuyerTypeMapping[partnerClassification];
            }
            throw new NotImplementedException("Requested buyer type not implemented.");
        }

        /// <summary>
        /// The sign decides the variant only for documents that are not cancellations, and
        /// cancellations always get the purchase or deposit variant. Deposits use the quantity
        /// sign, while vouchers and payments on account use the value sign. Example: quantity -1
        /// gives PfandRueckzahlung, but Pfand on a cancellation document.
        /// </summary>
        private static BusinessCaseType _GetBusinessCaseType(Model.BusinessTransactionType businessTransactionType, decimal? quantity, decimal value, bool cancelled)
        {
            if (businessTransactionType == Model.BusinessTransactionType.DepositOnEmpties)
            {
                if (quantity == null)
                {
                    throw new InvalidOperationException("Cannot map business transaction type DepositOnEmpties, quantity is missing.");
                }
                if (quantity < 0 && !cancelled)
                {
                    return BusinessCaseType.PfandRueckzahlung;
                }

                return BusinessCaseType.Pfand;
            }
            if (businessTransactionType == Model.BusinessTransactionType.MultiPurposeVoucher)
            {
                if (value < 0 && !cancelled)
                {
                    return BusinessCaseType.MehrzweckgutscheinEinloesung;
                }
                return BusinessCaseType.MehrzweckgutscheinKauf;
            }
            if (businessTransactionType == Model.BusinessTransactionType.SinglePurposeVoucher)
            {
                if (value < 0 && !cancelled)
                {
                    return BusinessCaseType.EinzweckgutscheinEinloesung;
                }
                return BusinessCaseType.EinzweckgutscheinKauf;
            }
            if (businessTransactionType == Model.BusinessTransactionType.PaymentOnAccountSettingOff)
            {
                if (value < 0 && !cancelled)
                {
                    return BusinessCaseType.Anzahlungsaufloesung;
                }

                return BusinessCaseType.Anzahlungseinstellung;
            }
            if (GermanyValidation.SupportedBusinessTypesMapping.ContainsKey(businessTransactionType))
            {
                return GermanyValidation.SupportedBusinessTypesMapping[businessTransactionType];
            }
            throw new NotImplementedException("Requested business transaction type not implemented.");
        }

        /// <summary>
        /// The sign rule is the reverse of the position overload: a negative value on a document
        /// that is not a cancellation means purchase, anything else means redemption. Example: a
        /// multi-purpose voucher payment of 20 maps to MehrzweckgutscheinEinloesung.
        /// </summary>
        private static BusinessCaseType _GetBusinessCaseType(PaymentType paymentType, decimal value, bool cancelled)
        {
            if (paymentType == PaymentType.MultiPurposeVoucher)
            {
                if (value < 0 && !cancelled)
                {
                    return BusinessCaseType.MehrzweckgutscheinKauf;
                }
                return BusinessCaseType.MehrzweckgutscheinEinloesung;
            }

            if (paymentType == PaymentType.SinglePurposeVoucher)
            {
                if (value < 0 && !cancelled)
                {
                    return BusinessCaseType.EinzweckgutscheinKauf;
                }
                return BusinessCaseType.EinzweckgutscheinEinloesung;
            }

            if (paymentType == PaymentType.FundOnAccountAdjustment)
            {
                if (value < 0 && !cancelled)
                {
                    return BusinessCaseType.Anzahlungseinstellung;
                }
                else
                {
                    return BusinessCaseType.Anzahlungsaufloesung;
                }
            }

            if (GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey(paymentType))
            {
                return GermanyValidation.PaymentTypesConvertToBusinessCaseTypes[paymentType];
            }
            throw new NotImplementedException("Requested business transaction type not implemented.");
        }

        /// <summary>
        /// Dictionary.Add throws when the store returns two references with the same id, so
        /// construction fails on a duplicated stored list.
        /// </summary>
        private void _InitializeDocumentReferences()
        {
            var storedReferences = _taxonomyFileStore.LoadTransactionReferences(_client.UniqueClientId);
            storedReferences.ForEach(r => DocumentReferences.Add(r.Id, r));
        }

        /// <summary>
        /// An empty map is not written, so a previously stored list is left untouched rather than
        /// overwritten with nothing.
        /// </summary>
        private void _StoreDocumentReferenceList()
        {
            if (Enumerable.Any(DocumentReferences))
            {
                _taxonomyFileStore.StoreTransactionReferences(_client.UniqueClientId, DocumentReferences.Values.ToList());
            }
        }

        /// <summary>
        /// Records a transaction reference under the head id, with closing number, register id and
        /// business date. It is added both to the map and to the file store right away. An id that
        /// is already present throws, so each document id can be stored only once while the map
        /// persists.
        /// </summary>
        private void _AddDocumentToReferenceList(long cashPointClosingNumber, CashPointClosingHead header, Transaction transaction)
        {
            if (DocumentReferences.ContainsKey(transaction.Head.Id) == false)
            {
                var reference = new Reference
                {
                    CashPointClosing = cashPointClosingNumber,
                    CashRegisterId = header.Company.Location.CashRegister.Id,
                    Date = header.BusinessDate,
                    Id = transaction.Head.Id,
                    Type = Taxonomy.ReferenceType.Transaktion
                };
                DocumentReferences.Add(transaction.Head.Id, reference);
                _taxonomyFileStore.AddDocumentReference(_client.UniqueClientId, reference);
            }
            else
            {
                throw new DataException($"TransactionId with id '{transaction?.Head?.Id}' already in reference list, can't be happen!");
            }
        }

        /// <summary>
        /// A known id returns the shared Reference instance, so the dates stamped on it at end of
        /// day show up here too. An unknown id yields a new external reference, with id and name
        /// cut to 40 characters.
        /// </summary>
        private Reference _GetReferencesByDocumentId(string documentId, DateTime externalDateTime, string externalName)
        {
            Reference result;
            if (DocumentReferences.ContainsKey(documentId))
            {
                result = DocumentReferences[documentId];
            }
            else
            {
                result = new Reference
                {
                    Type = Taxonomy.ReferenceType.ExterneSonstige,
                    Id = documentId.CheckedSubStringNullReturn(0, 40),
                    Date = (DateTimeOffset)externalDateTime,
                    Name = externalName.CheckedSubStringNullReturn(0, 40)
                };
            }
            return result;
        }
    }
}
