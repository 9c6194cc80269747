/*
 * Builds Spanish fiscal responses and reads their Spain-specific values out of the generic
 * response's additional-fields dictionary. GetFiscalResponseSpain stores the QR code under the key
 * nameof(QrCode), and the QrCode extension reads it back under that same key.
 * CheckCountryAdditionalFields uses reflection to require one key for each further public static
 * method.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    // This class extends the generic FiscalResponse to add Spain specific data

    public static class FiscalResponseSpain
    {
        /// <summary>Checks the country additional fields.</summary>
        /// <param name="additionalFields"></param>
        /// <exception cref="System.ArgumentNullException"></exception>
        /// <exception cref="System.MissingMemberException"></exception>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            // Null is rejected first, so the loop can call ContainsKey without a guard.
            if (additionalFields == null) throw new ArgumentNullException(nameof(additionalFields));
            // Without FlattenHierarchy, only methods declared here are listed. After the two
            // helpers are excluded, QrCode is left, so a dictionary lacking "QrCode" throws.
            // Adding another public static accessor adds another required key.
            foreach (var m in typeof(FiscalResponseSpain).GetMethods(BindingFlags.Static | BindingFlags.Public))
                if (m.Name != nameof(CheckCountryAdditionalFields) &&
                    m.Name != nameof(GetFiscalResponseSpain) &&
                    !additionalFields.ContainsKey(m.Name))
                    throw new MissingMemberException($"Field '{m.Name}' does not exist.");
        }
        public static FiscalResponse GetFiscalResponseSpain(int fiscalisationDocumentNumber, List<Model.Document.DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string qrCode)
        {
            var additionalFields = new Dictionary<string, object>();
            // The key must stay nameof(QrCode) so the QrCode accessor and the reflection check
            // both find it.
            additionalFields.Add(nameof(QrCode), qrCode);

            // The document number is passed twice, as the int and as its decimal string, e.g. 42
            // and "42".
            return new FiscalResponse(Configuration.FiscalCountry.Spain, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage, additionalFields, null, errorDescription, null);
        }
        /// <summary>Gets the QR code of the fiscal response.</summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static string QrCode(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(QrCode)];
    }
}
