/*
 * Turns a SaftDocument into the Danish audit file object tree: a header plus one company with
 * periods, customers, VAT codes, employees, articles, code lists (basics) and one location holding
 * one cash register. Map is the entry point; it calls MapHeader and then MapCompany. MapCompany
 * builds the periods first and hands them to MapCashTransactions, which looks up each
 * transaction's period number in them. The register's events are the exported audit log entries
 * followed by one DrawerClose event per closing, each carrying a Z report aggregated from the
 * document's data for that closing identifier. Two pieces of state are shared: the constructor's
 * time zone, used for the header timestamp and the closing dates, and the static
 * _cashDocumentTypes set, which limits which documents are exported and counted.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Denmark.Model;
using NorleZo.Fiscalisation.Implementation.Saft;
using NorleZo.Fiscalisation.Implementation.Saft.Implementation;
using NorleZo.Fiscalisation.Implementation.Saft.Models;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Denmark.Saft
{
    /// <summary>
    /// Implements ISaftMapper for the auditfile type; all mapping helpers are static, and the only
    /// instance state is the time zone captured by the constructor.
    /// </summary>
    public class DenmarkSaftMapper : ISaftMapper<auditfile>
    {
        /// <summary>
        /// Used for the header creation time and the closing event and report dates; cash
        /// transaction dates use a store time zone chosen per platform instead.
        /// </summary>
        private readonly TimeZoneInfo _timeZoneInfo;

        /// <summary>
        /// Rejects a null time zone up front, so every later use of _timeZoneInfo in MapHeader and
        /// MapEvents can dereference it without checks.
        /// </summary>
        public DenmarkSaftMapper(TimeZoneInfo timeZoneInfo)
        {
            if (timeZoneInfo == null)
            {
                throw new ArgumentNullException(nameof(timeZoneInfo));
            }

            _timeZoneInfo = timeZoneInfo;
        }

        /// <summary>
        /// Throws on a null document, then fills only the header and company; every other part of
        /// the audit file is reached through MapCompany.
        /// </summary>
        public auditfile Map(SaftDocument saftDocument)
        {
            if (saftDocument == null)
            {
                throw new ArgumentNullException(nameof(saftDocument));
            }

            // The two parts are independent of each other; any exception raised while mapping
            // (unsupported currency, position type, customer type, missing dictionary key) escapes
            // from Map and no partial file is returned.
            auditfile auditFile = new auditfile();
            auditFile.header = MapHeader(saftDocument);
            auditFile.company = MapCompany(saftDocument);
            return auditFile;
        }

        #region Header

        /// <summary>
        /// Builds the header from the document's general info and fiscal year, stamping it with the
        /// current moment expressed in the configured time zone.
        /// </summary>
        private auditfileHeader MapHeader(SaftDocument saftDocument)
        {
            // Copied into a local only for readability; the field itself is not changed here.
            TimeZoneInfo timeZoneInfo = _timeZoneInfo;
            DateTimeOffset currentTimeOffsetTimeZone = DateTimeOffset.UtcNow;
            // GetUtcOffset takes the instant's own offset, daylight saving included, and ToOffset
            // keeps the instant while moving the clock: 12:00 UTC in a zone at +02:00 becomes
            // 14:00+02:00, so DateTime below reads 14:00.
            currentTimeOffsetTimeZone = currentTimeOffsetTimeZone.ToOffset(timeZoneInfo.GetUtcOffset(currentTimeOffsetTimeZone));

            // The fiscal year number and its start and end dates come from the document itself,
            // not from the current date.
            SaftFiscalYearDate fiscalYearDate = saftDocument.GetFiscalYearDate();

            // dateCreated and timeCreated receive the same local DateTime value, date and time
            // parts included. GetCurrencyCode throws when the register currency is null, empty or
            // not a Currencycode member. The software version passes through SubstringChecked with
            // start 0 and length 20. headerComment has the form "[FM<assembly version>/<Denmark
            // module version>]". auditfileSender is left null and auditfileVersion is fixed at
            // "1.0".
            auditfileHeader header = new auditfileHeader()
            {
                auditfileSender = null,
                fiscalYear = fiscalYearDate.FiscalYear,
                startDate = fiscalYearDate.FiscalYearStartDate,
                endDate = fiscalYearDate.FiscalYearEndDate,
                dateCreated = currentTimeOffsetTimeZone.DateTime,
                timeCreated = currentTimeOffsetTimeZone.DateTime,
                curCode = GetCurrencyCode(saftDocument.GeneralInfo.CashRegisterCurrencyIsoCode),
                softwareDesc = saftDocument.GeneralInfo.CashRegisterSoftwareBrand,
                headerComment = $"[FM{saftDocument.GeneralInfo.AssemblyVersion}/{FiscalCountryPropertiesBase<DenmarkFiscalisationRequiredAttribute>.GetFiscalCountryProperties(FiscalCountry.Denmark).CountryModuleVersion}]",
                softwareVersion = saftDocument.GeneralInfo.CashRegisterSoftwareVersion.SubstringChecked(0, 20),
                softwareCompanyName = saftDocument.GeneralInfo.CashRegisterSoftwareSoftwareCompany,
                userID = saftDocument.GeneralInfo.CurrentUserId,
                auditfileVersion = "1.0"
            };

            // The header holds no reference to the document, only copied values and strings.
            return header;
        }

        #endregion Header

        #region Company

        /// <summary>
        /// Assembles the company element; companyIdent and taxRegIdent both take the business
        /// identification number, postalAddress and generalLedger stay null, and the tax
        /// registration country comes from GetCountryCode, which throws if the fiscal country has
        /// no matching Countrycode name.
        /// </summary>
        private auditfileCompany MapCompany(SaftDocument saftDocument)
        {
            // Periods are computed once, before the initializer, because the same array is both
            // written to the company and passed to MapCashTransactions for period number lookup.
            auditfileCompanyPeriodsPeriod[] periods = MapPeriods(saftDocument);
            auditfileCompany company = new auditfileCompany()
            {
                companyName = saftDocument.GeneralInfo.CompanyName,
                companyIdent = saftDocument.GeneralInfo.CompanyBusinessIdenticationNumber,
                taxRegistrationCountry = GetCountryCode(saftDocument.GeneralInfo.FiscalCountry),
                taxRegIdent = saftDocument.GeneralInfo.CompanyBusinessIdenticationNumber,
                postalAddress = null,
                generalLedger = null,
                periods = periods,
                streetAddress = MapAdress<auditfileCompanyStreetAddress>(saftDocument.GeneralInfo.CompanyAddress),
                customersSuppliers = MapCustomers(saftDocument),
                vatCodeDetails = MapVatCodeDetails(saftDocument),
                employees = MapEmployees(saftDocument),
                articles = MapArticles(saftDocument),
                basics = MapCompanyBasics(saftDocument),
                location = new auditfileCompanyLocation[]
                {
                    new auditfileCompanyLocation()
                    {
                        // MapAdress returns null when the store address is null, so the location
                        // then carries no street address.
                        streetAddress = MapAdress<auditfileCompanyLocationStreetAddress>(saftDocument.GeneralInfo.StoreAddress),
                        cashregister = new auditfileCompanyLocationCashregister[]
                        {
                            new auditfileCompanyLocationCashregister
                            {
                                // regDesc is the client GUID's string form, while registerID is
                                // built from store and terminal numbers joined with '/';
                                // MapEventReport builds each report's registerID the same way from
                                // the closing's own store and terminal numbers.
                                regDesc = saftDocument.GeneralInfo.UniqueClientId.ToString(),
                                registerID = TrustedFiscalModuleBase.GetUniqueCashRegisterId(saftDocument.GeneralInfo.StoreNumber, saftDocument.GeneralInfo.TerminalNumber, '/'),
                                cashtransaction = MapCashTransactions(saftDocument, periods).OrderBy(o =>
                                {
                                    // Sorting re-parses the strings written in
                                    // MapCashTransactions: transDate ("yyyy-MM-ddzzz") parses to
                                    // midnight at the stored offset, and the clock part of
                                    // transTime is added to it. Date D at +01:00 with time
                                    // 14:30:05 gives D 14:30:05+01:00, so transactions end up in
                                    // chronological order.
                                    DateTimeOffset dateTimeOffset = DateTimeOffset.Parse(o.transDate);
                                    // Only TimeOfDay of the parsed time string is used; the date
                                    // the parser fills in for a time-only string is discarded.
                                    return dateTimeOffset.Add(DateTimeOffset.Parse(o.transTime).TimeOfDay);
                                }).ToArray(),
                                @event = MapEvents(saftDocument, _timeZoneInfo)
                            }
                        }
                    }
                }
            };

            return company;
        }

        /// <summary>
        /// Produces one customer/supplier entry per value in Partners, in dictionary enumeration
        /// order.
        /// </summary>
        private static auditfileCompanyCustomerSupplier[] MapCustomers(SaftDocument saftDocument)
        {
            // MapCustomerType throws for any customer type other than Customer or Supplier, and
            // the address comes from GetBillingAddressOrDefault, becoming null when that returns
            // null.
            auditfileCompanyCustomerSupplier[] customers = saftDocument.Partners.Values.Select(p => new auditfileCompanyCustomerSupplier()
            {
                custSupID = p.Id,
                custSupName = p.Caption,
                custSupType = MapCustomerType(p.CustomerType),
                streetAddress = MapAdress<auditfileCompanyCustomerSupplierStreetAddress>(p.GetBillingAddressOrDefault())
            }
           ).ToArray();

            return customers;
        }

        /// <summary>
        /// Lists the VAT codes the document uses, keeping only identifications that appear in
        /// DenmarkValidation.SupportedVatDefinitions; unsupported ones are dropped silently rather
        /// than raising an error.
        /// </summary>
        private static auditfileCompanyVatCodeDetail[] MapVatCodeDetails(SaftDocument saftDocument)
        {
            // For each kept identification, standardVatCode is looked up in
            // StandardVatCodeDictionary by indexer, so a supported identification missing from
            // that dictionary makes the lookup fail; vatDesc is the caption of the first matching
            // supported definition.
            auditfileCompanyVatCodeDetail[] vatDetails = saftDocument.VatIdentifications
             .Where(w => DenmarkValidation.SupportedVatDefinitions.Any(a => a.VatIdentification == w))
             .Select(v => new auditfileCompanyVatCodeDetail()
             {
                 vatCode = v.ToString(),
                 standardVatCode = DenmarkValidation.StandardVatCodeDictionary[v].ToString(),
                 vatDesc = DenmarkValidation.SupportedVatDefinitions.Where(f => f.VatIdentification == v).FirstOrDefault()?.Caption
             }).ToArray();

            // The array is empty both when the document has no VAT identifications and when none
            // of them are supported.
            if (vatDetails.Length == 0)
            {
                //In case of exporting a non-trading CashRegister, at least one VAT entry must be defined in the AuditFile (value 1).
               vatDetails = new auditfileCompanyVatCodeDetail[]
               {
                    new auditfileCompanyVatCodeDetail()
                    {
                        // This fallback sets dateOfEntry to DateTime.MinValue and has no
                        // description; the vat codes it uses appear nowhere else in the mapping.
                        vatCode = "1",
                        dateOfEntry = DateTime.MinValue,
                        standardVatCode = "1"
                    }
               };
            }

            // The result is never empty, since either the filtered list or the single fallback
            // entry is returned.
            return vatDetails;
        }

        /// <summary>
        /// Creates one accounting period per distinct calendar month found in BookDates, numbered
        /// from 1 in ascending year and month order.
        /// </summary>
        private static auditfileCompanyPeriodsPeriod[] MapPeriods(SaftDocument saftDocument)
        {
            // The anonymous type compares by value, so Distinct merges book dates of the same year
            // and month; the culture-formatted "MMMM yyyy" text is derived from those two fields
            // and cannot split a month into two periods.
            var periodTimes = saftDocument.BookDates.Select(bd => new
            {
                bd.Year,
                bd.Month,
                str = bd.ToString("MMMM yyyy")
            }).Distinct().OrderBy(bd => bd.Year).ThenBy(bd => bd.Month);
            // An empty BookDates gives an empty period array, and any cash transaction mapped
            // later would then find no period.
            var periods = new List<auditfileCompanyPeriodsPeriod>();
            // Period numbers follow sort order: book dates in March, January and March again give
            // January as "1" and March as "2".
            int counter = 0;
            foreach (var pt in periodTimes)
            {
                counter++;
                // Periods start at midnight on the first day of the month, with no time zone
                // attached.
                DateTime startDate = new DateTime(pt.Year, pt.Month, 1);
                // End values are derived from the first day of the next month: for a 30-day month
                // endDatePeriod is day 30 at 00:00 and endTimePeriod is day 30 at 23:59, one
                // minute before the next month starts.
                periods.Add(new auditfileCompanyPeriodsPeriod()
                {
                    endDatePeriod = startDate.AddMonths(1).AddDays(-1),
                    endTimePeriod = startDate.AddMonths(1).AddMinutes(-1),
                    periodDesc = pt.str,
                    periodNumber = counter.ToString(),
                    startDatePeriod = startDate,
                    startTimePeriod = startDate
                });
            }

            return periods.ToArray();
        }

        /// <summary>
        /// One employee per entry in Users, with entry date, id and first and last names copied
        /// unchanged.
        /// </summary>
        private static auditfileCompanyEmployeesEmployee[] MapEmployees(SaftDocument saftDocument)
        {
            auditfileCompanyEmployeesEmployee[] employees = saftDocument.Users.Values.Select(u => new auditfileCompanyEmployeesEmployee()
            {
                dateOfEntry = u.DateOfEntry,
                empID = u.Id,
                firstName = u.FirstName,
                surName = u.LastName
            }).ToArray();

            return employees;
        }

        /// <summary>
        /// Lists every document article and then appends a default article with id "00".
        /// </summary>
        private static auditfileCompanyArticle[] MapArticles(SaftDocument saftDocument)
        {
            List<auditfileCompanyArticle> articles = new List<auditfileCompanyArticle>();
            // Article group and id are copied as they are, with no check that the group also
            // appears among the type 04 basics built in MapCompanyBasics.
            foreach (var article in saftDocument.Articles.Values)
            {
                articles.Add(new auditfileCompanyArticle()
                {
                    artDesc = article.ItemCaption,
                    artGroupID = article.ItemGroupId,
                    artID = article.ItemId
                });
            }

            // MapCashTransactionLines starts every line with artID "00" and only item lines
            // overwrite it, so this entry is the article that booking, text, subtotal and total
            // lines point to.
            articles.Add(new auditfileCompanyArticle()
            {
                artID = "00",
                artDesc = "Default article"
            });

            return articles.ToArray();
        }

        /// <summary>
        /// Builds the company's code list. Fixed entries of types 01, 03, 07, 08, 10 and 06 come
        /// first, then the item groups as type 04 (or one default), the line types as 05, every
        /// CashTransactionType as 11, payment types as 12, event codes as 13, and finally fixed
        /// entries of types 14 and 16.
        /// </summary>
        private static auditfileCompanyBasic[] MapCompanyBasics(SaftDocument saftDocument)
        {
            var basics = new List<auditfileCompanyBasic>();
            // The fixed entries carry placeholder ids of the form "DefaultIdNN" with their type
            // number appended.
            basics.Add(new auditfileCompanyBasic()
            {
                basicType = "01",
                basicID = "DefaultId01",
                basicDesc = "Undefined"
            });
            basics.Add(new auditfileCompanyBasic()
            {
                basicType = "03",
                basicID = "DefaultId03",
                basicDesc = "Undefined"
            });
            basics.Add(new auditfileCompanyBasic()
            {
                basicType = "07",
                basicID = "DefaultId07",
                basicDesc = "Undefined"
            });
            basics.Add(new auditfileCompanyBasic()
            {
                basicType = "08",
                basicID = "DefaultId08",
                basicDesc = "Undefined"
            });
            // Only this fixed entry and the generated types 11, 12 and 13 set predefinedBasicID.
            basics.Add(new auditfileCompanyBasic()
            {
                basicType = "10",
                basicID = "DefaultId10",
                predefinedBasicID = "10999",
                basicDesc = "Default raise code"
            });
            // Type 06 uses the id "Logging" rather than the DefaultId pattern.
            basics.Add(new auditfileCompanyBasic()
            {
                basicType = "06",
                basicID = "Logging",
                basicDesc = "Default logging event"
            });

            // ItemGroups maps each closing identifier to a list of item group entries; flattening
            // every closing collects the groups of the whole document into one dictionary keyed by
            // ItemGroupId.
            Dictionary<string, string> avaliableItemGroups = new Dictionary<string, string>();
            // The inner Select(ig => ig) is an identity projection; SelectMany alone does the
            // flattening across closings.
            foreach (var itemGroup in saftDocument.ItemGroups.Values.SelectMany(igl => igl.Select(ig => ig)))
            {
                // AddOnlyNew is applied to each group id; the caption stored for an id comes from
                // the entries enumerated across all closings.
                avaliableItemGroups.AddOnlyNew(itemGroup.ItemGroupId, itemGroup.ItemCaption);
            }

            // When the document has item groups, each becomes a type 04 entry with its id and
            // caption; otherwise one default type 04 entry is written, so the type is never absent
            // from the list.
            if (avaliableItemGroups.Count > 0)
            {
                basics.AddRange(avaliableItemGroups.Select(s => new auditfileCompanyBasic
                {
                    basicType = "04",
                    basicID = s.Key,
                    basicDesc = s.Value
                }));
            }
            else
            {
                basics.Add(new auditfileCompanyBasic()
                {
                    basicType = "04",
                    basicID = "DefaultId04",
                    basicDesc = "Default article group code"
                });
            }

            // One type 05 entry per LineTypeMapping key. The description is the position type,
            // followed by ":" and the business transaction type through ReturnIfNotNull. The keys
            // are the same values that the MapXxxCashTransactionLines methods write into each
            // line's lineType.
            basics.AddRange(DenmarkValidation.LineTypeMapping.Select(type => new auditfileCompanyBasic
            {
                basicType = "05",
                basicID = type.Key.ToString(),
                basicDesc = $"{type.Value.DocumentPositionType}{(type.Value.BusinessTransactionType.ReturnIfNotNull(":" + type.Value.BusinessTransactionType.ToString()))}"
            }));

            // One type 11 entry per CashTransactionType member: predefinedBasicID is the member's
            // integer value and basicID is "11_" followed by its name. CheckCashTransaction
            // compares the same integer strings.
            basics.AddRange(((CashTransactionType[])Enum.GetValues(typeof(CashTransactionType))).Select(s => new auditfileCompanyBasic
            {
                predefinedBasicID = Convert.ToInt32(s).ToString(),
                basicID = $"11_{s}",
                basicType = "11",
                basicDesc = Enum.GetName(typeof(CashTransactionType), s)
            }));

            // Type 12 entries come from PaymentTypeMapping: basicID joins the mapped value with
            // the key's name, and the mapped value doubles as predefinedBasicID.
            basics.AddRange(DenmarkValidation.PaymentTypeMapping.Select(s => new auditfileCompanyBasic
            {
                basicType = "12",
                basicID = s.Value + s.Key.ToString(),
                basicDesc = s.Key.ToString(),
                predefinedBasicID = s.Value
            }));

            // Type 13 entries come from EventCodeMapping, the same mapping that decides which
            // audit log entries MapAuditLogEntriesEvents exports as events.
            basics.AddRange(DenmarkValidation.EventCodeMapping.Select(s => new auditfileCompanyBasic
            {
                basicType = "13",
                basicID = "13_" + s.Value,
                basicDesc = s.Key.ToString(),
                predefinedBasicID = s.Value
            }));

            // The two closing defaults complete the list; the array keeps insertion order as built
            // above.
            basics.Add(new auditfileCompanyBasic()
            {
                basicType = "14",
                basicID = "DefaultId14",
                basicDesc = "Default raise code"
            });
            basics.Add(new auditfileCompanyBasic()
            {
                basicType = "16",
                basicID = "DefaultId16",
                basicDesc = "Other"
            });

            return basics.ToArray();
        }

        #endregion Company

        #region CashTransaction

        /// <summary>
        /// Converts each cash-type document into an audit file cash transaction with its lines,
        /// VAT, payments and period number, then passes it through CheckCashTransaction to add
        /// default payment entries.
        /// </summary>
        private static List<auditfileCompanyLocationCashregisterCashtransaction> MapCashTransactions(SaftDocument saftDocument, auditfileCompanyPeriodsPeriod[] periods)
        {
            List<auditfileCompanyLocationCashregisterCashtransaction> cashTransactions = new List<auditfileCompanyLocationCashregisterCashtransaction>();
            // The store time zone is chosen from the platform type and the cloud flag,
            // independently of the time zone passed to the constructor, so transaction dates and
            // closing dates can be expressed in different zones.
            var storeTimeZoneInfo = TrustedFiscalModuleDenmark.GetTimeZoneInfoForPlatform(saftDocument.GeneralInfo.PlatformType, saftDocument.GeneralInfo.IsInCloud);

            // This flag decides which of the document's two VAT dictionaries feeds the transaction
            // VAT; MapReportCashSalesVat reads the same flag, so transaction VAT and Z report VAT
            // come from the same source.
            bool convertLines = FiscalCountryPropertiesBase<DenmarkFiscalisationRequiredAttribute>.GetFiscalCountryProperties(FiscalCountry.Denmark).NetValuePositionCalculation;

            // Iterates the CashTransactions dictionary; its key is used as the document GUID for
            // every later lookup into lines, VAT and payments.
            foreach (var tran in saftDocument.CashTransactions)
            {
                Guid documentGuid = tran.Key;
                SaftCashTransaction saftTran = tran.Value;
                DocumentType documentType = saftTran.DocumentType;

                // Documents outside _cashDocumentTypes, such as Order, which GetDebitCreditCode
                // still accepts, are skipped entirely and produce no transaction.
                if (!_cashDocumentTypes.Contains(documentType))
                {
                    continue;
                }

                // ConvertTimeBySystemTimeZoneId yields the book date at the store zone's offset
                // and throws if that zone id is not known on the running system.
                DateTimeOffset stroreDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(saftTran.BookDate, storeTimeZoneInfo.Id);

                // transType goes through MapCashTransactionType and
                // MapCashTransactionTypeToString, both of which cover all seven accepted document
                // types. amntTp depends on the sign of the gross total, with zero counting as
                // positive. periodNumber uses First, so a book date outside every period throws.
                // invoiceID is set only for Receipt documents, keyVersion is "1" only when a
                // response exists, and desc holds the raw signed data or a composite GUID/version
                // string depending on ExportRawData.
                auditfileCompanyLocationCashregisterCashtransaction cashtran = new auditfileCompanyLocationCashregisterCashtransaction
                {
                    nr = saftTran.FiscalDocumentNumber,
                    transID = documentGuid.ToString(),
                    transType = MapCashTransactionTypeToString(MapCashTransactionType(saftTran)),
                    transAmntIn = saftTran.TotalGrossAmount,
                    transAmntEx = saftTran.TotalNetAmount,
                    amntTp = GetDebitCreditCode(documentType, saftTran.TotalGrossAmount >= 0),
                    empID = saftTran.DocumentUserId,
                    custSupID = saftTran.DocumentPartnerId,
                    trainingID = saftTran.IsTraining,
                    voidTransaction = false,
                    periodNumber = periods.First(f => saftTran.BookDate.Date.Between(f.startDatePeriod, f.endDatePeriod)).periodNumber,
                    transDate = stroreDate.ToString("yyyy-MM-ddzzz"),
                    transTime = stroreDate.ToString("HH:mm:sszzz"),
                    invoiceID = saftTran.DocumentType == DocumentType.Receipt ? saftTran.DocumentNumber : null,
                    refID = saftTran.AllocationGroup,
                    desc = saftDocument.GeneralInfo.ExportRawData ? saftTran.SignedData : $"{saftTran.DocumentGuid}|{saftTran.ApplicationVersion}[FM{saftTran.FiscalModuleVersion}/{saftTran.FiscalCountryModuleVersion}]",
                    rounding = GetRounding(saftTran),
                    signature = saftTran.Signature,
                    keyVersion = saftTran.HasResponse ? "1" : null,
                    certificateData = saftTran.CertificatePem,
                    ctLine = MapCashTransactionLines(saftDocument, documentGuid, documentType)
                };

                // The VAT lookup by document GUID in the no-net dictionary runs for every
                // transaction, even when the net dictionary is chosen just below.
                var vatLines = saftDocument.NoNetValuePositionsCashTransactionsVat[documentGuid];

                // With the country's net value position calculation enabled, the net-value VAT
                // lines replace the ones just read.
                if (convertLines)
                {
                    vatLines = saftDocument.NetValuePossitionsCashTransactionsVat[documentGuid];
                }

                // Each VAT entry is rounded to two decimals by MapVat; the percentage is copied
                // unchanged.
                cashtran.vat = vatLines.Select(v => MapVat(v)).ToArray();
                // Payments are looked up by the same GUID; each payment's empID is the document's
                // user, not any user stored on the payment.
                cashtran.payment = saftDocument.CashTransactionsPayments[documentGuid].Select(p => MapPayments(p, saftTran.DocumentUserId)).ToArray();
                // Must run after payments are assigned, because it inspects the payment array and
                // may replace or extend it.
                CheckCashTransaction(cashtran, saftTran);

                // Transactions are collected in dictionary order; MapCompany sorts them by date
                // and time afterwards.
                cashTransactions.Add(cashtran);
            }

            return cashTransactions;
        }

        /// <summary>
        /// Returns null when the document has no lines, leaving ctLine unset on the transaction;
        /// otherwise one line per position, in source order.
        /// </summary>
        private static auditfileCompanyLocationCashregisterCashtransactionCtLine[] MapCashTransactionLines(SaftDocument saftDocument, Guid documentId, DocumentType documentType)
        {
            if (!saftDocument.CashTransactionLines.ContainsKey(documentId))
            {
                return null;
            }

            // Each position becomes one line; the type-specific helpers below fill the fields that
            // differ by position type.
            var ctLines = new List<auditfileCompanyLocationCashregisterCashtransactionCtLine>();

            foreach (var cashTransaction in saftDocument.CashTransactionLines[documentId])
            {
                // artID starts as the default article "00", and only item positions replace it
                // with their own id; qntSpecified is true for every position type.
                var ctLine = new auditfileCompanyLocationCashregisterCashtransactionCtLine()
                {
                    nr = cashTransaction.DocumentNumber,
                    lineID = cashTransaction.PositionNumber.ToString(),
                    qntSpecified = true,
                    artID = "00"
                };

                // Line date and time are both set from the same CreateDate value, and only when it
                // exists; unlike transaction dates, they are not converted to the store time zone.
                if (cashTransaction.CreateDate.HasValue)
                {
                    ctLine.lineDate = cashTransaction.CreateDate.Value;
                    ctLine.lineTime = cashTransaction.CreateDate.Value;
                }

                // Every line gets VAT details, whatever its position type.
                ctLine.vat = MapLineVat(cashTransaction.Vat);

                // Any position type not listed here throws NotImplementedException, which aborts
                // the whole Map call.
                switch (cashTransaction.Type)
                {
                    case DocumentPositionType.Item:
                    // ItemByDateAndWeek shares the item mapping, but inside it only plain Item
                    // positions receive a group id and price per unit.
                    case DocumentPositionType.ItemByDateAndWeek:
                        {
                            MapItemCashTransactionLines(cashTransaction, documentType, ctLine);
                        }
                        break;

                    case DocumentPositionType.Booking:
                        {
                            MapBookingCashTransactionLines(cashTransaction, ctLine);
                        }
                        break;

                    case DocumentPositionType.Text:
                        {
                            MapTextCashTransactionLines(cashTransaction, ctLine);
                        }
                        break;

                    case DocumentPositionType.SubTotal:
                        {
                            MapSubTotalCashTransactionLines(cashTransaction, ctLine);
                        }
                        break;

                    case DocumentPositionType.Total:
                        {
                            MapTotalCashTransactionLines(cashTransaction, ctLine);
                        }
                        break;

                    default:
                        throw new NotImplementedException("Position type not implemented.");
                }

                ctLines.Add(ctLine);
            }

            return ctLines.ToArray();
        }

        /// <summary>
        /// Builds line-level VAT: tax and base amounts are rounded with Math.Round's default
        /// banker's rounding, so 2.345 becomes 2.34 and 2.355 becomes 2.36, while the percentage is
        /// copied as given.
        /// </summary>
        private static auditfileCompanyLocationCashregisterCashtransactionCtLineVat MapLineVat(SaftCashTransactionLineVat vat)
        {
            auditfileCompanyLocationCashregisterCashtransactionCtLineVat vatLine = new auditfileCompanyLocationCashregisterCashtransactionCtLineVat()
            {
                vatPerc = vat.VatPercent,
                vatAmnt = Math.Round(vat.TaxValue, 2),
                vatBasAmnt = Math.Round(vat.NetValue, 2),
                vatBasAmntSpecified = true,
                vatCode = vat.VatIdentification.ToString(),
                vatPercSpecified = true
            };

            return vatLine;
        }

        /// <summary>
        /// Same rounding and fields as MapLineVat, but produces the transaction-level VAT type used
        /// in MapCashTransactions.
        /// </summary>
        private static auditfileCompanyLocationCashregisterCashtransactionVat MapVat(SaftCashTransactionLineVat vat)
        {
            auditfileCompanyLocationCashregisterCashtransactionVat vatLine = new auditfileCompanyLocationCashregisterCashtransactionVat
            {
                vatPerc = vat.VatPercent,
                vatAmnt = Math.Round(vat.TaxValue, 2),
                vatBasAmnt = Math.Round(vat.NetValue, 2),
                vatBasAmntSpecified = true,
                vatCode = vat.VatIdentification.ToString(),
                vatPercSpecified = true
            };

            return vatLine;
        }

        /// <summary>
        /// A null payment type becomes "Other", matching the grouping keys in the Z report payment
        /// sections. The currency goes through GetCurrencyCode, which throws for a missing or
        /// unknown code. An empty terminal reference becomes null. The amount is not rounded here.
        /// </summary>
        private static auditfileCompanyLocationCashregisterCashtransactionPayment MapPayments(SaftPayment payment, string documentUserId)
        {
            auditfileCompanyLocationCashregisterCashtransactionPayment pay = new auditfileCompanyLocationCashregisterCashtransactionPayment
            {
                paymentType = payment.PaymentType == null ? "Other" : payment.PaymentType.ToString(),
                paidAmnt = payment.Amount,
                empID = documentUserId,
                curCode = GetCurrencyCode(payment.CurrencyIsoCode),
                curCodeSpecified = true,
                exchRt = payment.ForeignAmountExchangeRate,
                paymentRefID = string.IsNullOrEmpty(payment.PaymentTerminalReferenceId) ? null : payment.PaymentTerminalReferenceId
            };

            return pay;
        }

        /// <summary>
        /// Audit log events come first and closing events after them; the two groups are not merged
        /// into one time order.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEvent[] MapEvents(SaftDocument saftDocument, TimeZoneInfo timeZoneInfo)
        {
            List<auditfileCompanyLocationCashregisterEvent> events = new List<auditfileCompanyLocationCashregisterEvent>();
            events.AddRange(MapAuditLogEntriesEvents(saftDocument.AuditLogEntries));
            events.AddRange(MapClosingEvents(saftDocument, timeZoneInfo));
            return events.ToArray();
        }

        /// <summary>
        /// DrawerClose and CloseSystem entries are left out because closings are emitted separately
        /// by MapClosingEvents with type DrawerClose; any entry type that is not a key of
        /// EventCodeMapping is also dropped.
        /// </summary>
        private static IEnumerable<auditfileCompanyLocationCashregisterEvent> MapAuditLogEntriesEvents(List<SaftAuditLogEntry> auditLogEntries)
        {
            // A missing document GUID becomes the all-zero GUID string; a null or empty message is
            // replaced by the entry type's name. Date and time both take RecordDateTime
            // unconverted.
            return auditLogEntries.Where(ale => ale.LogEntryType != LogEntryType.DrawerClose && ale.LogEntryType != LogEntryType.CloseSystem && DenmarkValidation.EventCodeMapping.ContainsKey(ale.LogEntryType)).Select(ale => new auditfileCompanyLocationCashregisterEvent
            {
                eventID = ale.RecordId.ToString(),
                eventType = ale.LogEntryType.ToString(),
                transID = ale.DocumentGuid != null ? ale.DocumentGuid.ToString() : Guid.Empty.ToString(),
                empID = ale.UserId,
                eventDate = ale.RecordDateTime,
                eventTime = ale.RecordDateTime,
                eventText = string.IsNullOrEmpty(ale.Message) || ale.Message.Length < 1 ? ale.LogEntryType.ToString() : ale.Message,
            });
        }

        /// <summary>
        /// lineType is the key of the first LineTypeMapping entry whose position type and business
        /// transaction type both match, and First throws if none does. Amounts are rounded to two
        /// decimals, and amntTp follows the document type and the sign of the gross value.
        /// </summary>
        private static void MapItemCashTransactionLines(SaftCashTransactionLine cashTransaction, DocumentType documentType, auditfileCompanyLocationCashregisterCashtransactionCtLine ctLine)
        {
            ctLine.lineType = DenmarkValidation.LineTypeMapping.First(f => f.Value.DocumentPositionType == cashTransaction.Type && f.Value.BusinessTransactionType == cashTransaction.BusinessTransactionType).Key.ToString();
            ctLine.artID = cashTransaction.ItemId;
            ctLine.qnt = cashTransaction.Quantity;
            ctLine.lineAmntIn = Math.Round(cashTransaction.GrossValue, 2);
            ctLine.lineAmntEx = Math.Round(cashTransaction.NetValue, 2);
            ctLine.amntTp = GetDebitCreditCode(documentType, cashTransaction.GrossValue >= 0);
            ctLine.empID = cashTransaction.UserId;

            // Only plain Item positions get an article group and price per unit, the cost price
            // rounded to six decimals when present; ItemByDateAndWeek lines keep neither.
            if (cashTransaction.Type == DocumentPositionType.Item)
            {
                ctLine.artGroupID = cashTransaction.ItemGroupId;
                if (cashTransaction.CostPrice.HasValue)
                {
                    ctLine.ppu = Math.Round(cashTransaction.CostPrice.Value, 6);
                }
            }
        }

        /// <summary>
        /// Bookings match LineTypeMapping on both position and business type like items, but keep
        /// the default article "00" and get no quantity, debit/credit code or employee.
        /// </summary>
        private static void MapBookingCashTransactionLines(SaftCashTransactionLine cashTransaction, auditfileCompanyLocationCashregisterCashtransactionCtLine ctLine)
        {
            ctLine.lineType = DenmarkValidation.LineTypeMapping.First(f => f.Value.DocumentPositionType == cashTransaction.Type && f.Value.BusinessTransactionType == cashTransaction.BusinessTransactionType).Key.ToString();
            ctLine.lineAmntIn = Math.Round(cashTransaction.GrossValue, 2);
            ctLine.lineAmntEx = Math.Round(cashTransaction.NetValue, 2);
        }

        /// <summary>
        /// Text lines match on position type alone and take the first such entry; their amounts are
        /// forced to zero and the position text becomes the line description.
        /// </summary>
        private static void MapTextCashTransactionLines(SaftCashTransactionLine cashTransaction, auditfileCompanyLocationCashregisterCashtransactionCtLine ctLine)
        {
            ctLine.lineType = DenmarkValidation.LineTypeMapping.First(f => f.Value.DocumentPositionType == cashTransaction.Type).Key.ToString();
            ctLine.cashTransLineDescr = cashTransaction.Text;
            ctLine.lineAmntIn = 0;
            ctLine.lineAmntEx = 0;
        }

        /// <summary>
        /// Subtotal lines get only a line type; their amounts are left unset on the line.
        /// </summary>
        private static void MapSubTotalCashTransactionLines(SaftCashTransactionLine cashTransaction, auditfileCompanyLocationCashregisterCashtransactionCtLine ctLine)
        {
            ctLine.lineType = DenmarkValidation.LineTypeMapping.First(f => f.Value.DocumentPositionType == cashTransaction.Type).Key.ToString();
        }

        /// <summary>
        /// Total lines get rounded gross and net amounts, matched to a line type on position type
        /// alone.
        /// </summary>
        private static void MapTotalCashTransactionLines(SaftCashTransactionLine cashTransaction, auditfileCompanyLocationCashregisterCashtransactionCtLine ctLine)
        {
            ctLine.lineType = DenmarkValidation.LineTypeMapping.First(f => f.Value.DocumentPositionType == cashTransaction.Type).Key.ToString();
            ctLine.lineAmntIn = Math.Round(cashTransaction.GrossValue, 2);
            ctLine.lineAmntEx = Math.Round(cashTransaction.NetValue, 2);
        }

        /// <summary>
        /// Null when the document has no rounding, so the element is omitted; the rounding value is
        /// passed through unrounded.
        /// </summary>
        private static auditfileCompanyLocationCashregisterCashtransactionRounding GetRounding(SaftCashTransaction cashTransaction)
        {
            if (!cashTransaction.Rounding.HasValue)
            {
                return null;
            }

            auditfileCompanyLocationCashregisterCashtransactionRounding rounding = new auditfileCompanyLocationCashregisterCashtransactionRounding()
            {
                roundingAmnt = cashTransaction.Rounding.Value
            };

            return rounding;
        }

        /// <summary>
        /// Adds default payment entries after mapping. Transaction types whose numeric
        /// CashTransactionType value is not among the listed codes get one zero "Other" payment if
        /// they have none. Credit sales still without payments get a zero "None" payment in DKK.
        /// Any deposit on empties is appended as an extra payment.
        /// </summary>
        private static void CheckCashTransaction(auditfileCompanyLocationCashregisterCashtransaction tran, SaftCashTransaction saftTran)
        {
            // transType was produced from a CashTransactionType name, so Enum.Parse recovers the
            // member and its integer value is compared as a string, the same form written as
            // predefinedBasicID for type 11 basics.
            if (Convert.ToInt32((CashTransactionType)Enum.Parse(typeof(CashTransactionType), tran.transType)).ToString().In(
                "11007",
                "11010",
                "11011",
                "11013",
                "11014"
                ) == false )
            {
                // Only an empty or null array is replaced; existing payments are kept unchanged.
                if (tran.payment == null || tran.payment.Length == 0)
                {
                    tran.payment = new auditfileCompanyLocationCashregisterCashtransactionPayment[]
                    {
                        new auditfileCompanyLocationCashregisterCashtransactionPayment()
                        {
                            paymentType = "Other",
                            paidAmnt = 0,
                            empID = saftTran.DocumentUserId
                        }
                    };
                }
            }

            // Because the block above runs first, a credit sale reaches this block with no
            // payments only when its numeric value is one of the listed codes.
            if (tran.transType == CashTransactionType.CreditSale.ToString())
            {
                if (tran.payment == null || tran.payment.Length == 0)
                {
                    tran.payment = new auditfileCompanyLocationCashregisterCashtransactionPayment[]
                    {
                        new auditfileCompanyLocationCashregisterCashtransactionPayment()
                        {
                            paymentType = "None",
                            paidAmnt = 0,
                            empID = saftTran.DocumentUserId,
                            curCode = Currencycode.DKK,
                            curCodeSpecified = true
                        }
                    };
                }
            }

            // Runs after both defaults, so a cash sale with no payments and a deposit of 5.00
            // could end with two entries: "Other" at 0 and "12008" at 5.00.
            if(saftTran.HasDepositOnEmpties)
            {
                // A null payment array is treated as empty, so the deposit entry can be the only
                // payment.
                var paymentList = tran.payment?.ToList() ?? new List<auditfileCompanyLocationCashregisterCashtransactionPayment>();
                paymentList.Add(new auditfileCompanyLocationCashregisterCashtransactionPayment()
                {
                    paymentType = "12008",
                    paidAmnt = saftTran.DepositOnEmptiesSum,
                    empID = saftTran.DocumentUserId,
                    exchRt = 0,
                    paymentRefID = null
                });
                // The array is rebuilt with the deposit entry appended last.
                tran.payment = paymentList.ToArray();
            }

        }

        #endregion CashTransaction

        #region Closings

        /// <summary>
        /// Emits one DrawerClose event per closing, ordered by the closing's book date, each with
        /// its Z report attached.
        /// </summary>
        private static List<auditfileCompanyLocationCashregisterEvent> MapClosingEvents(SaftDocument saftDocument, TimeZoneInfo timeZoneInfo)
        {
            List<auditfileCompanyLocationCashregisterEvent> closingEvents = new List<auditfileCompanyLocationCashregisterEvent>();

            // The dictionary key is the closing identifier that keys every per-closing aggregate
            // used by MapEventReport.
            foreach (var ce in saftDocument.ClosingsEvents.OrderBy(kvp => kvp.Value.BookDate))
            {
                string closingIdentifier = ce.Key;
                SaftClosingEvent doc = ce.Value;

                // eventID and transID both carry the closing document's GUID. Date and time are
                // the book date converted to the constructor's time zone, which throws if that
                // zone id is unknown on the system. The text is "Closing: " followed by the
                // closing identifier.
                auditfileCompanyLocationCashregisterEvent ev = new auditfileCompanyLocationCashregisterEvent
                {
                    eventID = doc.DocumentGuid.ToString(),
                    eventType = LogEntryType.DrawerClose.ToString(),
                    transID = doc.DocumentGuid.ToString(),
                    empID = doc.UserId,
                    eventDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(doc.BookDate, timeZoneInfo.Id).DateTime,
                    eventTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(doc.BookDate, timeZoneInfo.Id).DateTime,
                    eventText = $"Closing: {ce.Key}",
                    eventReport = MapEventReport(saftDocument, timeZoneInfo, doc, closingIdentifier),
                };
                // Events are added in the sorted book date order.
                closingEvents.Add(ev);
            }

            return closingEvents;
        }

        /// <summary>
        /// Builds the Z report for one closing. Correction and credit memo sections are fixed zero
        /// placeholders, while most counts and amounts are filtered to this closing identifier.
        /// Drawer openings, price inquiries and receipt copies come from all audit log entries, so
        /// every closing's report carries the same values for those.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReport MapEventReport(SaftDocument saftDocument, TimeZoneInfo timeZoneInfo, SaftClosingEvent doc, string closingIdentifier)
        {
            var eventReport = new auditfileCompanyLocationCashregisterEventEventReport()
            {
                reportID = closingIdentifier,
                reportType = Reporttypestring.Zreport,
                companyName = doc.CompanyName,
                companyIdent = doc.CompanyIdentification,
                reportDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(doc.BookDate, timeZoneInfo.Id).DateTime,
                reportTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(doc.BookDate, timeZoneInfo.Id).DateTime,
                registerID = TrustedFiscalModuleBase.GetUniqueCashRegisterId(doc.StoreNumber, doc.TerminalNumber, '/'),

                reportCreditMemos = new auditfileCompanyLocationCashregisterEventEventReportReportCreditMemos()
                {
                    creditMemosAmnt = 0,
                    creditMemosNum = "0"
                },

                reportOtherCorrs = new auditfileCompanyLocationCashregisterEventEventReportReportOtherCorr[] {
                    new auditfileCompanyLocationCashregisterEventEventReportReportOtherCorr()
                    {
                        // Placeholder correction entry with zero amount, type "NONE" and count
                        // "0".
                        otherCorrAmnt = 0,
                        otherCorrType = "NONE",
                        otherCorrNum = "0"
                    }
                },

                reportCorrLines = new auditfileCompanyLocationCashregisterEventEventReportReportCorrLine[] {
                    new auditfileCompanyLocationCashregisterEventEventReportReportCorrLine()
                    {
                        // Placeholder correction line, filled the same way as the other correction
                        // entry.
                        corrLineAmnt = 0,
                        corrLineNum = "0",
                        corrLineType = "NONE"
                    }
                },
            };

            // Each section below is computed independently from the document; their order does not
            // affect the results.
            eventReport.reportTotalCashSales = MapTotalCashSales(saftDocument, closingIdentifier);
            eventReport.reportArtGroups = MapReportArtGroups(saftDocument, closingIdentifier);
            eventReport.reportEmpArtGroups = MapReportEmpArtGroups(saftDocument, closingIdentifier);
            eventReport.reportPayments = MapReportPayments(saftDocument, closingIdentifier);
            eventReport.reportEmpPayments = MapReportEmpPayments(saftDocument, closingIdentifier);
            eventReport.reportCashSalesVat = MapReportCashSalesVat(saftDocument, closingIdentifier);
            eventReport.reportCreditSales = MapReportCreditSales(saftDocument, closingIdentifier);
            eventReport.reportOpeningChangeFloat = GetOpeningChangeFloat(saftDocument, closingIdentifier);
            eventReport.reportEmpOpeningChangeFloats = MapEmpOpeningChangeFloats(saftDocument, closingIdentifier);
            // Counts are written as strings using the invariant culture.
            eventReport.reportReceiptNum = GetReportReceiptNum(saftDocument, closingIdentifier).ToString(CultureInfo.InvariantCulture);
            eventReport.reportReceiptDeliveryNum = GetReportElementCount(saftDocument, closingIdentifier, SaftReportElementTypesEnum.DeliveryNote).ToString(CultureInfo.InvariantCulture);
            eventReport.reportReceiptDeliveryAmnt = GetReportElementAmount(saftDocument, closingIdentifier, SaftReportElementTypesEnum.DeliveryNote);
            eventReport.reportReturnNum = GetReportElementCount(saftDocument, closingIdentifier, SaftReportElementTypesEnum.Return).ToString(CultureInfo.InvariantCulture);
            eventReport.reportReturnAmnt = GetReportElementAmount(saftDocument, closingIdentifier, SaftReportElementTypesEnum.Return);
            eventReport.reportDiscountNum = GetReportElementCount(saftDocument, closingIdentifier, SaftReportElementTypesEnum.Discount).ToString(CultureInfo.InvariantCulture);
            eventReport.reportDiscountAmnt = GetReportElementAmount(saftDocument, closingIdentifier, SaftReportElementTypesEnum.Discount);
            eventReport.reportReceiptProformaNum = GetReportElementCount(saftDocument, closingIdentifier, SaftReportElementTypesEnum.Proforma).ToString(CultureInfo.InvariantCulture);
            eventReport.reportReceiptProformaAmnt = GetReportElementAmount(saftDocument, closingIdentifier, SaftReportElementTypesEnum.Proforma);
            eventReport.reportVoidTransNum = GetReportElementCount(saftDocument, closingIdentifier, SaftReportElementTypesEnum.Cancellation).ToString(CultureInfo.InvariantCulture);
            eventReport.reportVoidTransAmnt = GetReportElementAmount(saftDocument, closingIdentifier, SaftReportElementTypesEnum.Cancellation);
            // Drawer openings are counted over every audit log entry of the document, not only
            // those of this closing.
            eventReport.reportOpenCashBoxNum = GetAuditLogCount(saftDocument, LogEntryType.DrawerOpen).ToString(CultureInfo.InvariantCulture);
            // Price inquiries likewise cover the whole document and fall back to a "NONE"
            // placeholder.
            eventReport.reportPriceInquiries = MapReportPriceInquiries(saftDocument);
            eventReport.reportReceiptCopyNum = GetAuditLogCount(saftDocument, LogEntryType.DocumentCopy).ToString(CultureInfo.InvariantCulture);
            eventReport.reportReceiptCopyAmnt = GetAuditLogAmount(saftDocument, LogEntryType.DocumentCopy);
            // Pay-ins, pay-outs and credit sales can be null, which omits those elements; tips
            // default to zero.
            eventReport.reportPayIns = MapPayIns(saftDocument, closingIdentifier);
            eventReport.reportPayOuts = MapPayOuts(saftDocument, closingIdentifier);
            eventReport.reportTip = MapTips(saftDocument, closingIdentifier);
            eventReport.reportTrainingAmnt = GetReportElementAmount(saftDocument, closingIdentifier, SaftReportElementTypesEnum.Training);
            eventReport.reportTrainingNum = GetReportElementCount(saftDocument, closingIdentifier, SaftReportElementTypesEnum.Training).ToString(CultureInfo.InvariantCulture);
            // GrandTotalSales is read by indexer for this closing, so it must hold an entry for
            // every closing; null totals become 0 before rounding to two decimals.
            eventReport.reportGrandTotalReturn = Math.Round(saftDocument.GrandTotalSales[closingIdentifier].Returns.GetValueOrDefault(), 2);
            eventReport.reportGrandTotalSales = Math.Round(saftDocument.GrandTotalSales[closingIdentifier].Sales.GetValueOrDefault(), 2);
            eventReport.reportGrandTotalSalesNet = Math.Round(saftDocument.GrandTotalSales[closingIdentifier].SalesNet.GetValueOrDefault(), 2);

            return eventReport;
        }

        /// <summary>
        /// Groups this closing's item group entries of cash document types by group id, summing
        /// gross amounts rounded per entry: entries of 1.005 and 2.004 give 1.00 plus 2.00, so 3.00
        /// with a count of 2.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportArtGroup[] MapReportArtGroups(SaftDocument saftDocument, string closingIdentifier)
        {
            var reportArtGroups = new List<auditfileCompanyLocationCashregisterEventEventReportReportArtGroup>();
            var itemGroups = saftDocument.ItemGroups;
            if (itemGroups.ContainsKey(closingIdentifier))
            {
                reportArtGroups.AddRange(itemGroups[closingIdentifier].Where(ig => _cashDocumentTypes.Contains(ig.DocumentType)).GroupBy(ig => ig.ItemGroupId).Select(itg =>
               new auditfileCompanyLocationCashregisterEventEventReportReportArtGroup()
               {
                   artGroupID = itg.Key,
                   artGroupAmnt = itg.Sum(i => Math.Round(i.GrossAmount, 2)),
                   artGroupNum = itg.Count()
               }));
            }

            // When the closing has report elements, a "00" group is added for deposits on empties
            // even if no such element exists, giving amount 0 and count 0.
            var reportElements = saftDocument.ReportElements;
            if (reportElements.ContainsKey(closingIdentifier))
            {
                // Only deposit elements with a value are taken, so Value.Value in the sum below
                // always has something to read.
                var grouppedReportElements = reportElements[closingIdentifier].Where(re => _cashDocumentTypes.Contains(re.DocumentType)
            && re.ElementType == SaftReportElementTypesEnum.DepositOnEmpties && re.Value != null);
                reportArtGroups.Add(new auditfileCompanyLocationCashregisterEventEventReportReportArtGroup()
                {
                    artGroupID = "00",
                    artGroupAmnt = grouppedReportElements.Sum(d => Math.Round(d.Value.Value, 2)),
                    artGroupNum = grouppedReportElements.Count()
                });
            }

            // If neither source produced anything, a single zero "00" group keeps the section
            // non-empty.
            if (reportArtGroups.Count == 0)
            {
                reportArtGroups.Add(new auditfileCompanyLocationCashregisterEventEventReportReportArtGroup()
                {
                    artGroupID = "00",
                    artGroupAmnt = 0,
                    artGroupNum = 0
                });
            }

            return reportArtGroups.ToArray();
        }

        /// <summary>
        /// Same aggregation as MapReportArtGroups, split by employee: item groups are grouped by
        /// group id and document user, and deposits on empties are grouped per user under group
        /// "00". Entries with a blank user are left out of both.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportEmpArtGroup[] MapReportEmpArtGroups(SaftDocument saftDocument, string closingIdentifier)
        {
            var reportEmpArtGroups = new List<auditfileCompanyLocationCashregisterEventEventReportReportEmpArtGroup>();
            var itemGroups = saftDocument.ItemGroups;
            if (itemGroups.ContainsKey(closingIdentifier))
            {
                reportEmpArtGroups.AddRange(itemGroups[closingIdentifier].Where(ig => _cashDocumentTypes.Contains(ig.DocumentType) && !string.IsNullOrWhiteSpace(ig.DocumentUserId)).GroupBy(ig => new { ig.ItemGroupId, ig.DocumentUserId }).Select(itg =>
                 new auditfileCompanyLocationCashregisterEventEventReportReportEmpArtGroup()
                 {
                     artGroupID = itg.Key.ItemGroupId,
                     empID = itg.Key.DocumentUserId,
                     artGroupAmnt = itg.Sum(i => Math.Round(i.GrossAmount, 2)),
                     artGroupNum = itg.Count()
                 }));
            }

            // Unlike MapReportArtGroups, deposit entries appear here only for users who actually
            // have deposit elements.
            var reportElements = saftDocument.ReportElements;
            if (reportElements.ContainsKey(closingIdentifier))
            {
                reportEmpArtGroups.AddRange(reportElements[closingIdentifier].Where(re => _cashDocumentTypes.Contains(re.DocumentType)
                && re.ElementType == SaftReportElementTypesEnum.DepositOnEmpties && re.Value != null
                && !string.IsNullOrWhiteSpace(re.UserId)).GroupBy(re => re.UserId).Select(re =>
                   new auditfileCompanyLocationCashregisterEventEventReportReportEmpArtGroup
                   {
                       artGroupID = "00",
                       empID = re.Key,
                       artGroupAmnt = re.Sum(d => Math.Round(d.Value.Value, 2)),
                       artGroupNum = re.Count()
                   }));
            }

            // The fallback uses the key of the first Users entry; with no users at all it gets the
            // key of a default pair.
            if (reportEmpArtGroups.Count == 0)
            {
                reportEmpArtGroups.Add(new auditfileCompanyLocationCashregisterEventEventReportReportEmpArtGroup()
                {
                    artGroupID = "00",
                    empID = saftDocument.Users.FirstOrDefault().Key,
                    artGroupAmnt = 0,
                    artGroupNum = 0
                });
            }

            return reportEmpArtGroups.ToArray();
        }

        /// <summary>
        /// Totals payments by type for this closing's CashSale and CashSaleAndReturn documents;
        /// credit sales, returns and pay-ins or pay-outs are not included.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportPayment[] MapReportPayments(SaftDocument saftDocument, string closingIdentifier)
        {
            List<auditfileCompanyLocationCashregisterEventEventReportReportPayment> payments = new List<auditfileCompanyLocationCashregisterEventEventReportReportPayment>();
            // Collects the qualifying document GUIDs into a set so the payment dictionary can be
            // filtered by key.
            var documentGuids = new HashSet<Guid>(saftDocument.CashTransactions.Values.Where(ct => ct.ClosingIdentifier == closingIdentifier && _cashDocumentTypes.Contains(ct.DocumentType) && (MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CashSale || MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CashSaleAndReturn)).Select(ct => ct.DocumentGuid));

            // Payment types are grouped by name, with null becoming "Other" as in MapPayments;
            // amounts are rounded per payment before summing.
            payments.AddRange(saftDocument.CashTransactionsPayments.Where(kvp => documentGuids.Contains(kvp.Key)).SelectMany(pl => pl.Value).GroupBy(p => p.PaymentType == null ? "Other" : p.PaymentType.ToString()).Select(pg => new auditfileCompanyLocationCashregisterEventEventReportReportPayment()
            {
                paymentType = pg.Key,
                paymentAmnt = pg.Sum(p => Math.Round(p.Amount, 2)),
                paymentNum = pg.Count().ToString(CultureInfo.InvariantCulture)
            }));

            // With no qualifying payments, a zero "Cash" entry keeps the section non-empty.
            if (payments.Count == 0)
            {
                payments.Add(new auditfileCompanyLocationCashregisterEventEventReportReportPayment()
                {
                    paymentType = "Cash",
                    paymentAmnt = 0,
                    paymentNum = "0"
                });
            }

            return payments.ToArray();
        }

        /// <summary>
        /// Same document selection as MapReportPayments, with payments additionally split by the
        /// payment's own DocumentUserId; payments with a blank user are excluded.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportEmpPayment[] MapReportEmpPayments(SaftDocument saftDocument, string closingIdentifier)
        {
            List<auditfileCompanyLocationCashregisterEventEventReportReportEmpPayment> payments = new List<auditfileCompanyLocationCashregisterEventEventReportReportEmpPayment>();
            var documentGuids = new HashSet<Guid>(saftDocument.CashTransactions.Values.Where(ct => ct.ClosingIdentifier == closingIdentifier && _cashDocumentTypes.Contains(ct.DocumentType) && (MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CashSale || MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CashSaleAndReturn)).Select(ct => ct.DocumentGuid));

            payments.AddRange(saftDocument.CashTransactionsPayments.Where(kvp => documentGuids.Contains(kvp.Key)).SelectMany(pl => pl.Value).Where(p => !string.IsNullOrWhiteSpace(p.DocumentUserId)).GroupBy(p => new { PaymentType = (p.PaymentType == null) ? "Other" : p.PaymentType.ToString(), p.DocumentUserId }).Select(pg => new auditfileCompanyLocationCashregisterEventEventReportReportEmpPayment()
            {
                paymentType = pg.Key.PaymentType,
                empID = pg.Key.DocumentUserId,
                paymentAmnt = pg.Sum(p => Math.Round(p.Amount, 2)),
                paymentNum = pg.Count().ToString(CultureInfo.InvariantCulture)
            }));

            // The fallback employee is the key of the first Users entry, as in
            // MapReportEmpArtGroups.
            if (payments.Count == 0)
            {
                payments.Add(new auditfileCompanyLocationCashregisterEventEventReportReportEmpPayment()
                {
                    paymentType = "Cash",
                    empID = saftDocument.Users.FirstOrDefault().Key,
                    paymentAmnt = 0,
                    paymentNum = "0"
                });
            }

            return payments.ToArray();
        }

        /// <summary>
        /// Totals VAT per VAT identification over this closing's CashSale and CashSaleAndReturn
        /// documents, reading the same VAT dictionary that MapCashTransactions chooses by the
        /// country flag.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat[] MapReportCashSalesVat(SaftDocument saftDocument, string closingIdentifier)
        {
            bool convertLines = FiscalCountryPropertiesBase<DenmarkFiscalisationRequiredAttribute>.GetFiscalCountryProperties(FiscalCountry.Denmark).NetValuePositionCalculation;
            var vatLines = saftDocument.NoNetValuePositionsCashTransactionsVat;
            if (convertLines)
            {
                vatLines = saftDocument.NetValuePossitionsCashTransactionsVat;
            }

            var cashSalesVats = new List<auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat>();
            var documentGuids = new HashSet<Guid>(saftDocument.CashTransactions.Values.Where(ct => ct.ClosingIdentifier == closingIdentifier && _cashDocumentTypes.Contains(ct.DocumentType) && (MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CashSale || MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CashSaleAndReturn)).Select(ct => ct.DocumentGuid));
            // vatPerc is taken from the first entry of each group; tax and base amounts are summed
            // after per-entry rounding to two decimals.
            cashSalesVats.AddRange(vatLines.Where(kvp => documentGuids.Contains(kvp.Key)).SelectMany(vl => vl.Value).GroupBy(v => v.VatIdentification).Select(vg => new auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat()
            {
                vatCode = vg.Key.ToString(CultureInfo.InvariantCulture),
                vatAmnt = vg.Sum(v => Math.Round(v.TaxValue, 2)),
                cashSaleAmnt = vg.Sum(v => Math.Round(v.NetValue, 2)),
                vatPerc = vg.First().VatPercent
            }));

            // The fallback entry has zero amounts and no vat code.
            if (cashSalesVats.Count == 0)
            {
                cashSalesVats.Add(new auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat
                {
                    vatPerc = 0,
                    cashSaleAmnt = 0,
                    vatAmnt = 0
                });
            }

            return cashSalesVats.ToArray();
        }

        /// <summary>
        /// Returns null when this closing has no CreditSale documents; CreditSaleAndReturn
        /// documents are not counted here.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportCreditSales MapReportCreditSales(SaftDocument saftDocument, string closingIdentifier)
        {
            var cashTransactions = saftDocument.CashTransactions.Values.Where(ct => ct.ClosingIdentifier == closingIdentifier
                     && _cashDocumentTypes.Contains(ct.DocumentType) && (MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CreditSale));
            if (!cashTransactions.Any())
            {
                return null;
            }

            // The amount is the sum of net totals rounded per document, and the count is the
            // number of documents.
            auditfileCompanyLocationCashregisterEventEventReportReportCreditSales reportCreditSales = new auditfileCompanyLocationCashregisterEventEventReportReportCreditSales()
            {
                creditSalesAmnt = cashTransactions.Sum(cs => Math.Round(cs.TotalNetAmount, 2)),
                creditSalesNum = cashTransactions.Count().ToString(CultureInfo.InvariantCulture)
            };

            return reportCreditSales;
        }

        /// <summary>
        /// Sums the rounded gross values of the lines of this closing's sale and return documents:
        /// item lines count only when their debit/credit code is C, and every non-item line counts
        /// in full.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportTotalCashSales MapTotalCashSales(SaftDocument saftDocument, string closingIdentifier)
        {
            // The five accepted types cover both cash and credit sales, with or without returns.
            var documentGuids = new HashSet<Guid>(saftDocument.CashTransactions.Values.Where(ct => ct.ClosingIdentifier == closingIdentifier
                     && _cashDocumentTypes.Contains(ct.DocumentType) &&
                     (MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CashSale
                     || MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CreditSale
                     || MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.ReturnProducts
                     || MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CashSaleAndReturn
                     || MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CreditSaleAndReturn)).Select(ct => ct.DocumentGuid));

            decimal amount = 0;
            // For a Receipt, item lines of 10.00 and -3.00 give 10.00 for debitLines, because the
            // negative line is rotated to D by GetDebitCreditCode; booking, text, subtotal and
            // total lines all add their rounded gross to creditLines.
            foreach (var (tranType, debitLines, creditLines) in from ctl in saftDocument.CashTransactionLines
                                                                where documentGuids.Contains(ctl.Key)
                                                                let tranType = saftDocument.CashTransactions[ctl.Key].DocumentType
                                                                let debitLines = ctl.Value.Where(
                                                                    l => l.Type.In(DocumentPositionType.Item, DocumentPositionType.ItemByDateAndWeek) &&
                                                                         GetDebitCreditCode(tranType, l.GrossValue >= 0) == Debitcredittype.C)
                                                                    .Sum(l => Math.Round(l.GrossValue, 2))
                                                                let creditLines = ctl.Value.Where(l => l.Type.In(DocumentPositionType.Item,
                                                                        DocumentPositionType.ItemByDateAndWeek) == false)
                                                                    .Sum(l => Math.Round(l.GrossValue, 2))
                                                                select (tranType, debitLines, creditLines))
            {
                // Both partial sums of every document are added into one running total.
                amount += debitLines;
                amount += creditLines;
            }

            auditfileCompanyLocationCashregisterEventEventReportReportTotalCashSales reportTotalCashSales = new auditfileCompanyLocationCashregisterEventEventReportReportTotalCashSales
            {
                totalCashSaleAmnt = amount
            };

            return reportTotalCashSales;
        }

        /// <summary>
        /// Sum over nullable values ignores nulls, so elements without a value add nothing and a
        /// closing without OpeningBalance elements yields 0.
        /// </summary>
        private static decimal GetOpeningChangeFloat(SaftDocument saftDocument, string closingIdentifier)
        {
            if (!saftDocument.ReportElements.ContainsKey(closingIdentifier))
            {
                return 0;
            }

            return saftDocument.ReportElements[closingIdentifier].Where(re => re.ElementType == SaftReportElementTypesEnum.OpeningBalance).Sum(re => re.Value).GetValueOrDefault();
        }

        /// <summary>
        /// Returns null when the closing has no report elements, and an empty array when it has
        /// elements but no OpeningBalance entries; otherwise one entry per user id with that user's
        /// total.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportEmpOpeningChangeFloat[] MapEmpOpeningChangeFloats(SaftDocument saftDocument, string closingIdentifier)
        {
            if (!saftDocument.ReportElements.ContainsKey(closingIdentifier))
            {
                return null;
            }

            var empOpeningChangeFloats = saftDocument.ReportElements[closingIdentifier].Where(re => re.ElementType == SaftReportElementTypesEnum.OpeningBalance).GroupBy(re => re.UserId).Select(gr => new auditfileCompanyLocationCashregisterEventEventReportReportEmpOpeningChangeFloat()
            {
                empID = gr.Key,
                openingChangeFloatAmnt = gr.Sum(re => re.Value.GetValueOrDefault())
            }).ToArray();

            return empOpeningChangeFloats;
        }

        /// <summary>
        /// Counts only CashSale and CashSaleAndReturn documents of this closing, the same selection
        /// used for the payment and VAT sections.
        /// </summary>
        private static int GetReportReceiptNum(SaftDocument saftDocument, string closingIdentifier)
        {
            return saftDocument.CashTransactions.Values.Where(ct => ct.ClosingIdentifier == closingIdentifier
                             && _cashDocumentTypes.Contains(ct.DocumentType) && (MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CashSale
                             || MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.CashSaleAndReturn)).Count();
        }

        /// <summary>
        /// Elements are counted regardless of whether they carry a value.
        /// </summary>
        private static int GetReportElementCount(SaftDocument saftDocument, string closingIdentifier, SaftReportElementTypesEnum reportElementType)
        {
            if (!saftDocument.ReportElements.ContainsKey(closingIdentifier))
            {
                return 0;
            }

            return saftDocument.ReportElements[closingIdentifier].Where(re => re.ElementType == reportElementType).Count();
        }

        /// <summary>
        /// Elements without a value count as 0, and a closing with no report elements yields 0.
        /// </summary>
        private static decimal GetReportElementAmount(SaftDocument saftDocument, string closingIdentifier, SaftReportElementTypesEnum reportElementType)
        {
            if (!saftDocument.ReportElements.ContainsKey(closingIdentifier))
            {
                return 0;
            }

            return saftDocument.ReportElements[closingIdentifier].Where(re => re.ElementType == reportElementType).Sum(re => re.Value.GetValueOrDefault());
        }

        /// <summary>
        /// Counts across every audit log entry of the document; there is no closing filter.
        /// </summary>
        private static int GetAuditLogCount(SaftDocument saftDocument, LogEntryType logEntryType)
        {
            return saftDocument.AuditLogEntries.Where(ale => ale.LogEntryType == logEntryType).Count();
        }

        /// <summary>
        /// Missing amounts count as 0.
        /// </summary>
        private static decimal GetAuditLogAmount(SaftDocument saftDocument, LogEntryType logEntryType)
        {
            return saftDocument.AuditLogEntries.Where(ale => ale.LogEntryType == logEntryType).Sum(ale => ale.Amount.GetValueOrDefault());
        }

        /// <summary>
        /// Price checks across the whole document are grouped by Identifier, with amounts summed
        /// unrounded and counts written with the current culture.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry[] MapReportPriceInquiries(SaftDocument saftDocument)
        {
            var priceInquiries = saftDocument.AuditLogEntries.Where(ale => ale.LogEntryType == LogEntryType.PriceCheck).GroupBy(ale => ale.Identifier)
                .Select(aleg => new auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry()
                {
                    priceInquiryGroup = aleg.Key,
                    priceInquiryAmnt = aleg.Sum(ale => ale.Amount.GetValueOrDefault()),
                    priceInquiryNum = aleg.Count().ToString()
                })
                .ToArray();

            // An empty result is replaced by one "NONE" entry with zero values.
            if (priceInquiries == null || priceInquiries.Length == 0)
            {
                priceInquiries = new auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry[] {
                    new auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry()
                    {
                        priceInquiryGroup = "NONE",
                        priceInquiryAmnt = 0,
                        priceInquiryNum = "0"
                    }
                };
            }

            return priceInquiries;
        }

        /// <summary>
        /// Totals PayIn booking lines of this closing's InPayment documents, grouped by the value
        /// of Identifier.IsNullOrEmpty("PAYIN").
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportPayIn[] MapPayIns(SaftDocument saftDocument, string closingIdentifier)
        {
            var documentGuids = new HashSet<Guid>(saftDocument.CashTransactions.Values.Where(ct => ct.ClosingIdentifier == closingIdentifier
                     && _cashDocumentTypes.Contains(ct.DocumentType)
                     && MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.InPayment).Select(ct => ct.DocumentGuid));

            auditfileCompanyLocationCashregisterEventEventReportReportPayIn[] payIns = saftDocument.CashTransactionLines.Where(kvp => documentGuids.Contains(kvp.Key))
                .SelectMany(kvp => kvp.Value.Where(p => p.Type == DocumentPositionType.Booking && p.BusinessTransactionType == BusinessTransactionType.PayIn))
                .GroupBy(p => p.Identifier.IsNullOrEmpty("PAYIN")).Select(pg => new auditfileCompanyLocationCashregisterEventEventReportReportPayIn()
                {
                    payInType = pg.Key,
                    payInAmnt = pg.Sum(p => Math.Round(p.GrossValue, 2)),
                    payInNum = pg.Count().ToString(CultureInfo.InvariantCulture)
                }).ToArray();

            // An empty result becomes null, so the element is omitted instead of carrying a
            // placeholder.
            if (payIns != null && payIns.Length == 0)
            {
                payIns = null;
            }

            return payIns;
        }

        /// <summary>
        /// Mirror of MapPayIns for PayOut booking lines of OutPayment documents, grouped by the
        /// value of Identifier.IsNullOrEmpty("PAYOUT").
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportPayOut[] MapPayOuts(SaftDocument saftDocument, string closingIdentifier)
        {
            var documentGuids = new HashSet<Guid>(saftDocument.CashTransactions.Values.Where(ct => ct.ClosingIdentifier == closingIdentifier
                     && _cashDocumentTypes.Contains(ct.DocumentType)
                     && MapCashTransactionType(ct) == DenmarkSaftCashTransactionTypesEnum.OutPayment).Select(ct => ct.DocumentGuid));

            auditfileCompanyLocationCashregisterEventEventReportReportPayOut[] payOuts = saftDocument.CashTransactionLines.Where(kvp => documentGuids.Contains(kvp.Key))
                .SelectMany(kvp => kvp.Value.Where(p => p.Type == DocumentPositionType.Booking && p.BusinessTransactionType == BusinessTransactionType.PayOut))
                .GroupBy(p => p.Identifier.IsNullOrEmpty("PAYOUT")).Select(pg => new auditfileCompanyLocationCashregisterEventEventReportReportPayOut()
                {
                    payOutType = pg.Key,
                    payOutAmnt = pg.Sum(p => Math.Round(p.GrossValue, 2)),
                    payOutNum = pg.Count().ToString(CultureInfo.InvariantCulture)
                }).ToArray();

            // An empty result becomes null here too.
            if (payOuts != null && payOuts.Length == 0)
            {
                payOuts = null;
            }

            return payOuts;
        }

        /// <summary>
        /// Counts Tip and CompanyTip elements together: tips of 2.505 and 1.00 round to 2.50 and
        /// 1.00, giving 3.50 with a count of "2".
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportTip MapTips(SaftDocument saftDocument, string closingIdentifier)
        {
            // Starts from zero values, which are returned unchanged when the closing has no report
            // elements.
            var tip = new auditfileCompanyLocationCashregisterEventEventReportReportTip() { tipAmnt = 0, tipNum = "0" };
            if (!saftDocument.ReportElements.ContainsKey(closingIdentifier))
            {
                return tip;
            }

            var reportElements = saftDocument.ReportElements[closingIdentifier].Where(re => re.ElementType == SaftReportElementTypesEnum.Tip || re.ElementType == SaftReportElementTypesEnum.CompanyTip);
            int tipNum = 0;
            decimal tipAmnt = 0;
            foreach (var reportElement in reportElements)
            {
                tipNum++;
                tipAmnt += Math.Round(reportElement.Value.GetValueOrDefault(), 2);
            }

            tip.tipNum = tipNum.ToString(CultureInfo.InvariantCulture);
            tip.tipAmnt = tipAmnt;
            return tip;
        }
        #endregion Closings

        #region helpers

        /// <summary>
        /// Returns null for a null address; otherwise a one-element array of the requested
        /// generated address type, whose country comes from the alpha-3 code and becomes DK when
        /// that code cannot be converted.
        /// </summary>
        private static TAddress[] MapAdress<TAddress>(SaftAddress address) where TAddress : class, ISaftAddress, new()
        {
            if (address == null)
            {
                return null;
            }

            TAddress addressType = new TAddress
            {
                streetname = address.Street,
                number = address.StreetNumber,
                postalCode = address.PostalCode,
                city = address.City,
                countrySpecified = true
            };

            // The success flag is ignored, because a failed conversion leaves countryCode null and
            // the next line supplies the default.
            TryGetCountryCodeIso(address.CountryCode, out Countrycode? countryCode);
            addressType.country = countryCode ?? Countrycode.DK;

            TAddress[] items = new TAddress[] { addressType };

            return items;
        }

        /// <summary>
        /// Picks the Danish transaction type from the document type and its position counts.
        /// Payments in and out map directly, and proforma documents map to Other. Receipts whose
        /// positions are all returns become ReturnProducts. Other receipts are cash or credit
        /// sales, with the AndReturn variant when some positions are returns.
        /// </summary>
        private static DenmarkSaftCashTransactionTypesEnum MapCashTransactionType(SaftCashTransaction saftTran)
        {
            int positionsCount = saftTran.ItemPositionsCount;
            int returnPositionsCount = saftTran.ReturnPositionsCount;
            bool hasCreditSale = saftTran.HasCreditSale;

            switch (saftTran.DocumentType)
            {
                case DocumentType.ReceiptPayment:
                case DocumentType.NonRefundableChit:
                    return DenmarkSaftCashTransactionTypesEnum.InPayment;

                case DocumentType.BillPayment:
                    return DenmarkSaftCashTransactionTypesEnum.OutPayment;

                case DocumentType.CashReceipt:
                case DocumentType.Receipt:
                    {
                        // With 3 item positions and 3 returns the receipt is ReturnProducts
                        // whatever its credit flag; with 0 and 0 the non-zero test fails, so it
                        // becomes a plain cash or credit sale.
                        if (positionsCount == returnPositionsCount && returnPositionsCount != 0)
                        {
                            return DenmarkSaftCashTransactionTypesEnum.ReturnProducts;
                        }
                        else
                        {
                            if (!hasCreditSale)
                            {
                                // With 3 positions, 1 return and no credit sale the result is
                                // CashSaleAndReturn.
                                if (returnPositionsCount != 0)
                                {
                                    return DenmarkSaftCashTransactionTypesEnum.CashSaleAndReturn;
                                }

                                return DenmarkSaftCashTransactionTypesEnum.CashSale;
                            }
                            else
                            {
                                if (returnPositionsCount != 0)
                                {
                                    return DenmarkSaftCashTransactionTypesEnum.CreditSaleAndReturn;
                                }

                                return DenmarkSaftCashTransactionTypesEnum.CreditSale;
                            }
                        }
                    }

                case DocumentType.ProForma:
                case DocumentType.MasterProforma:
                    return DenmarkSaftCashTransactionTypesEnum.Other;
            }

            // Any other document type throws; within this class it is reached only with types from
            // _cashDocumentTypes, and all seven are handled above.
            throw new NotImplementedException($"Document Type {saftTran.DocumentType} is not supported for {nameof(DenmarkSaftCashTransactionTypesEnum)}");
        }

        /// <summary>
        /// Translates each Danish transaction type to the CashTransactionType member of the same
        /// name and returns its name; members not listed throw NotSupportedException.
        /// </summary>
        private static string MapCashTransactionTypeToString(DenmarkSaftCashTransactionTypesEnum cashTransactionType)
        {
            switch (cashTransactionType)
            {
                case DenmarkSaftCashTransactionTypesEnum.CashSale:
                    return CashTransactionType.CashSale.ToString();

                case DenmarkSaftCashTransactionTypesEnum.CreditSale:
                    return CashTransactionType.CreditSale.ToString();

                case DenmarkSaftCashTransactionTypesEnum.Purchase:
                    return CashTransactionType.Purchase.ToString();

                case DenmarkSaftCashTransactionTypesEnum.Payment:
                    return CashTransactionType.Payment.ToString();

                case DenmarkSaftCashTransactionTypesEnum.ReceivingPayment:
                    return CashTransactionType.ReceivingPayment.ToString();

                case DenmarkSaftCashTransactionTypesEnum.ReturnPayment:
                    return CashTransactionType.ReturnPayment.ToString();

                case DenmarkSaftCashTransactionTypesEnum.CashDeclaration:
                    return CashTransactionType.CashDeclaration.ToString();

                case DenmarkSaftCashTransactionTypesEnum.CashDifference:
                    return CashTransactionType.CashDifference.ToString();

                case DenmarkSaftCashTransactionTypesEnum.Correction:
                    return CashTransactionType.Correction.ToString();

                case DenmarkSaftCashTransactionTypesEnum.OutPayment:
                    return CashTransactionType.OutPayment.ToString();

                case DenmarkSaftCashTransactionTypesEnum.InPayment:
                    return CashTransactionType.InPayment.ToString();

                case DenmarkSaftCashTransactionTypesEnum.TradeInExchange:
                    return CashTransactionType.TradeInExchange.ToString();

                case DenmarkSaftCashTransactionTypesEnum.ReturnProducts:
                    return CashTransactionType.ReturnProducts.ToString();

                case DenmarkSaftCashTransactionTypesEnum.InventoryStock:
                    return CashTransactionType.InventoryStock.ToString();

                case DenmarkSaftCashTransactionTypesEnum.CashAndCreditSale:
                    return CashTransactionType.CashAndCreditSale.ToString();

                case DenmarkSaftCashTransactionTypesEnum.CashSaleAndReturn:
                    return CashTransactionType.CashSaleAndReturn.ToString();

                case DenmarkSaftCashTransactionTypesEnum.CreditSaleAndReturn:
                    return CashTransactionType.CreditSaleAndReturn.ToString();

                case DenmarkSaftCashTransactionTypesEnum.Other:
                    return CashTransactionType.Other.ToString();

                default:
                    throw new NotSupportedException($"Cash transaction type {cashTransactionType} is not supported for Denmark");
            }
        }

        /// <summary>
        /// Only Customer and Supplier are mapped; any other value throws and stops the customer
        /// export.
        /// </summary>
        private static Custsuptype MapCustomerType(SaftCustomerTypesEnum saftCustomerType)
        {
            switch (saftCustomerType)
            {
                case SaftCustomerTypesEnum.Customer:
                    return Custsuptype.Customer;

                case SaftCustomerTypesEnum.Supplier:
                    return Custsuptype.Supplier;
            }

            throw new NotImplementedException($"Customer Type {saftCustomerType} is not supported");
        }

        /// <summary>
        /// A null or empty code throws ArgumentNullException. Parsing is case-sensitive, and
        /// Enum.TryParse also accepts numeric strings. An unknown name throws
        /// NotSupportedException.
        /// </summary>
        private static Currencycode GetCurrencyCode(string currencyIsoCode)
        {
            if (string.IsNullOrEmpty(currencyIsoCode))
            {
                throw new ArgumentNullException(nameof(currencyIsoCode));
            }

            if (Enum.TryParse(currencyIsoCode, out Currencycode result))
            {
                return result;
            }
            else
            {
                throw new NotSupportedException("Currency code '" + currencyIsoCode + "' not supported.");
            }
        }

        /// <summary>
        /// Converts the fiscal country to its alpha-2 code and parses it as a Countrycode name;
        /// Enum.Parse throws if no member has that name.
        /// </summary>
        public static Countrycode GetCountryCode(FiscalCountry fiscalCountry)
        {
            var isoCode = FiscalCountryMapper.GetIsoAlpha2CountryCode(fiscalCountry);
            return (Countrycode)Enum.Parse(typeof(Countrycode), isoCode);
        }

        /// <summary>
        /// Returns false and leaves countryCode null when the alpha-3 code has no alpha-2
        /// equivalent or that code is not a Countrycode member; parsing here ignores case.
        /// </summary>
        private static bool TryGetCountryCodeIso(string countryCodeAlpha3, out Countrycode? countryCode)
        {
            countryCode = null;

            // The empty-string fallback passed here is what the check below treats as "no
            // mapping".
            string countryCodeIso = NorleZo.Common.Globalization.CultureInfo.GetIsoAlpha2Code(countryCodeAlpha3, "");

            if (string.IsNullOrEmpty(countryCodeIso))
            {
                return false;
            }

            if (!Enum.TryParse(countryCodeIso, true, out Countrycode result))
            {
                return false;
            }

            countryCode = result;
            return true;
        }

        /// <summary>
        /// Sales-side documents start as C and BillPayment as D; any other document type throws.
        /// The result is then flipped for negative values, so a Receipt line of -3.00 becomes D and
        /// a negative BillPayment becomes C.
        /// </summary>
        private static Debitcredittype GetDebitCreditCode(DocumentType documentType, bool isPositiveValue)
        {
            Debitcredittype debitCreditType;

            switch (documentType)
            {
                case DocumentType.Receipt:
                case DocumentType.CashReceipt:
                case DocumentType.ReceiptPayment:
                case DocumentType.NonRefundableChit:
                case DocumentType.ProForma:
                case DocumentType.MasterProforma:
                case DocumentType.Order:
                case DocumentType.CashRegisterMessage:
                case DocumentType.ControlClosing:
                    debitCreditType = Debitcredittype.C;
                    break;

                case DocumentType.BillPayment:
                    debitCreditType = Debitcredittype.D;
                    break;

                default:
                    throw new NotImplementedException($"Map from {documentType} to {nameof(Debitcredittype)} is not implemented");
            }

            return RotateDebitCreditCode(debitCreditType, isPositiveValue);
        }

        /// <summary>
        /// Positive values, including zero as the callers pass it, keep the code; negative ones
        /// swap D and C.
        /// </summary>
        private static Debitcredittype RotateDebitCreditCode(Debitcredittype debitCreditType, bool isPositiveValue)
        {
            if (isPositiveValue)
            {
                return debitCreditType;
            }

            // Rotate debit and credit code.
            if (debitCreditType == Debitcredittype.D)
            {
                return Debitcredittype.C;
            }
            else
            {
                return Debitcredittype.D;
            }
        }

        /// <summary>
        /// The seven document types treated as cash documents; this set filters exported
        /// transactions, item group aggregates and every per-closing sale and payment selection, so
        /// adding a type here also requires MapCashTransactionType and GetDebitCreditCode to handle
        /// it.
        /// </summary>
        private static readonly HashSet<DocumentType> _cashDocumentTypes = new HashSet<DocumentType>()
        {
            DocumentType.ReceiptPayment,
            DocumentType.BillPayment,
            DocumentType.CashReceipt,
            DocumentType.NonRefundableChit,
            DocumentType.Receipt,
            DocumentType.ProForma,
            DocumentType.MasterProforma
        };
        #endregion helpers
    }
}
