/*
 * Builds Italian fiscal responses and reads back the three Italian values they hold in
 * AdditionalFields. Key names are the accessor method names: the check demands a key for each
 * accessor, so adding an accessor adds a required key.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Italy;

public static class FiscalResponseItaly
{
    /// <summary>
    /// Method checks if the passed additionalFields match the structure of this class.
    /// </summary>
    /// <exception cref="System.MissingMemberException"></exception>
    public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
    {
        // Make sure we have a value for every field in the list
        if (additionalFields == null) throw new ArgumentNullException("additionalFields");
        foreach (MethodInfo methodInfo in typeof(FiscalResponseItaly).GetMethods(BindingFlags.Public | BindingFlags.Static))
        {
            // Only these two methods are exempt, so any new public static method that is not an
            // accessor must be added here or it will be demanded as a key.
            if (methodInfo.Name == "CheckCountryAdditionalFields" || methodInfo.Name == "GetFiscalResponseItaly") continue;
            if (!additionalFields.ContainsKey(methodInfo.Name))
            {
                throw new MissingMemberException("Field '" + methodInfo.Name + "' does not exist.");
            }
        }
    }


    public static FiscalResponse GetFiscalResponseItaly(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string? signature, string? cashRegisterId, string? printMessage, string? errorDescription, string? qrCode, string? printerSerial, string? zReportNumber)
    {
        // The document number is passed both as an integer and as its string form. The three keys
        // match the accessor names exactly, so a response built here passes
        // CheckCountryAdditionalFields even when the values are null.
        return new FiscalResponse(FiscalCountry.Italy, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage, new Dictionary<string, string>(), new Dictionary<string, object> { { "QrCode",qrCode },{"PrinterSerial",printerSerial },{"ZReportNumber", zReportNumber } }, null, errorDescription, null, null, null);
    }

    /// <summary>
    /// A missing key throws KeyNotFoundException, and a null stored value comes back as null.
    /// </summary>
    public static string QrCode(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields["QrCode"];

    public static string PrinterSerial(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields["PrinterSerial"];

    public static string ZReportNumber(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields["ZReportNumber"];
}
