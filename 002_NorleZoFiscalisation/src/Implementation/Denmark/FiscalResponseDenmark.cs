/*
 * Builds Denmark fiscal responses and reads their country-specific values back. The factory stores
 * KeyVersion and SignedData in the response's additional fields under keys equal to the names of
 * the two extension accessors, and those accessors cast the entries to string.
 * CheckCountryAdditionalFields uses reflection to turn the accessor names into required keys.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    public static class FiscalResponseDenmark
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException(nameof(additionalFields));

            // GetMethods without FlattenHierarchy returns only methods declared on this class, so
            // the required names are currently KeyVersion and SignedData.
            MethodInfo[] methodInfos = typeof(FiscalResponseDenmark).GetMethods(BindingFlags.Public | BindingFlags.Static);
            foreach (MethodInfo mInfo in methodInfos)
            {
                // The two non-accessor methods are excluded, so any other public static method
                // added to this class becomes a required key.
                if (mInfo.Name == nameof(CheckCountryAdditionalFields) || mInfo.Name == nameof(GetFiscalResponseDenmark))
                    continue;

                if (!additionalFields.ContainsKey(mInfo.Name))
                    throw new MissingMemberException("Field '" + mInfo.Name + "' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponseDenmark(int fiscalisationDocumentNumber,  List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime, string signature, string cashRegisterId,
            string printMessage, string errorDescription, string keyVersion, string signedData)
        {
            var additionalFields = new Dictionary<string, object>();
            additionalFields.Add(nameof(FiscalResponseDenmark.KeyVersion), keyVersion);
            additionalFields.Add(nameof(FiscalResponseDenmark.SignedData), signedData);

            // The document number is passed both as an int and in its string form, for example 42
            // and "42".
            return new FiscalResponse(FiscalCountry.Denmark, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions,
                fiscalDocumentStartTime, signature, cashRegisterId, printMessage, errorDescription: errorDescription, additionalFields: additionalFields);
        }

        /// <summary>
        /// The indexer throws if the key is absent, and the cast throws if the stored value is not
        /// a string; a stored null returns null.
        /// </summary>
        public static string KeyVersion(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(KeyVersion)];

        public static string SignedData(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(SignedData)];
    }
}
