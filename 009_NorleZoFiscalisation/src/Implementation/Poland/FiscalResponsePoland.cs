/*
 * Builds Polish fiscal responses that carry no country-specific extras. GetFiscalResponsePoland
 * creates a FiscalResponse with empty printing and additional-field dictionaries.
 * CheckCountryAdditionalFields validates a dictionary against the class's public static methods.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    public static class FiscalResponsePoland
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException("additionalFields");
            }

            // The class declares only these two public static methods and both are skipped, so no
            // key is required and any non-null dictionary passes.
            foreach (var field in typeof(FiscalResponsePoland).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.Name == "CheckCountryAdditionalFields" || field.Name == "GetFiscalResponsePoland")
                    continue;
                if (!additionalFields.ContainsKey(field.Name))
                    throw new MissingMemberException("Field '" + field.Name + "' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponsePoland(int fiscalisationDocumentNumber,
                                           List<DocumentTaxPosition> taxPositions,
                                           long fiscalDocumentStartTime,
                                           string signature,
                                           string cashRegisterId,
                                           string printMessage,
                                           string errorDescription,
                                           string usermessage = ""
                                           )
        {
            var additionalFields = new Dictionary<string, object>();

            // The document number goes in both as the integer and as its decimal string, for
            // example 15 and "15". The optional user message defaults to an empty string.
            return new FiscalResponse(FiscalCountry.Poland, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage, new Dictionary<string, string>(),
                additionalFields, usermessage, errorDescription);
        }
    }
}
