/*
 * Builds Hungarian fiscal responses and checks the country-specific additional fields a response
 * carries. The check treats this class's own public static methods as the list of required field
 * names. Every such method, except the check itself and the factory, must have a key of the same
 * name in the dictionary. The factory starts each response with an empty additional-fields
 * dictionary.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    public class FiscalResponseHungary
    {
        /// <summary>
        /// Throws ArgumentNullException for a null dictionary, and MissingMemberException naming
        /// the first required field that is absent; otherwise it returns normally. Adding a public
        /// static method named, say, TaxAuthorityCode to this class makes "TaxAuthorityCode" a
        /// required key. With only the two methods declared here, both are skipped, so any non-null
        /// dictionary, even an empty one, passes.
        /// </summary>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException(nameof(additionalFields));


            var thisType = typeof(FiscalResponseHungary);
            // Without FlattenHierarchy, only statics declared on this class are returned, so the
            // static methods inherited from object are not treated as fields.
            var publicMethods = thisType.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            foreach (var publicMethod in publicMethods)
            {
                if (publicMethod.Name == nameof(CheckCountryAdditionalFields) || publicMethod.Name == nameof(GetFiscalResponseHungary))
                    continue;

                if (!additionalFields.ContainsKey(publicMethod.Name))
                    throw new MissingMemberException($"Field '{publicMethod.Name}' does not exist.");
            }
        }


        /// <summary>
        /// Passes the arguments through unchanged in the order the FiscalResponse constructor takes
        /// them, with Hungary as the country, an empty additional-fields dictionary and null for
        /// the argument after it.
        /// </summary>
        public static FiscalResponse GetFiscalResponseHungary(int fiscalisationDocumentNumber, string fiscalDocumentNumber, List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime, string signature, string cashRegisterId,
            string printMessage, string errorDescription)
        {
            var additionalFields = new Dictionary<string, object>();
            return new FiscalResponse(FiscalCountry.Hungary, fiscalisationDocumentNumber, fiscalDocumentNumber, taxPositions,
                fiscalDocumentStartTime, signature, cashRegisterId, printMessage, additionalFields, null, errorDescription);
        }
    }
}
