/*
 * Builds Hungarian fiscal responses that carry no country-specific extras.
 * GetFiscalResponseHungary takes the fiscal document number as a separate string instead of
 * deriving it from the integer. CheckCountryAdditionalFields validates a dictionary against the
 * class's public static methods.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    public class FiscalResponseHungary
    {
        /// <summary>
        /// Check if all known fields are present in dictionary `additionalFields'.
        /// </summary>
        /// <param name="additionalFields"></param>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            // Null is rejected before any reflection runs.
            if (additionalFields == null)
            {
                throw new ArgumentNullException("additionalFields");
            }

            // This class has only the two skipped public static methods, so the loop checks no
            // keys and any non-null dictionary passes, including an empty one.
            foreach (var field in typeof(FiscalResponseHungary).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.Name == "CheckCountryAdditionalFields" || field.Name == "GetFiscalResponseHungary")
                    continue;
                if (!additionalFields.ContainsKey(field.Name))
                    throw new MissingMemberException("Field '" + field.Name + "' does not exist.");
            }
        }

        /// <summary>
        /// Create FiscalResult object from country specific parameters.
        /// </summary>
        /// <returns></returns>
        public static FiscalResponse GetFiscalResponseHungary(int fiscalisationDocumentNumber,
                                           string fiscalDocumentNumber,
                                           List<DocumentTaxPosition> taxPositions,
                                           long fiscalDocumentStartTime,
                                           string signature,
                                           string cashRegisterId,
                                           string printMessage,
                                           string errorDescription
                                           )
        {
            // The dictionary stays empty because the class declares no accessors for extra fields.
            // The printing fields are also passed as an empty dictionary, not null.
            var additionalFields = new Dictionary<string, object>();
            return new FiscalResponse(FiscalCountry.Hungary, fiscalisationDocumentNumber, fiscalDocumentNumber, taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage,
                new Dictionary<string, string>(), additionalFields, errorDescription: errorDescription);
        }
    }
}
