/*
 * Builds Romanian fiscal responses that have no country-specific extras. GetFiscalResponseRomania
 * fills a FiscalResponse using empty printing-field and additional-field dictionaries.
 * CheckCountryAdditionalFields compares a dictionary with the class's public static methods.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    public static class FiscalResponseRomania
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException("additionalFields");
            }

            // Both public static methods declared here are skipped, so the loop needs no keys and
            // every non-null dictionary, even an empty one, passes.
            foreach (var field in typeof(FiscalResponseRomania).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.Name == "CheckCountryAdditionalFields" || field.Name == "GetFiscalResponseRomania")
                    continue;
                if (!additionalFields.ContainsKey(field.Name))
                    throw new MissingMemberException("Field '" + field.Name + "' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponseRomania(int fiscalisationDocumentNumber,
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

            // The integer document number is passed again as its decimal string, for example 9 and
            // "9". The user message is empty unless the caller supplies one.
            return new FiscalResponse(FiscalCountry.Romania, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage, new Dictionary<string, string>(),
                additionalFields, usermessage, errorDescription);
        }
    }
}
