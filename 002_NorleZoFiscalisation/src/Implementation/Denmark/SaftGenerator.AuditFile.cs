/*
 * Collects audit log entries and builds a SAF-T style cash register audit file from state that the
 * rest of this partial class accumulates: transactions, employees, articles, VAT codes, periods
 * and lookup dictionaries. PushAuditLog records each log entry and maps its user into the employee
 * dictionary. GenerateAuditFile may run only after documents have been pushed. It derives the
 * fiscal period from the first booking date and the client's fiscal year start month, then fills
 * the header, the company and a single location holding one cash register. The stream overload
 * serializes that object graph as UTF-8 XML.
 */
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Denmark.Model;
using NorleZo.Fiscalisation.Model.AuditLog;

namespace NorleZo.Fiscalisation.Implementation.Denmark;

public partial class SaftGenerator
{
  #region --------------------------- public functions
  // *************************************
  public void PushAuditLog(AuditLogEntry auditLogEntry)
  {
    if (auditLogEntry == null)
      throw new ArgumentNullException(nameof(auditLogEntry));

    // An entry without a user is still logged but adds no employee; the user id is the dictionary
    // key.
    if (auditLogEntry.User != null)
      _employeeDictionary.AddOnlyNew(auditLogEntry.User.Id, _MapUser(auditLogEntry.User));

    _auditLogEntries.Add(auditLogEntry);
  }

  public auditfile GenerateAuditFile(TimeZoneInfo timeZoneInfo)
  {
    // This guard runs first, so a call with a null time zone and nothing pushed throws
    // InvalidOperationException rather than ArgumentNullException.
    if (!DocumentsPushed)
      throw new InvalidOperationException("No document pushed in front of generating audit file.");
    if (timeZoneInfo == null)
      throw new ArgumentNullException(nameof(timeZoneInfo));

    // The creation date and time in the header both take the local DateTime of this converted
    // value, so they reflect the given zone, not UTC.
    DateTimeOffset now = TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, timeZoneInfo);

    DateTime startFinancialPeriod;
    DateTime endFinancialPeriod;
    string fiscalYear;

    // If the start month is 4 and the first booking is 2023-02-10, month 2 is below 4, so the
    // period is 2022-04-01 to 2023-03-31 and the fiscal year is "2022-2023". A booking on
    // 2023-05-10 gives 2023-04-01 to 2024-03-31.
    if (_startBookDate.Month >= _fiscalClient.FiscalYearStartMonth)
    {
      startFinancialPeriod = new DateTime(_startBookDate.Year, _fiscalClient.FiscalYearStartMonth, 1);
      DateTime tmpDate = new DateTime(_startBookDate.Year + 1, _fiscalClient.FiscalYearStartMonth, 1);
      endFinancialPeriod = tmpDate.AddDays(-1);
    }
    else
    {
      startFinancialPeriod = new DateTime(_startBookDate.Year - 1, _fiscalClient.FiscalYearStartMonth, 1);
      DateTime tmpDate = new DateTime(_startBookDate.Year, _fiscalClient.FiscalYearStartMonth, 1);
      endFinancialPeriod = tmpDate.AddDays(-1);
    }
    // Only a start month of 1 keeps both ends in one calendar year, for example "2023".
    if (startFinancialPeriod.Year == endFinancialPeriod.Year)
      fiscalYear = startFinancialPeriod.Year.ToString();
    else
      fiscalYear = $"{startFinancialPeriod.Year}-{endFinancialPeriod.Year}";

    // This registers a fallback article "00" alongside any real articles.
    _articleDictionary.AddOnlyNew(
      "00",
      new auditfileCompanyArticle
      {
        artID = "00",
        artDesc = "Default article"
      }
    );

