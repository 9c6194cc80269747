/*
 * Builds Slovenian fiscal responses and reads and checks their country-specific fields.
 * GetFiscalResponseSlovenia stores the protective mark in the additional-fields dictionary under
 * the key "ProtectiveMark". The ProtectiveMark extension reads it back from that key.
 * CheckCountryAdditionalFields confirms that a dictionary holds a key for each such accessor.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.ObjectModel;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Slovenia;

public static class FiscalResponseSlovenia
{
    public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object?> additionalFields)
    {
        ArgumentNullException.ThrowIfNull(additionalFields);

        // Each public static method declared here, other than the builder and this check, counts
        // as a field accessor whose name must be a key, so adding an accessor adds a required key.
        foreach (var prop in typeof(FiscalResponseSlovenia)
            .GetMethods(BindingFlags.Public | BindingFlags.Static)
            .Where(n => n.Name != nameof(CheckCountryAdditionalFields) && n.Name != nameof(GetFiscalResponseSlovenia)))
        {
            if (!additionalFields.ContainsKey(prop.Name))
            {
                throw new MissingMemberException($"Field '{prop.Name}' does not exist.");
            }
        }
    }

    public static FiscalResponse GetFiscalResponseSlovenia(
       int fiscalisationDocumentNumber,
       List<DocumentTaxPosition> taxPositions,
       long fiscalDocumentStartTime,
       string? signature,
       string? cashRegisterId,
       string? printMessage,
       string? errorDescription,
       string? protectiveMark,
       string? qrCode,
       Dictionary<string, string>? printingFields)
    {
        // The document number goes in both as a number and as its decimal string, for example 42
        // and "42".
        return new FiscalResponse(
            FiscalCountry.Slovenia,
           fiscalisationDocumentNumber,
           fiscalisationDocumentNumber.ToString(),
           taxPositions,
           fiscalDocumentStartTime,
           signature,
           cashRegisterId,
           printMessage,
           printingFields,
           new Dictionary<string, object?>
            {
                { nameof(ProtectiveMark), protectiveMark },
            },
           null,
            errorDescription,
           null,
            qrCode,
           null);
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException when the key is missing, which
    /// CheckCountryAdditionalFields detects beforehand.
    /// </summary>
    public static string? ProtectiveMark(this FiscalResponse fiscalResponse) => (string?)fiscalResponse.AdditionalFields[nameof(ProtectiveMark)];
}
