/*
 * Builds Swedish fiscal responses and checks that an additional-fields dictionary has a key for
 * each Sweden accessor. GetFiscalResponseSweden stores the control unit serial under
 * "ControlUnitSerial", and the ControlUnitSerial extension reads it back.
 * CheckCountryAdditionalFields finds the required keys by reflection over the class's public
 * static methods, so any new public static accessor becomes a required key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    public static class FiscalResponseSweden
    {
        /// <summary>
        /// Throws MissingMemberException for the first accessor name that has no key. Extra keys
        /// are allowed, so a dictionary holding only "ControlUnitSerial" passes.
        /// </summary>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException(nameof(additionalFields));

            foreach (var member in typeof(FiscalResponseSweden).GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                // These two are not field accessors; renaming either one here would turn it into a
                // required key.
                if (member.Name == "CheckCountryAdditionalFields" || member.Name == "GetFiscalResponseSweden")
                    continue;

                if (!additionalFields.ContainsKey(member.Name))
                    throw new MissingMemberException($"Field '{member.Name}' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponseSweden(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions, 
            long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription,
            string controlUnitSerial, string userMessage)
        {
            var additionalFields = new Dictionary<string, object>{
                { "ControlUnitSerial", controlUnitSerial }
            };

            // The document number goes in twice, once as a number and once as its decimal string.
            return new FiscalResponse(FiscalCountry.Sweden, fiscalisationDocumentNumber,
                fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature,
                cashRegisterId, printMessage, additionalFields, userMessage, errorDescription, null);
        }

        /// <summary>
        /// Throws KeyNotFoundException if the key is absent and InvalidCastException if the stored
        /// value is not a string.
        /// </summary>
        public static string ControlUnitSerial(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(ControlUnitSerial)];
    }
}
