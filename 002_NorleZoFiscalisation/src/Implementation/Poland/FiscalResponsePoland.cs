/*
 * Builds Polish fiscal responses. Unlike the Lithuanian variant, Poland defines no additional
 * fields: the class declares no public static accessors. The reflection check therefore finds
 * nothing to require and accepts any non-null dictionary. GetFiscalResponsePoland passes an empty
 * dictionary to the shared FiscalResponse constructor and never calls the check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    public static class FiscalResponsePoland
    {
        //List of required additional fields for given country implementation
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null) throw new ArgumentNullException("additionalFields");

            //check if all country fields exists
            foreach (MethodInfo propertyInfo in typeof(FiscalResponsePoland).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                // Any public static extension accessor added later becomes a required key here, so
                // GetFiscalResponsePoland would then also have to add that key.
                if (propertyInfo.Name == "CheckCountryAdditionalFields" || propertyInfo.Name == "GetFiscalResponsePoland") continue;
                if (!additionalFields.ContainsKey(propertyInfo.Name))
                    throw new MissingMemberException("Field '" + propertyInfo.Name + "' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponsePoland(
            int fiscalisationDocumentNumber,
            List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime,
            string signature,
            string cashRegisterId,
            string printMessage,
            string errorDescription,
            string usermessage = ""
        )
        {
            // Always empty: Polish responses carry no country-specific values.
            var additionalFields = new Dictionary<string, object>();
            return new FiscalResponse(
                FiscalCountry.Poland,
                fiscalisationDocumentNumber,
                fiscalisationDocumentNumber.ToString(),
                taxPositions,
                fiscalDocumentStartTime, 
                signature, 
                cashRegisterId, 
                printMessage, 
                additionalFields, 
                usermessage,
                errorDescription);
        }
    }
}
