/*
 * Turns an in-memory SAF-T document into the generated Norwegian auditfile object graph. Map
 * builds the header and one company section, which holds VAT code details, employees, articles,
 * code lists (basics) and a single location with one cash register. That register carries the cash
 * transactions and the events. All times go through one configured zone, and the creation instant
 * is fixed when the mapper is built. The basics and every reference to them in transactions,
 * lines, payments and events get their IDs from the same helpers, so the two sides agree. Most
 * identifiers are cut to 35 characters and several free-text fields have control characters
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NorleZo.Fiscalisation.Implementation.Norway.Saft.Model;
using NorleZo.Fiscalisation.Implementation.Norway.Signing;
using NorleZo.Fiscalisation.Implementation.Saft;
using NorleZo.Fiscalisation.Implementation.Saft.Models;

namespace NorleZo.Fiscalisation.Implementation.Norway.Saft
{
    /// <summary>
    /// Maps a run-time <see cref="SaftDocument"/> to the generated <see cref="auditfile"/> object graph.
    /// </summary>
    public class NorwaySaftMapper : ISaftMapper<auditfile>
    {
        /// <summary>
        /// Fallback article and article-group ID. MapCtLine uses it for lines without an item ID,
        /// and MapArticles and MapBasics add a matching entry when none exists, so those references
        /// always resolve.
        /// </summary>
        private const string DefaultArticleId = "00";
        /// <summary>
        /// Written into every cash transaction's keyVersion, whatever signature it carries.
        /// </summary>
        private const string KeyVersion = "1";

        /// <summary>
        /// Maximum length applied through Truncate to employee, article, group, user and
        /// transaction IDs.
        /// </summary>
        private const int IdentificationStringLength = 35;
        /// <summary>
        /// Maximum length for the joined descriptions of the payment-type and event-type code
        /// lists.
        /// </summary>
        private const int DescriptionLength = 999;

        /// <summary>
        /// Zone used for every instant-to-wall-clock conversion in this mapper, including the
        /// closing events built elsewhere.
        /// </summary>
        private readonly TimeZoneInfo _timeZoneInfo;
        /// <summary>
        /// Creation instant captured once, so each header this instance produces carries the same
        /// dateCreated and timeCreated; callers can pass a fixed value to get repeatable output.
        /// </summary>
        private readonly DateTimeOffset _generatedAt;

        public NorwaySaftMapper(TimeZoneInfo timeZoneInfo = null, DateTimeOffset? generatedAt = null)
        {
            // With no zone given, ResolveDefaultTimeZone picks one from the host's time-zone
            // database.
            _timeZoneInfo = timeZoneInfo ?? ResolveDefaultTimeZone();
            _generatedAt = generatedAt ?? DateTimeOffset.UtcNow;
        }

        /// <summary>
        /// Entry point. Only the header and company sections are filled; everything else hangs off
        /// the company.
        /// </summary>
        public auditfile Map(SaftDocument saftDocument)
        {
            // A null document is rejected at once rather than failing later inside a nested
            // mapper.
            if (saftDocument == null) throw new ArgumentNullException(nameof(saftDocument));

            return new auditfile
            {
                header = MapHeader(saftDocument),
                company = MapCompany(saftDocument),
            };
        }

        /// <summary>
        /// Tries a Windows zone ID and then an IANA zone ID, because the host recognises only one
        /// naming scheme. When neither resolves, it returns UTC so construction never fails on a
        /// missing zone.
        /// </summary>
        private static TimeZoneInfo ResolveDefaultTimeZone()
        {
            string[] candidates = { "Central European Standard Time", "Europe/Oslo" };
            foreach (string candidate in candidates)
            {
                try
                {
                    // FindSystemTimeZoneById throws when the ID is unknown or its data is corrupt;
                    // both exceptions are swallowed so the next candidate gets a turn.
                    return TimeZoneInfo.FindSystemTimeZoneById(candidate);
                }
                catch (TimeZoneNotFoundException)
                {
                }
                catch (InvalidTimeZoneException)
                {
                }
            }

            return TimeZoneInfo.Utc;
        }

        /// <summary>
        /// Instance shortcut that binds the configured zone to ToLocalWallClock.
        /// </summary>
        private DateTime ToLocal(DateTimeOffset instant)
        {
            return ToLocalWallClock(instant, _timeZoneInfo);
        }

        /// <summary>
        /// Converts an absolute instant to a local, wall-clock <see cref="DateTime"/> (Kind=Unspecified)
        /// suitable for SAF-T date/time fields.
        /// </summary>
        internal static DateTime ToLocalWallClock(DateTimeOffset instant, TimeZoneInfo timeZoneInfo)
        {
            // ConvertTime shifts the offset and keeps the instant. For example, 22:30 UTC in a
            // zone at UTC+1 becomes 23:30.
            DateTimeOffset converted = TimeZoneInfo.ConvertTime(instant, timeZoneInfo);
            // Dropping the offset and marking the kind Unspecified keeps the wall-clock value from
            // being shifted again when it is serialized.
            return DateTime.SpecifyKind(converted.DateTime, DateTimeKind.Unspecified);
        }

        #region Header

        /// <summary>
        /// Header dates come from the general info. When either bound is unset, it is taken from
        /// the local book dates of the transactions.
        /// </summary>
        private auditfileHeader MapHeader(SaftDocument doc)
        {
            SaftGeneralInfo generalInfo = doc.GeneralInfo;

            // The creation instant is converted into the configured zone so dateCreated and
            // timeCreated are local.
            DateTime generatedLocal = TimeZoneInfo.ConvertTime(_generatedAt, _timeZoneInfo).DateTime;
            DateTime startDate = generalInfo.FromDate;
            DateTime endDate = generalInfo.ToDate;

            // Only an unset bound is filled. A given FromDate is kept even when transactions fall
            // outside it.
            if (startDate == default || endDate == default)
            {
                // Book dates are converted to local time first, so a transaction booked shortly
                // before midnight UTC can count toward the next local day.
                List<DateTime> transactionDates = doc.CashTransactions.Values
                    .Select(t => ToLocal(t.BookDate))
                    .ToList();
                // With no transactions an unset bound stays at its default value, and fiscalYear
                // is then taken from that default date.
                if (transactionDates.Count > 0)
                {
                    // Example: if FromDate is unset and the transactions fall on the 3rd and the
                    // 28th, startDate becomes the 3rd.
                    if (startDate == default) startDate = transactionDates.Min();
                    if (endDate == default) endDate = transactionDates.Max();
                }
            }

            // The fiscal year follows startDate only, even when endDate falls in a later year. The
            // software version is cut to 20 characters, and the header comment wraps
            // AssemblyVersion in "[FM" and "]".
            return new auditfileHeader
            {
                fiscalYear = startDate.Year.ToString(CultureInfo.InvariantCulture),
                startDate = startDate.Date,
                endDate = endDate.Date,
                curCode = ParseCurrency(generalInfo.CashRegisterCurrencyIsoCode),
                dateCreated = generatedLocal.Date,
                timeCreated = SaftTime(generatedLocal),
                softwareDesc = generalInfo.CashRegisterSoftwareBrand,
                softwareVersion = Truncate(generalInfo.CashRegisterSoftwareVersion, 20),
                softwareCompanyName = generalInfo.CashRegisterSoftwareSoftwareCompany,
                userID = Truncate(generalInfo.CurrentUserId, IdentificationStringLength),
                headerComment = $"[FM{generalInfo.AssemblyVersion}]",
                auditfileVersion = "1.0",
            };
        }

        #endregion

        #region Company

        /// <summary>
        /// The cash register is built first because it holds both the transaction list and the
        /// event list. It is the only register in the only location.
        /// </summary>
        private auditfileCompany MapCompany(SaftDocument doc)
        {
            SaftGeneralInfo generalInfo = doc.GeneralInfo;

            // registerID combines store and terminal number with a '/' separator, and regDesc
            // carries the client ID as text.
            auditfileCompanyLocationCashregister cashRegister = new auditfileCompanyLocationCashregister
            {
                registerID = TrustedFiscalModuleBase.GetUniqueCashRegisterId(generalInfo.StoreNumber, generalInfo.TerminalNumber, '/'),
                regDesc = generalInfo.UniqueClientId.ToString(),
                cashtransaction = MapCashTransactions(doc),
                @event = MapEvents(doc),
            };

            auditfileCompanyLocation location = new auditfileCompanyLocation
            {
                name = generalInfo.CompanyName,
                streetAddress = MapStoreAddress(generalInfo.StoreAddress),
                cashregister = new[] { cashRegister },
            };

            // The street and postal address both come from the same CompanyAddress. A blank tax
            // number leaves taxRegIdent null; otherwise it is cut to 50 characters.
            return new auditfileCompany
            {
                companyName = generalInfo.CompanyName,
                companyIdent = generalInfo.CompanyBusinessIdenticationNumber,
                vatCodeDetails = MapVatCodeDetails(doc),
                employees = MapEmployees(doc),
                articles = MapArticles(doc),
                basics = MapBasics(doc),
                location = new[] { location },
                streetAddress = MapCompanyAddress(generalInfo.CompanyAddress),
                postalAddress = MapCompanyPostalAddress(generalInfo.CompanyAddress),
                taxRegIdent = string.IsNullOrWhiteSpace(generalInfo.CompanyTaxNumber) ? null : Truncate(generalInfo.CompanyTaxNumber, 50),
                taxRegistrationCountry = Countrycode.NO,
                taxRegistrationCountrySpecified = true,
            };
        }

        /// <summary>
        /// Returns null rather than an empty array when there is no address, so the element is left
        /// out.
        /// </summary>
        private static auditfileCompanyStreetAddress[] MapCompanyAddress(SaftAddress address)
        {
            return address == null
                ? null
                : new[]
                {
                    new auditfileCompanyStreetAddress
                    {
                        // Community fills the region field.
                        streetname = address.Street,
                        number = address.StreetNumber,
                        city = address.City,
                        postalCode = address.PostalCode,
                        region = address.Community,
                    },
                };
        }

        /// <summary>
        /// Same fields as MapCompanyAddress, written into the postal-address type.
        /// </summary>
        private static auditfileCompanyPostalAddress[] MapCompanyPostalAddress(SaftAddress address)
        {
            return address == null
                ? null
                : new[]
                {
                    new auditfileCompanyPostalAddress
                    {
                        streetname = address.Street,
                        number = address.StreetNumber,
                        city = address.City,
                        postalCode = address.PostalCode,
                        region = address.Community,
                    },
                };
        }

        /// <summary>
        /// Single location address rather than an array; null when the store has no address.
        /// </summary>
        private static auditfileCompanyLocationStreetAddress MapStoreAddress(SaftAddress address)
        {
            return address == null
                ? null
                : new auditfileCompanyLocationStreetAddress
                {
                    streetname = address.Street,
                    number = address.StreetNumber,
                    city = address.City,
                    postalCode = address.PostalCode,
                    region = address.Community,
                };
        }

        /// <summary>
        /// Collects every VAT identification the document declares or its lines use. Each is paired
        /// with the last percentage seen on a line, and the result is emitted in ascending code
        /// order.
        /// </summary>
        private static auditfileCompanyVatCodeDetail[] MapVatCodeDetails(SaftDocument doc)
        {
            // Uses GeneralInfo.FromDate as given; the fallback MapHeader computes from transaction
            // dates is not applied here.
            DateTime dateOfEntry = doc.GeneralInfo.FromDate.Date;
            Dictionary<int, decimal?> vatIdentifications = new Dictionary<int, decimal?>();

            // Declared identifications are seeded with no percentage; duplicates in the list are
            // skipped.
            foreach (int vatIdentification in doc.VatIdentifications)
            {
                if (!vatIdentifications.ContainsKey(vatIdentification))
                {
                    vatIdentifications.Add(vatIdentification, null);
                }
            }

            // Line VAT overrides the seed and can add codes never declared. When two lines
            // disagree for one code, the later line wins.
            foreach (List<SaftCashTransactionLine> lines in doc.CashTransactionLines.Values)
            {
                foreach (SaftCashTransactionLine line in lines)
                {
                    if (line.Vat != null)
                    {
                        vatIdentifications[line.Vat.VatIdentification] = line.Vat.VatPercent;
                    }
                }
            }

            auditfileCompanyVatCodeDetail[] details = vatIdentifications
                .OrderBy(entry => entry.Key)
                .Select(entry => new auditfileCompanyVatCodeDetail
                {
                    vatCode = entry.Key.ToString(CultureInfo.InvariantCulture),
                    standardVatCode = StandardVatCode(entry.Key, entry.Value),
                    vatDesc = VatDescription(entry.Key, entry.Value),
                    dateOfEntry = dateOfEntry,
                })
                .ToArray();

            // An empty result becomes null so the section is left out.
            return details.Length == 0 ? null : details;
        }

        /// <summary>
        /// Resolves the standard code in three steps. First it looks the identification up
        /// directly. Next it finds a supported definition with the same percentage and takes that
        /// definition's code. Last it falls back to the dictionary entry for key 5, which must
        /// exist or the indexer throws.
        /// </summary>
        private static string StandardVatCode(int vatIdentification, decimal? vatPercent)
        {
            if (NorwayValidation.StandardVatCodeDictionary.TryGetValue(vatIdentification, out string defaultCode))
            {
                return defaultCode;
            }

            if (vatPercent.HasValue)
            {
                // FirstOrDefault takes the first definition whose percentage matches exactly, so
                // the order of SupportedVatDefinitions decides ties.
                NorleZo.Fiscalisation.Model.Vat matched = NorwayValidation.SupportedVatDefinitions
                    .FirstOrDefault(d => d.VatPercent == vatPercent.Value);
                if (matched != null && NorwayValidation.StandardVatCodeDictionary.TryGetValue(matched.VatIdentification, out string matchedCode))
                {
                    return matchedCode;
                }
            }

            return NorwayValidation.StandardVatCodeDictionary[5];
        }

        /// <summary>
        /// Prefers the caption of the supported definition with this identification; otherwise it
        /// describes the rate from the percentage.
        /// </summary>
        private static string VatDescription(int vatIdentification, decimal? vatPercent)
        {
            string defaultCaption = NorwayValidation.SupportedVatDefinitions
                .FirstOrDefault(d => d.VatIdentification == vatIdentification)?.Caption;
            if (!string.IsNullOrEmpty(defaultCaption))
            {
                return defaultCaption;
            }

            // The "0.##" format drops trailing zeros: 12.50 gives "12.5 %", 15 gives "15 %". With
            // no percentage a fixed fallback text is used.
            return vatPercent.HasValue
                ? vatPercent.Value.ToString("0.##", CultureInfo.InvariantCulture) + " %"
                : "Ukjent MVA-sats";
        }

        /// <summary>
        /// One employee per user. When LastName is empty, surName falls back to the untruncated
        /// user ID, or to "-" when that is empty too. Returns null when there are no users.
        /// </summary>
        private static auditfileCompanyEmployee[] MapEmployees(SaftDocument doc)
        {
            auditfileCompanyEmployee[] employees = doc.Users.Values
                .Select(u => new auditfileCompanyEmployee
                {
                    empID = Truncate(u.Id, IdentificationStringLength),
                    firstName = u.FirstName,
                    surName = string.IsNullOrEmpty(u.LastName)
                        ? (string.IsNullOrEmpty(u.Id) ? "-" : u.Id)
                        : u.LastName,
                    dateOfEntry = u.DateOfEntry.Date,
                    timeOfEntry = SaftTime(u.DateOfEntry),
                })
                .ToArray();

            return employees.Length == 0 ? null : employees;
        }

        /// <summary>
        /// Every article gets the document's FromDate as its entry date. A caption that is missing
        /// falls back to the item ID before sanitising.
        /// </summary>
        private static auditfileCompanyArticle[] MapArticles(SaftDocument doc)
        {
            DateTime dateOfEntry = doc.GeneralInfo.FromDate.Date;

            List<auditfileCompanyArticle> articles = doc.Articles.Values
                .Select(a => new auditfileCompanyArticle
                {
                    artID = Truncate(a.ItemId, IdentificationStringLength),
                    artGroupID = Truncate(a.ItemGroupId, IdentificationStringLength),
                    artDesc = SaftText(string.IsNullOrEmpty(a.ItemCaption) ? a.ItemId : a.ItemCaption),
                    dateOfEntry = dateOfEntry,
                })
                .ToList();

            // Adds the default article only when no mapped article already uses that ID. This
            // guarantees a target for lines without an item ID, and the result is never empty.
            if (articles.All(a => a.artID != DefaultArticleId))
            {
                articles.Add(new auditfileCompanyArticle
                {
                    artID = DefaultArticleId,
                    artDesc = "Default article",
                    dateOfEntry = dateOfEntry,
                });
            }

            return articles.ToArray();
        }

        #endregion

        #region Basics

        /// <summary>
        /// Builds all code-list entries. It covers article groups, line types, the transaction
        /// types actually used, payment types, event types and three reserved defaults. Each list's
        /// IDs are built by the same helpers the references use.
        /// </summary>
        private static auditfileCompanyBasic[] MapBasics(SaftDocument doc)
        {
            List<auditfileCompanyBasic> basics = new List<auditfileCompanyBasic>();

            // Article product groups
            Dictionary<string, string> articleGroups = new Dictionary<string, string>();
            // Keys are the truncated IDs, so two groups that differ only beyond 35 characters
            // merge and the later caption wins.
            foreach (SaftItemGroup group in doc.ItemGroups.Values.SelectMany(list => list))
            {
                if (!string.IsNullOrEmpty(group.ItemGroupId))
                {
                    // Captions pass through SaftText and may come out empty, which the description
                    // fallback below covers.
                    articleGroups[Truncate(group.ItemGroupId, IdentificationStringLength)] = SaftText(group.ItemCaption);
                }
            }

            // Groups used by lines but never defined still get an entry, with no caption.
            foreach (SaftCashTransactionLine line in doc.CashTransactionLines.Values.SelectMany(list => list))
            {
                if (!string.IsNullOrEmpty(line.ItemGroupId))
                {
                    string groupId = Truncate(line.ItemGroupId, IdentificationStringLength);
                    if (!articleGroups.ContainsKey(groupId))
                    {
                        // A null caption here makes the description fall back to the group ID
                        // itself.
                        articleGroups[groupId] = null;
                    }
                }
            }

            basics.AddRange(articleGroups.Select(g => new auditfileCompanyBasic
            {
                basicType = "04",
                basicID = g.Key,
                basicDesc = string.IsNullOrEmpty(g.Value) ? g.Key : g.Value,
            }));

            // The default group is added only when the data has none, matching the default article
            // added by MapArticles.
            if (!articleGroups.ContainsKey(DefaultArticleId))
            {
                basics.Add(new auditfileCompanyBasic
                {
                    basicType = "04",
                    basicID = DefaultArticleId,
                    basicDesc = "Default article group",
                });
            }

            // Register / transaction line types
            basics.AddRange(NorwayValidation.LineTypeMapping.Select(t => new auditfileCompanyBasic
            {
                basicType = "05",
                basicID = LineTypeBasicId(t.Key.ToString(CultureInfo.InvariantCulture)),
                basicDesc = t.Value.Item2.HasValue
                    ? $"{t.Value.Item1}:{t.Value.Item2}"
                    : t.Value.Item1.ToString(),
            }));

            // Transaction types
            foreach (string transactionTypeCode in doc.CashTransactions.Values
                .Select(t => GetTransactionTypeCode(doc, t))
                .Distinct()
                .OrderBy(c => c, StringComparer.Ordinal))
            {
                // The basic ID carries the "11_" prefix, while predefinedBasicID keeps the raw
                // code. A missing description falls back to the code.
                basics.Add(new auditfileCompanyBasic
                {
                    basicType = "11",
                    basicID = TransactionTypeBasicId(transactionTypeCode),
                    predefinedBasicID = transactionTypeCode,
                    basicDesc = NorwayValidation.TransactionTypeDescriptions.TryGetValue(transactionTypeCode, out string typeDescription)
                        ? typeDescription
                        : transactionTypeCode,
                });
            }

            // Payment types
            basics.AddRange(NorwayValidation.PaymentTypeMapping
                .GroupBy(p => p.Value)
                .Select(g => new auditfileCompanyBasic
                {
                    basicType = "12",
                    basicID = PaymentTypeBasicId(g.Key),
                    predefinedBasicID = g.Key,
                    basicDesc = Truncate(string.Join(" / ", g.Select(p => p.Key.ToString())), DescriptionLength),
                }));

            // Event types (logging event type codes)
            basics.AddRange(NorwayValidation.EventCodeMapping
                .GroupBy(e => e.Value)
                .Select(g => new auditfileCompanyBasic
                {
                    basicType = "13",
                    basicID = EventTypeBasicId(g.Key),
                    predefinedBasicID = g.Key,
                    basicDesc = Truncate(string.Join(" / ", g.Select(e => e.Key.ToString())), DescriptionLength),
                }));

            // Reserved default list entries
            basics.Add(new auditfileCompanyBasic { basicType = "06", basicID = "DefaultId06", basicDesc = "Default logging event" });
            // Fixed entries are always appended, with no check for existing IDs.
            basics.Add(new auditfileCompanyBasic { basicType = "14", basicID = "DefaultId14", basicDesc = "Default service code" });
            basics.Add(new auditfileCompanyBasic { basicType = "16", basicID = "DefaultId16", basicDesc = "Other" });

            return basics.ToArray();
        }

        #endregion

        #region Cash transactions

        /// <summary>
        /// Orders transactions by their fiscal document number as a number, then by book date.
        /// Example: "10", "9" and "A1" come out as 9, 10, A1, while a plain string sort would put
        /// "10" first.
        /// </summary>
        private auditfileCompanyLocationCashregisterCashtransaction[] MapCashTransactions(SaftDocument doc)
        {
            // Numbers that do not parse sort last through long.MaxValue; equal numbers fall back
            // to BookDate.
            return doc.CashTransactions.Values
                .OrderBy(t => long.TryParse(t.FiscalDocumentNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out long nr)
                    ? nr
                    : long.MaxValue)
                .ThenBy(t => t.BookDate)
                .Select(t => MapCashTransaction(doc, t))
                .ToArray();
        }

        /// <summary>
        /// One cash transaction with its lines, VAT summary and payments, all looked up by the
        /// document GUID.
        /// </summary>
        private auditfileCompanyLocationCashregisterCashtransaction MapCashTransaction(SaftDocument doc, SaftCashTransaction t)
        {
            DateTime transactionLocal = ToLocal(t.BookDate);
            string transactionTypeCode = GetTransactionTypeCode(doc, t);
            // A missing payment list leaves payments null, which MapPayments turns into a null
            // element.
            doc.CashTransactionsPayments.TryGetValue(t.DocumentGuid, out List<SaftPayment> payments);

            // transType is built from the same code and helper as the type-11 basics, so it
            // matches an existing entry. A negative gross total is marked D, and zero or positive
            // is marked C. A missing signature is written as an empty string.
            return new auditfileCompanyLocationCashregisterCashtransaction
            {
                nr = t.FiscalDocumentNumber,
                transID = GetTransId(t),
                transType = TransactionTypeBasicId(transactionTypeCode),
                transAmntIn = Amnt(t.TotalGrossAmount),
                transAmntEx = Amnt(t.TotalNetAmount),
                amntTp = t.TotalGrossAmount < 0 ? Debitcredittype.D : Debitcredittype.C,
                transDate = transactionLocal.Date,
                transTime = SaftTime(transactionLocal),
                ctLine = MapCtLines(doc, t),
                vat = MapTransactionVat(doc, t),
                payment = MapPayments(payments),
                signature = t.Signature ?? string.Empty,
                keyVersion = KeyVersion,
            };
        }

        /// <summary>
        /// Receipts are classified by the sign of their line amounts. Other document types come
        /// from TransactionTypeMapping, with "11999" when unmapped. The same result feeds the
        /// basics, each transaction and the non-sales pairing.
        /// </summary>
        private static string GetTransactionTypeCode(SaftDocument doc, SaftCashTransaction t)
        {
            if (t.DocumentType == NorleZo.Fiscalisation.Model.Document.DocumentType.Receipt)
            {
                List<SaftCashTransactionLine> lines = doc.CashTransactionLines.TryGetValue(t.DocumentGuid, out List<SaftCashTransactionLine> ctLines)
                    ? ctLines
                    : null;

                // Lines with a zero gross value count as neither sales nor returns.
                bool hasSalesLines = lines != null && lines.Any(l => l.GrossValue > 0);
                bool hasReturnLines = lines != null && lines.Any(l => l.GrossValue < 0);

                // Example: a receipt with lines of +100 and -30 has both kinds and returns
                // "11016".
                if (hasReturnLines && hasSalesLines)
                {
                    return "11016";
                }

                // With no lines at all, a negative total alone is enough for this branch, e.g. a
                // receipt without lines totalling -50.
                if (hasReturnLines || t.TotalGrossAmount < 0)
                {
                    return "11006";
                }

                return "11001";
            }

            return NorwayValidation.TransactionTypeMapping.TryGetValue(t.DocumentType, out string typeCode)
                ? typeCode
                : "11999";
        }

        #region Code list ids

        /// <summary>
        /// Joins list type and code with an underscore: "11" and "11001" give "11_11001".
        /// </summary>
        internal static string CodeListBasicId(string basicType, string code)
        {
            return basicType + "_" + code;
        }

        internal static string TransactionTypeBasicId(string transactionTypeCode)
        {
            return CodeListBasicId("11", transactionTypeCode);
        }

        internal static string PaymentTypeBasicId(string paymentTypeCode)
        {
            return CodeListBasicId("12", paymentTypeCode);
        }

        internal static string EventTypeBasicId(string eventTypeCode)
        {
            return CodeListBasicId("13", eventTypeCode);
        }

        #endregion

        /// <summary>
        /// Transaction-level VAT summary taken from NoNetValuePositionsCashTransactionsVat. A
        /// missing, null or empty list gives null so the element is left out.
        /// </summary>
        private static auditfileCompanyLocationCashregisterCashtransactionVat[] MapTransactionVat(SaftDocument doc, SaftCashTransaction t)
        {
            if (!doc.NoNetValuePositionsCashTransactionsVat.TryGetValue(t.DocumentGuid, out List<SaftCashTransactionLineVat> vat)
                || vat == null
                || vat.Count == 0)
            {
                return null;
            }

            // vatAmntTp follows the sign of the tax amount: negative gives D, zero or positive
            // gives C.
            return vat.Select(v => new auditfileCompanyLocationCashregisterCashtransactionVat
            {
                vatCode = v.VatIdentification.ToString(CultureInfo.InvariantCulture),
                vatPerc = v.VatPercent,
                vatPercSpecified = true,
                vatAmnt = Amnt(v.TaxValue),
                vatBasAmnt = Amnt(v.NetValue),
                vatBasAmntSpecified = true,
                vatAmntTp = v.TaxValue < 0 ? Debitcredittype.D : Debitcredittype.C,
            }).ToArray();
        }

        /// <summary>
        /// Lines keep their stored order. Null is returned when the transaction has no lines.
        /// </summary>
        private static auditfileCompanyLocationCashregisterCashtransactionCtLine[] MapCtLines(SaftDocument doc, SaftCashTransaction t)
        {
            if (!doc.CashTransactionLines.TryGetValue(t.DocumentGuid, out List<SaftCashTransactionLine> lines) || lines == null || lines.Count == 0)
            {
                return null;
            }

            // Computed once so each line can fall back to its transaction's ID.
            string transactionNr = GetTransId(t);

            return lines
                .Select(l => MapCtLine(l, transactionNr))
                .ToArray();
        }

        /// <summary>
        /// Fields that depend on the position type are set after construction, so other types leave
        /// them null.
        /// </summary>
        private static auditfileCompanyLocationCashregisterCashtransactionCtLine MapCtLine(SaftCashTransactionLine l, string transactionNr)
        {
            // lineID is the position number in invariant form. artID falls back to the default
            // article, which MapArticles guarantees exists.
            auditfileCompanyLocationCashregisterCashtransactionCtLine ctLine = new auditfileCompanyLocationCashregisterCashtransactionCtLine
            {
                nr = string.IsNullOrEmpty(l.DocumentNumber) ? transactionNr : l.DocumentNumber,
                lineID = l.PositionNumber.ToString(CultureInfo.InvariantCulture),
                lineType = LineTypeBasicId(GetLineTypeCode(l.Type, l.BusinessTransactionType)),
                artID = string.IsNullOrEmpty(l.ItemId)
                    ? DefaultArticleId
                    : Truncate(l.ItemId, IdentificationStringLength),
                qnt = l.Quantity,
                qntSpecified = true,
                lineAmntIn = Amnt(l.GrossValue),
                lineAmntEx = Amnt(l.NetValue),
                amntTp = l.GrossValue < 0 ? Debitcredittype.D : Debitcredittype.C,
                empID = Truncate(l.UserId, IdentificationStringLength),
            };

            // Only item lines carry an article group.
            if (l.Type == NorleZo.Fiscalisation.Model.Document.DocumentPositionType.Item && !string.IsNullOrEmpty(l.ItemGroupId))
            {
                ctLine.artGroupID = Truncate(l.ItemGroupId, IdentificationStringLength);
            }

            // Only text lines carry a description, and the text is copied without SaftText.
            if (l.Type == NorleZo.Fiscalisation.Model.Document.DocumentPositionType.Text && !string.IsNullOrEmpty(l.Text))
            {
                ctLine.cashTransLineDescr = l.Text;
            }

            if (l.Vat != null)
            {
                ctLine.vat = MapCtLineVat(l.Vat);
            }

            return ctLine;
        }

        /// <summary>
        /// Line-level VAT has no amount type, unlike the transaction-level VAT in
        /// MapTransactionVat.
        /// </summary>
        private static auditfileCompanyLocationCashregisterCashtransactionCtLineVat MapCtLineVat(SaftCashTransactionLineVat vat)
        {
            return new auditfileCompanyLocationCashregisterCashtransactionCtLineVat
            {
                vatCode = vat.VatIdentification.ToString(CultureInfo.InvariantCulture),
                vatPerc = vat.VatPercent,
                vatPercSpecified = true,
                vatAmnt = Amnt(vat.TaxValue),
                vatBasAmnt = Amnt(vat.NetValue),
                vatBasAmntSpecified = true,
            };
        }

        #endregion

        #region Events

        /// <summary>
        /// Combines three sources: audit log entries, closing events from NorwayEventReportMapper,
        /// and generated events for non-sales transactions not yet referenced. Pairing runs last so
        /// it can see which transaction IDs the first two already cover.
        /// </summary>
        private auditfileCompanyLocationCashregisterEvent[] MapEvents(SaftDocument doc)
        {
            // Map transaction id by document guid for pairing log events to transactions
            Dictionary<Guid, string> transIdByGuid = doc.CashTransactions.Values
                .GroupBy(t => t.DocumentGuid)
                .ToDictionary(g => g.Key, g => GetTransId(g.First()));

            // Both excluded log entry types are dropped before mapping. The query is lazy until
            // the ToArray on the combined list.
            IEnumerable<auditfileCompanyLocationCashregisterEvent> audit = doc.AuditLogEntries
                .Where(e => e.LogEntryType != NorleZo.Fiscalisation.Model.AuditLog.LogEntryType.Z_MEMID_IN
                         && e.LogEntryType != NorleZo.Fiscalisation.Model.AuditLog.LogEntryType.Z_MEMID_OUT)
                .Select(e => MapEvent(e, transIdByGuid));

            // A null result from the closing-event mapper is treated as no events.
            auditfileCompanyLocationCashregisterEvent[] closingEvents = NorwayEventReportMapper.MapClosingEvents(doc, _timeZoneInfo)
                                                            ?? Array.Empty<auditfileCompanyLocationCashregisterEvent>();

            auditfileCompanyLocationCashregisterEvent[] combined = audit.Concat(closingEvents).ToArray();

            // Pair non-sales transactions with events
            combined = combined.Concat(PairNonSalesTransactions(doc, combined, transIdByGuid)).ToArray();

            // Null rather than an empty array, so the element is left out.
            return combined.Length == 0 ? null : combined;
        }

        /// <summary>
        /// Creates one event per non-sales transaction whose ID no existing event carries. The
        /// event ID is the document GUID in "N" form (32 hex digits, no hyphens), and the event
        /// type comes from the document type.
        /// </summary>
        private auditfileCompanyLocationCashregisterEvent[] PairNonSalesTransactions(
            SaftDocument doc,
            IEnumerable<auditfileCompanyLocationCashregisterEvent> existingEvents,
            Dictionary<Guid, string> transIdByGuid)
        {
            // Events without a transaction ID are ignored when building this set.
            HashSet<string> alreadyPaired = new HashSet<string>(
                existingEvents.Select(e => e.transID).Where(id => !string.IsNullOrEmpty(id)));

            // A transaction is a sales transaction when its code appears in SalesTransactionCodes;
            // only the rest get events here.
            return doc.CashTransactions.Values
                .Where(t => !NorwayValidation.SalesTransactionCodes.Contains(GetTransactionTypeCode(doc, t)))
                .Where(t => transIdByGuid.TryGetValue(t.DocumentGuid, out string id) && !alreadyPaired.Contains(id))
                .Select(t =>
                {
                    DateTime transactionLocal = ToLocal(t.BookDate);
                    return new auditfileCompanyLocationCashregisterEvent
                    {
                        eventID = t.DocumentGuid.ToString("N"),
                        eventType = EventTypeBasicId(NorwayValidation.NonSalesEventCode(t.DocumentType)),
                        transID = transIdByGuid[t.DocumentGuid],
                        empID = Truncate(t.DocumentUserId, IdentificationStringLength),
                        eventDate = transactionLocal.Date,
                        eventTime = SaftTime(transactionLocal),
                        eventText = $"{t.DocumentType} transaction {transIdByGuid[t.DocumentGuid]}",
                    };
                })
                .ToArray();
        }

        /// <summary>
        /// A log event's time, transaction link, user and text. The transaction link is null when
        /// the entry has no document GUID or the GUID matches no transaction.
        /// </summary>
        private auditfileCompanyLocationCashregisterEvent MapEvent(SaftAuditLogEntry e, Dictionary<Guid, string> transIdByGuid)
        {
            // RecordDateTime is read as the host's local time, then converted to the configured
            // zone. On a UTC host, 10:00 becomes 11:00 in a zone at UTC+1.
            DateTime eventLocal = ToLocal(new DateTimeOffset(DateTime.SpecifyKind(e.RecordDateTime, DateTimeKind.Local)));
            string transactionId = null;
            if (e.DocumentGuid.HasValue)
                transIdByGuid.TryGetValue(e.DocumentGuid.Value, out transactionId);

            // An empty message falls back to the log entry type's name before sanitising.
            return new auditfileCompanyLocationCashregisterEvent
            {
                eventID = e.RecordId.ToString("N"),
                eventType = EventTypeBasicId(NorwayEventMapping.GetSaftEventCode(e.LogEntryType)),
                transID = transactionId,
                empID = Truncate(e.UserId, IdentificationStringLength),
                eventDate = eventLocal.Date,
                eventTime = SaftTime(eventLocal),
                eventText = SaftText(string.IsNullOrEmpty(e.Message) ? e.LogEntryType.ToString() : e.Message),
            };
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Prefers DocumentId and falls back to FiscalDocumentNumber, cut to 35 characters. Lines,
        /// events and pairing all use this same ID.
        /// </summary>
        private static string GetTransId(SaftCashTransaction t)
        {
            return Truncate(string.IsNullOrEmpty(t.DocumentId) ? t.FiscalDocumentNumber : t.DocumentId, IdentificationStringLength);
        }

        /// <summary>
        /// Two passes over the mapping in ascending key order. The first needs both position type
        /// and business transaction type to match; the second needs only the position type. "0" is
        /// returned when nothing matches.
        /// </summary>
        private static string GetLineTypeCode(NorleZo.Fiscalisation.Model.Document.DocumentPositionType type, NorleZo.Fiscalisation.Model.BusinessTransactionType? businessTransactionType)
        {
            foreach (KeyValuePair<int, (NorleZo.Fiscalisation.Model.Document.DocumentPositionType, NorleZo.Fiscalisation.Model.BusinessTransactionType?)> entry
                     in NorwayValidation.LineTypeMapping.OrderBy(entry => entry.Key))
            {
                if (entry.Value.Item1 == type && entry.Value.Item2 == businessTransactionType)
                {
                    return entry.Key.ToString(CultureInfo.InvariantCulture);
                }
            }

            // Example: an item line whose business transaction type is not mapped gets the lowest
            // key mapped to item lines.
            foreach (KeyValuePair<int, (NorleZo.Fiscalisation.Model.Document.DocumentPositionType, NorleZo.Fiscalisation.Model.BusinessTransactionType?)> entry
                     in NorwayValidation.LineTypeMapping.OrderBy(entry => entry.Key))
            {
                if (entry.Value.Item1 == type)
                {
                    return entry.Key.ToString(CultureInfo.InvariantCulture);
                }
            }

            return "0";
        }

        /// <summary>
        /// Null for a missing or empty list, so the element is left out.
        /// </summary>
        private static auditfileCompanyLocationCashregisterCashtransactionPayment[] MapPayments(List<SaftPayment> payments)
        {
            if (payments == null || payments.Count == 0)
            {
                return null;
            }

            return payments.Select(MapPayment).ToArray();
        }

        /// <summary>
        /// Payment type codes come from PaymentTypeMapping, with "12999" when the type is null or
        /// unmapped. An empty terminal reference becomes null.
        /// </summary>
        private static auditfileCompanyLocationCashregisterCashtransactionPayment MapPayment(SaftPayment p)
        {
            auditfileCompanyLocationCashregisterCashtransactionPayment payment =
                new auditfileCompanyLocationCashregisterCashtransactionPayment
                {
                    paymentType = PaymentTypeBasicId(p.PaymentType != null
                        && NorwayValidation.PaymentTypeMapping.TryGetValue(p.PaymentType.Value, out string paymentTypeCode)
                            ? paymentTypeCode
                            : "12999"),
                    paidAmnt = Amnt(p.Amount),
                    empID = Truncate(p.DocumentUserId, IdentificationStringLength),
                    paymentRefID = string.IsNullOrEmpty(p.PaymentTerminalReferenceId) ? null : p.PaymentTerminalReferenceId,
                };

            auditfileCompanyLocationCashregisterCashtransactionPayment result = payment;

            // The currency is written only when the code names a Currencycode member, ignoring
            // case. Enum.TryParse also accepts numeric strings.
            if (!string.IsNullOrEmpty(p.CurrencyIsoCode) && Enum.TryParse(p.CurrencyIsoCode, ignoreCase: true, out Currencycode currencyCode))
            {
                result.curCode = currencyCode;
                result.curCodeSpecified = true;
            }

            // A zero exchange rate leaves the rate out of the element.
            if (p.ForeignAmountExchangeRate != 0)
            {
                result.exchRt = p.ForeignAmountExchangeRate;
                result.exchRtSpecified = true;
            }

            return result;
        }

        /// <summary>
        /// An unparsable or null code falls back to NOK in the header.
        /// </summary>
        private static Currencycode ParseCurrency(string isoCode)
        {
            return Enum.TryParse(isoCode, ignoreCase: true, out Currencycode code) ? code : Currencycode.NOK;
        }

        internal static string LineTypeBasicId(string lineTypeCode)
        {
            return CodeListBasicId("05", lineTypeCode);
        }

        /// <summary>
        /// Null and empty values come back unchanged. A 40-character ID keeps its first 35
        /// characters.
        /// </summary>
        internal static string Truncate(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
            {
                return value;
            }

            return value.Substring(0, maxLength);
        }

        /// <summary>
        /// Removes control characters but keeps tab, line feed and carriage return, so "A" + BEL +
        /// "B" becomes "AB".
        /// </summary>
        internal static string SaftText(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            System.Text.StringBuilder result = new System.Text.StringBuilder(value.Length);
            foreach (char character in value)
            {
                if (!char.IsControl(character) || character == '\t' || character == '\n' || character == '\r')
                {
                    result.Append(character);
                }
            }

            return result.ToString();
        }

        internal static decimal Amnt(decimal value)
        {
            // Adding 0.00m raises the decimal scale to at least two places, so 5m becomes 5.00 in
            // the output while the value stays the same.
            return NorwaySignatureRawData.RoundAmount(value) + 0.00m;
        }

        internal static string SaftTime(DateTime local)
        {
            // Uses a 24-hour clock in invariant culture, so 2:05:09 PM always appears as
            // "14:05:09".
            return local.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
