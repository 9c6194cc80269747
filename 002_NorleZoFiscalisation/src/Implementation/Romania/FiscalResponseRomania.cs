/*
 * Builds Romanian fiscal responses and checks a response's additional fields against a set of
 * required keys. The required keys are the names of this class's other public static methods. Both
 * members are static and independent, and the class keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    public static class FiscalResponseRomania
    {
        /// <summary>
        /// Reflection supplies the required keys, so adding any public static method to this class
        /// makes a key with its name mandatory. A missing key throws MissingMemberException, and
        /// extra keys are ignored.
        /// </summary>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null) throw new ArgumentNullException(nameof(additionalFields));
            MethodInfo[] methods = typeof(FiscalResponseRomania).GetMethods(BindingFlags.Static
                | BindingFlags.Public);
            foreach (MethodInfo info in methods)
            {
                // The checker and the factory are skipped because they are not field names.
                if (info.Name == nameof(CheckCountryAdditionalFields)
                    || info.Name == nameof(GetFiscalResponseRomania)) continue;
                if (!additionalFields.ContainsKey(info.Name))
                {
                    throw new MissingMemberException("Field '" + info.Name + "' does not exist.");
                }
            }
        }

#pragma warning disable SA1601 // ElementDocumentationMustBeSpecified
        public static FiscalResponse GetFiscalResponseRomania(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime,
#pragma warning restore SA1601 // ElementDocumentationMustBeSpecified
            string signature, string cashRegisterId, string printMessage,
            string errorDescription, string usermessage = "")
        {
            Dictionary<string, object> additionalProperties = new Dictionary<string, object>();

            // The document number is passed twice, as the int and as its string form (42 becomes
            // "42"). An empty additional-properties dictionary is always attached.
            return new FiscalResponse(FiscalCountry.Romania, fiscalisationDocumentNumber,
                fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature, cashRegisterId,
                printMessage, additionalProperties, usermessage, errorDescription, null);
        }
    }
}