    var result = new auditfile
    {
      header = new auditfileHeader
      {
        auditfileSender = null,
        fiscalYear = fiscalYear,
        startDate = startFinancialPeriod,
        endDate = endFinancialPeriod,
        dateCreated = now.DateTime,
        timeCreated = now.DateTime,
        curCode = GetCurrencyCode(_fiscalClient.CashRegister.CurrencyIsoCode),
        softwareDesc = _fiscalClient.CashRegister.Software.Brand,
        headerComment = $"[FM{Assembly.GetExecutingAssembly().GetName().Version}/{FiscalCountryPropertiesBase<DenmarkFiscalisationRequiredAttribute>.GetFiscalCountryProperties(FiscalCountry.DENMARK).CountryModuleVersion}]",
        softwareVersion = _fiscalClient.CashRegister.Software.Version.SubstringChecked(0, 20),
        softwareCompanyName = _fiscalClient.CashRegister.Software.SoftwareCompany,
        userID = _userId,
        auditfileVersion = "1.0"
      }
    };

    // If no VAT code was collected, code "1" is added under key 0, so vatCodeDetails is never
    // empty.
    if (_vatDictionary.Count == 0)
    {
      _vatDictionary.AddOnlyNew(0,
        new auditfileCompanyVatCodeDetail
        {
          vatCode = "1",
          dateOfEntry = DateTime.MinValue,
          standardVatCode = "1"
        });
    }

    // companyIdent and taxRegIdent both take the first VAT-type identification, and both fall back
    // to an empty string when none exists.
    result.company = new auditfileCompany
    {
      companyName = _fiscalClient.CompanyName,
      companyIdent = _fiscalClient.CompanyIdentification
                                   .FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.VAT)
                                   ?.Identification ?? string.Empty,
      taxRegistrationCountry = GetCountryCode(_fiscalClient.FiscalCountry),
      taxRegIdent = _fiscalClient.CompanyIdentification
                                 .FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.VAT)
                                 ?.Identification ?? string.Empty,
      streetAddress = MapAdress<auditfileCompanyStreetAddress>(_fiscalClient.CompanyAddress),
      postalAddress = null,
      customersSuppliers = _customerSupplierDictionary.Values.ToArray(),
      generalLedger = null,
      vatCodeDetails = _vatDictionary.Values.ToArray(),
      periods = _periods.ToArray(),
      employees = _employeeDictionary.Values.ToArray(),
      articles = _articleDictionary.Values.ToArray(),
      basics = GenerateAuditFileBasics(_transactionCodeDictionary, _itemGroupDictionary),
      location = new[]
      {
        new auditfileCompanyLocation
        {
          streetAddress = MapAdress<auditfileCompanyLocationStreetAddress>(_fiscalClient.StoreAddress),
          cashregister =
          [
            new auditfileCompanyLocationCashregister
            {
              // Each transaction is sorted by its date string plus the time of day parsed from its
              // time string. A string that DateTimeOffset.Parse cannot read throws FormatException
              // here.
              cashtransaction = _cashTransactions
                                .OrderBy(
                                  o =>
                                  {
                                    DateTimeOffset dateTimeOffset = DateTimeOffset.Parse(o.transDate);
                                    return dateTimeOffset
                                      .Add(DateTimeOffset.Parse(o.transTime)
                                        .TimeOfDay);
                                  }
                                ).ToArray(),
              @event = _GetAuditfileCompanyLocationCashregisterEvent(_auditLogEntries, timeZoneInfo),
              regDesc = _fiscalClient.UniqueClientId.ToString(),
              registerID = TrustedFiscalModuleBase.GetUniqueCashRegisterId(_fiscalClient.StoreNumber, _fiscalClient.TerminalNumber, '/')
            }
          ]
        }
      }
    };

    return result;
  }

  public void GenerateAuditFile(Stream stream, TimeZoneInfo timeZoneInfo)
  {
    if (stream == null)
      throw new ArgumentNullException(nameof(stream));
    if (timeZoneInfo == null)
      throw new ArgumentNullException(nameof(timeZoneInfo));

    // The root type is auditfile, so this overload writes exactly the object graph built by the
    // overload above.
    XmlSerializer serializer = new XmlSerializer(typeof(auditfile));
    XmlCustomWriter writer = new XmlCustomWriter(stream, Encoding.UTF8);

    serializer.Serialize(writer, GenerateAuditFile(timeZoneInfo));
    // The stream is flushed but not closed; the caller keeps ownership of it.
    stream.Flush();
  }
  // *************************************
  #endregion
}
