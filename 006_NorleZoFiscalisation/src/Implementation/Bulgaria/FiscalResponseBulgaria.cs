/*
 * Builds Bulgarian fiscal responses and reads or checks their country-specific additional fields.
 * GetFiscalResponseBulgaria stores the printer serial under "PrinterSerial", and the PrinterSerial
 * extension reads it back. CheckCountryAdditionalFields treats every other public static method
 * name as a key that must be present. A new accessor therefore needs a field key that matches its
 * method name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Bulgaria;

public static class FiscalResponseBulgaria
{
    public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
    {
        if (additionalFields == null)
        {
            throw new ArgumentNullException(nameof(additionalFields));
        }
        // Example: if the dictionary lacks "PrinterSerial", the PrinterSerial method name triggers
        // a MissingMemberException.
        foreach (MethodInfo method in typeof(FiscalResponseBulgaria).GetMethods(BindingFlags.Public | BindingFlags.Static))
        {
            if (method.Name != "CheckCountryAdditionalFields" && method.Name != "GetFiscalResponseBulgaria" && !additionalFields.ContainsKey(method.Name))
                throw new MissingMemberException("Field '" + method.Name + "' does not exist.");
        }
    }

    public static FiscalResponse GetFiscalResponseBulgaria(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string usermessage = "", string printerSerial = "")
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("PrinterSerial", printerSerial);
        return new FiscalResponse(Configuration.FiscalCountry.Bulgaria, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage, new Dictionary<string, string>(), dictionary, usermessage, errorDescription, null, null, null);
    }

    public static string PrinterSerial(this FiscalResponse fiscalResponse)
    {
        // Throws if the key is absent or if the stored value is not a string.
        return (string)fiscalResponse.AdditionalFields["PrinterSerial"];
    }
}
