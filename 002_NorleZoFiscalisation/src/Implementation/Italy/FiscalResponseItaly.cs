/*
 * Builds Italian fiscal responses and checks their country-specific additional fields the same way
 * the Hungarian class does. Each public static method of this class, other than the check and the
 * factory, names a key that must be present. The factory takes no separate fiscal document number
 * and derives it from the fiscalisation number.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NorleZo.Fiscalisation.Implementation.Italy
{
    public class FiscalResponseItaly
    {
        /// <summary>
        /// Throws on a null dictionary, and otherwise throws MissingMemberException for the first
        /// required name missing from its keys. As declared, both public static methods are
        /// skipped, so an empty dictionary passes.
        /// </summary>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException(nameof(additionalFields));


            var thisType = typeof(FiscalResponseItaly);
            var publicMethods = thisType.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            foreach (var publicMethod in publicMethods)
            {
                if (publicMethod.Name == nameof(CheckCountryAdditionalFields) || publicMethod.Name == nameof(GetFiscalResponseItaly))
                    continue;

                if (!additionalFields.ContainsKey(publicMethod.Name))
                    throw new MissingMemberException($"Field '{publicMethod.Name}' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponseItaly(int fiscalisationDocumentNumber, 
            List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature, string cashRegisterId,
            string printMessage, string errorDescription)
        {
            var additionalFields = new Dictionary<string, object>();
            // The fiscal document number is the fiscalisation document number as text, so 1042
            // becomes "1042". The additional fields start empty and the argument after them is
            // null.
            return new FiscalResponse(FiscalCountry.Italy, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions,
                fiscalDocumentStartTime, signature, cashRegisterId, printMessage, additionalFields, null, errorDescription);
        }
    }
}
