/*
 * Static helpers for Swedish fiscal responses. GetFiscalResponseSweden builds a FiscalResponse
 * whose additional fields carry the control unit serial. The extension ControlUnitSerial reads
 * that value back by the same key. CheckCountryAdditionalFields uses reflection to confirm that a
 * dictionary holds a key for every public static accessor method of this class.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Sweden;

public static class FiscalResponseSweden
{
    public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object?> additionalFields)
    {
        if (additionalFields == null)
        {
            throw new ArgumentNullException(nameof(additionalFields));
        }
        // Every public static method other than the two excluded below counts as an accessor, and
        // its name must be a key. A new accessor added here therefore needs a matching field in
        // GetFiscalResponseSweden.
        var stringSetMethodInfos = typeof(FiscalResponseSweden).GetMethods(BindingFlags.Static | BindingFlags.Public);
        foreach (var methodInfo in stringSetMethodInfos)
        {
            if (methodInfo.Name == nameof(CheckCountryAdditionalFields) || methodInfo.Name == nameof(GetFiscalResponseSweden))
            {
                continue;
            }
            if (!additionalFields.ContainsKey(methodInfo.Name))
            {
                // Fails on the first missing key rather than collecting all of them.
                throw new MissingMemberException($"Field '{methodInfo.Name}' does not exist.");
            }
        }
    }

    public static FiscalResponse GetFiscalResponseSweden(int fiscalisationDocumentNumber,
                                                         List<DocumentTaxPosition>? taxPositions,
                                                         long fiscalDocumentStartTime,
                                                      string? signature,
                                                      string? cashRegisterId,
                                                      string? printMessage,
                                                      string? errorDescription,
                                                      string? controlUnitSerial,
                                                      string? userMessage)
    {
        // The key is nameof(ControlUnitSerial), so it matches both the accessor lookup and the
        // reflection check.
        var additionalFields = new Dictionary<string, object?> { { nameof(ControlUnitSerial), controlUnitSerial } };

        // A separate label-to-value map with a human-readable caption, kept apart from the keyed
        // additional fields.
        var fields = new Dictionary<string, string>()
        {
            { "Control unit serial", controlUnitSerial },
        };

        // The document number is passed both as an int and as its string form.
        return new FiscalResponse(FiscalCountry.Sweden, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage,fields, additionalFields, userMessage, errorDescription);
    }

    public static string? ControlUnitSerial(this FiscalResponse fiscalResponse)
    {
        // The cast throws InvalidCastException if the stored value is not a string; a null stored
        // value returns null.
        return (string?)fiscalResponse.AdditionalFields[nameof(ControlUnitSerial)];
    }
}
