/*
 * Holds the state and static helpers for turning fiscal documents into a Danish audit file built
 * from the generated auditfile types. The constructor checks and stores the user ID, fiscal
 * client, cloud flag, certificate PEM and raw-export flag. The private collections group articles,
 * customers and suppliers, employees, VAT codes, cash transactions, periods and many per-key
 * report totals and lists. The static helpers turn ISO currency and country codes into the audit
 * file's enums and map a configuration address into a one-element address array. They also build
 * the basic code table from fixed defaults, item groups, the Danish line-type, payment and
 * event-code mappings, and every CashTransactionType value.
 */
using NorleZo.Common;
using NorleZo.Common.Globalization;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Denmark.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    public partial class SaftGenerator
    {

        private string _userId;
        private FiscalClient _fiscalClient;
        private bool _inCloud;
        private string _certificatePem;
        /// <summary>
        /// Lookup tables keyed by string; a dictionary can hold only one entry per key, so each key
        /// maps to a single audit file record.
        /// </summary>
        private Dictionary<string, auditfileCompanyArticle> _articleDictionary = new Dictionary<string, auditfileCompanyArticle>();
        private Dictionary<string, auditfileCompanyCustomerSupplier> _customerSupplierDictionary = new Dictionary<string, auditfileCompanyCustomerSupplier>();
        private Dictionary<string, auditfileCompanyEmployeesEmployee> _employeeDictionary = new Dictionary<string, auditfileCompanyEmployeesEmployee>();
        /// <summary>
        /// VAT code details are keyed by an int rather than a string, unlike the other lookup
        /// tables.
        /// </summary>
        private Dictionary<int, auditfileCompanyVatCodeDetail> _vatDictionary = new Dictionary<int, auditfileCompanyVatCodeDetail>();
        /// <summary>
        /// Despite its name this is a set, so adding a transaction code that is already present has
        /// no effect.
        /// </summary>
        private HashSet<string> _transactionCodeDictionary = new HashSet<string>();
        /// <summary>
        /// Has the same shape as the itemGroups argument of GenerateAuditFileBasics, where each key
        /// becomes a basic ID of type 04 and each value its description.
        /// </summary>
        private Dictionary<string, string> _itemGroupDictionary = new Dictionary<string, string>();
        private List<auditfileCompanyLocationCashregisterCashtransaction> _cashTransactions = new List<auditfileCompanyLocationCashregisterCashtransaction>();
        private List<auditfileCompanyPeriodsPeriod> _periods = new List<auditfileCompanyPeriodsPeriod>();
        /// <summary>
        /// Starts at DateTime.MaxValue so that any real date compares earlier and can replace it
        /// when taking a minimum.
        /// </summary>
        private DateTime _startBookDate = DateTime.MaxValue;
        private bool _exportRawData;

        private List<AuditLogEntry> _auditLogEntries = new List<AuditLogEntry>();
        private Dictionary<string, StoredDocument> _closings = new Dictionary<string, StoredDocument>();
        private Dictionary<string, StoredDocument> _cashchecks = new Dictionary<string, StoredDocument>();
        /// <summary>
        /// Report counters and amounts keyed by string; the values are nullable decimals, so a key
        /// can hold null as distinct from zero.
        /// </summary>
        private Dictionary<string, decimal?> _totalCashSales = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _openingChange = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _cashSalesReceiptNum = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _reportReturnNum = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _reportReturnAmount = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _reportDiscountNum = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _reportDiscountAmount = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _reportReceiptDeliveryNum = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _reportReceiptDeliveryAmount = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _reportReceiptProformaNum = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _reportReceiptProformaAmount = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _reportVoidTransNum = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _reportVoidTransAmount = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _grandTotalSales = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _grandTotalReturns = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _grandTotalSalesNet = new Dictionary<string, decimal?>();
        /// <summary>
        /// Per-key lists of report elements, with separate dictionaries for article groups,
        /// payments, pay-ins, pay-outs, credit sales, tips and per-employee breakdowns.
        /// </summary>
        private Dictionary<string, List<ReportElement>> _reportArtGroups = new Dictionary<string, List<ReportElement>>();
        private Dictionary<string, List<ReportElementEmployee>> _reportEmpArtGroups = new Dictionary<string, List<ReportElementEmployee>>();
        private Dictionary<string, List<ReportElement>> _reportPayments = new Dictionary<string, List<ReportElement>>();
        private Dictionary<string, List<DocumentPayment>> _reportPaymentsCashCheck = new Dictionary<string, List<DocumentPayment>>();
        private Dictionary<string, List<ReportElementEmployee>> _reportEmpPayments = new Dictionary<string, List<ReportElementEmployee>>();
        private Dictionary<string, List<ReportElement>> _reportPayIns = new Dictionary<string, List<ReportElement>>();
        private Dictionary<string, List<ReportElement>> _reportPayOuts = new Dictionary<string, List<ReportElement>>();
        private Dictionary<string, List<ReportElement>> _reportCreditSales = new Dictionary<string, List<ReportElement>>();
        private Dictionary<string, List<ReportElement>> _reportTips = new Dictionary<string, List<ReportElement>>();
        private Dictionary<string, List<ReportElementEmployee>> _reportEmpOpeningChange = new Dictionary<string, List<ReportElementEmployee>>();
        private Dictionary<string, decimal?> _reportTrainingAmount = new Dictionary<string, decimal?>();
        private Dictionary<string, decimal?> _reportTrainingNum = new Dictionary<string, decimal?>();
        /// <summary>
        /// Per-key lists of VAT lines for the cash-sale part of a report event.
        /// </summary>
        private Dictionary<string, List<auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat>> _reportCashSaleVat = new Dictionary<string, List<auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat>>();


        /// <summary>
        /// Both null and empty user IDs are rejected with ArgumentNullException, and a null fiscal
        /// client throws too; certificatePem is stored unchecked and may be null, and raw-data
        /// export is off unless requested.
        /// </summary>
        public SaftGenerator(string userId, bool inCloud, FiscalClient fiscalClient, string certificatePem, bool exportRawData = false)
        {
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }

            this._userId = userId;
            this._fiscalClient = fiscalClient ?? throw new ArgumentNullException(nameof(fiscalClient));
            this._inCloud = inCloud;
            this._certificatePem = certificatePem;
            this._exportRawData = exportRawData;
        }

        /// <summary>
        /// Starts false, and only code inside this class can set it because the setter is private.
        /// </summary>
        public bool DocumentsPushed { get; private set; }

        /// <summary>
        /// Uses the case-sensitive Enum.TryParse overload, so the ISO code must match a
        /// Currencycode member name exactly. Null or empty input throws ArgumentNullException, and
        /// any other unparsed value throws NotSupportedException rather than returning a default.
        /// </summary>
        public static Currencycode GetCurrencyCode(string currencyIsoCode)
        {
            if (string.IsNullOrEmpty(currencyIsoCode))
            {
                throw new ArgumentNullException(nameof(currencyIsoCode));
            }
            Currencycode legalKind;
            if (Enum.TryParse(currencyIsoCode, out legalKind))
                return legalKind;
            throw new NotSupportedException(string.Format("Currency code '{0}' not supported.", currencyIsoCode));
        }

        /// <summary>
        /// Converts the fiscal country to an alpha-2 code through FiscalCountryMapper and parses it
        /// case-sensitively into Countrycode. Enum.Parse throws if the code matches no member, so
        /// this method has no fallback, unlike MapAdress.
        /// </summary>
        public static Countrycode GetCountryCode(FiscalCountry fiscalCountry)
        {
            var countryCodeIso = FiscalCountryMapper.GetIsoAlpha2CountryCode(fiscalCountry);
            return (Countrycode)Enum.Parse(typeof(Countrycode), countryCodeIso);
        }

        /// <summary>
        /// Returns null, not an empty array, for a null address, and otherwise returns a
        /// one-element array. countrySpecified is always set, so a country is always emitted. If
        /// the alpha-3 code cannot be resolved, the country falls back to Countrycode.WW. The
        /// boolean result of TryGetCountryCodeIso is ignored because its out value is already null
        /// on failure.
        /// </summary>
        public static TAddress[] MapAdress<TAddress>(global::NorleZo.Fiscalisation.Configuration.Address address) where TAddress : class, ISaftAddress, new()
        {
            if (address == null)
            {
                return null;
            }

            var nadLegalEntityAddress = new TAddress();
            nadLegalEntityAddress.streetname = (address.Street);
            nadLegalEntityAddress.number = (address.StreetNumber);
            nadLegalEntityAddress.postalCode = (address.PostalCode);
            nadLegalEntityAddress.city = (address.City);
            nadLegalEntityAddress.countrySpecified = true;
            TryGetCountryCodeIso(address.CountryCode, out var countrycode);
            nadLegalEntityAddress.country = countrycode ?? Countrycode.WW;
            TAddress[] array = new TAddress[1]
            {
                nadLegalEntityAddress
            };
            return array;
        }

        /// <summary>
        /// Entries are added in a fixed order: defaults for types 01, 03, 07, 08, 10 and 06, then
        /// 04, 05, 11, 12 and 13 from their sources, then defaults for 14 and 16; the array keeps
        /// that order. For type 11, an enum member named Foo with value 2 would give
        /// predefinedBasicID "2", basicID "11_Foo" and description "Foo".
        /// </summary>
        public static auditfileCompanyBasic[] GenerateAuditFileBasics(HashSet<string> transactionCodes, Dictionary<string, string> itemGroups)
        {
            var result = new List<auditfileCompanyBasic>
            {
                new auditfileCompanyBasic()
                {
                    basicType = "01",
                    basicID = "DefaultId01",
                    basicDesc = "Undefined"
                },
                new auditfileCompanyBasic()
                {
                    basicType = "03",
                    basicID = "DefaultId03",
                    basicDesc = "Undefined"
                },
                new auditfileCompanyBasic()
                {
                    basicType = "07",
                    basicID = "DefaultId07",
                    basicDesc = "Undefined"
                },
                new auditfileCompanyBasic()
                {
                    basicType = "08",
                    basicID = "DefaultId08",
                    basicDesc = "Undefined"
                },
                new auditfileCompanyBasic()
                {
                    basicType = "10",
                    basicID = "DefaultId10",
                    predefinedBasicID = "10999",
                    basicDesc = "Default raise code"
                },
                new auditfileCompanyBasic()
                {
                    basicType = "06",
                    basicID = "Logging",
                    basicDesc = "Default logging event"
                }
            };

            // Either branch adds at least one type 04 entry, so the table always has an article
            // group code, with DefaultId04 used only when no item groups exist.
            if (itemGroups.Count > 0)
            {
                result.AddRange(itemGroups.Select(s => new auditfileCompanyBasic()
                {
                    basicType = "04",
                    basicID = s.Key,
                    basicDesc = s.Value
                }));
            }
            else
            {
                result.Add(new auditfileCompanyBasic()
                {
                    basicType = "04",
                    basicID = "DefaultId04",
                    basicDesc = "Default article group code"
                });
            }

            // One type 05 entry is added per line-type mapping, with the mapping key's string form
            // as ID. The description starts with Item1, followed by a colon-prefixed form of Item2
            // passed through ReturnIfNotNull.
            result.AddRange(DenmarkValidation.LineTypeMapping.Select(type => new auditfileCompanyBasic()
            {
                basicType = "05",
                basicID = type.Key.ToString(),
                basicDesc = $"{type.Value.Item1}{type.Value.Item2.ReturnIfNotNull(":" + type.Value.Item2.ToString())}",

            }));

            // basicType for cash transaction ID is 11, predefined Id is from CashTransactionType enum
            result.AddRange(Enum.GetValues(typeof(CashTransactionType)).OfType<CashTransactionType>().Select(s => new auditfileCompanyBasic()
            {
                predefinedBasicID = Convert.ToInt32(s).ToString(),
                basicID = "11_" + s.ToString(),
                basicType = "11",
                basicDesc = Enum.GetName(typeof(CashTransactionType), s),
            }));

            // POS payment types are mapped to the predefined Danish payment codes.
            result.AddRange(DenmarkValidation.PaymentTypeMapping.Select(s => new auditfileCompanyBasic()
            {
                basicType = "12",
                basicID = s.Value + s.Key.ToString(),
                basicDesc = s.Key.ToString(),
                predefinedBasicID = s.Value
            }));

            // basicType for event codes
            result.AddRange(DenmarkValidation.EventCodeMapping.Select(s => new auditfileCompanyBasic()
            {
                basicType = "13",
                basicID = "13_" + s.Value,
                basicDesc = s.Key.ToString(),
                predefinedBasicID = s.Value
            }));

            // Type 14 reuses the same "Default raise code" description as the type 10 default but
            // has no predefined ID.
            result.Add(new auditfileCompanyBasic()
            {
                basicType = "14",
                basicID = "DefaultId14",
                basicDesc = "Default raise code"
            });

            // A single catch-all type 16 entry described as "Other".
            result.Add(new auditfileCompanyBasic()
            {
                basicType = "16",
                basicID = "DefaultId16",
                basicDesc = "Other"
            });

            return result.ToArray();
        }

        /// <summary>
        /// countryCode is cleared first, so every false return leaves it null. The alpha-3 lookup
        /// is given an empty string as its fallback, and an empty or null result counts as no
        /// match. The parse ignores case, so a lowercase alpha-2 result still matches its
        /// Countrycode member.
        /// </summary>
        public static bool TryGetCountryCodeIso(string countryCodeAlpha3, out Countrycode? countryCode)
        {
            countryCode = null;
            var alpha2code = CultureInfo.GetIsoAlpha2Code(countryCodeAlpha3, "");

            if (string.IsNullOrEmpty(alpha2code))
            {
                return false;
            }

            Countrycode parsedCode;
            if (!Enum.TryParse(alpha2code, true, out parsedCode))
            {
                return false;
            }

            countryCode = parsedCode;
            return true;
        }

        /// <summary>
        /// The transaction ID is the document GUID in its default hyphenated string form, so the
        /// same document always yields the same ID.
        /// </summary>
        public static string GetCashTransactionTransIdFromDocument(Document document)
        {
            return document.DocumentGuid.ToString();
        }
    }
}
