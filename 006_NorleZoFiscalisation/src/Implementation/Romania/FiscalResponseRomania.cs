/*
 * Builds the country-agnostic FiscalResponse for Romania and checks additional-field dictionaries
 * against this class by reflection. GetFiscalResponseRomania sends an empty additional-field
 * dictionary and an empty string dictionary, passes the caller's usermessage, and uses the
 * document number's decimal text as the fiscal document number. CheckCountryAdditionalFields
 * treats every public static method other than itself and the factory as a required key; with only
 * those two methods declared, no key is demanded and any non-null dictionary passes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Configuration;


namespace NorleZo.Fiscalisation.Implementation.Romania
{
    public static class FiscalResponseRomania
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object?> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException(nameof(additionalFields));
            }
            
            // GetMethods with no flags returns the public instance and static methods declared on
            // this type, and the IsStatic and IsPublic tests keep the static ones, whose names act
            // as required field names.
            foreach (var member in typeof(FiscalResponseRomania).GetMethods())
            {
                if (member.IsStatic && member.IsPublic && member.Name != nameof(CheckCountryAdditionalFields) && member.Name != nameof(GetFiscalResponseRomania))
                {
                    if (!additionalFields.ContainsKey(member.Name))
                    {
                        throw new MissingMemberException($"Field '{member.Name}' does not exist.");
                    }
                }
            }
        }

        public static FiscalResponse GetFiscalResponseRomania(
            Int32 fiscalisationDocumentNumber,
            List<DocumentTaxPosition> taxPositions,
            Int64 fiscalDocumentStartTime,
            String signature,
            String cashRegisterId,
            String printMessage,
            String errorDescription,
            //Romania-specific parameters
            String usermessage = "")
        {
            Dictionary<string, object?> additionalFields = new Dictionary<string, object?>
            {
            };

            // The document number is passed both as a number and as text, so 42 also becomes "42";
            // the trailing nulls leave the remaining FiscalResponse slots unset.
            return new FiscalResponse(
                FiscalCountry.Romania,
                fiscalisationDocumentNumber,
                fiscalisationDocumentNumber.ToString(),
                taxPositions,
                fiscalDocumentStartTime,
                signature,
                cashRegisterId,
                printMessage,
                new Dictionary<string, string>(),
                additionalFields,
                usermessage,
                errorDescription,
                null,
                null,
                null);
        }


    }
}
