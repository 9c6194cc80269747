/*
 * Builds Denmark fiscal responses and reads their country-specific values back.
 * GetFiscalResponseDenmark stores the key version and signed data in the response's additional
 * fields, keyed by the names of the extension methods that later read them.
 * CheckCountryAdditionalFields uses reflection to require one key for each of those reader
 * methods, so a new public static reader needs a matching entry in the factory, or the check
 * throws.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    public static class FiscalResponseDenmark
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields is null)
            {
                throw new ArgumentNullException(nameof(additionalFields));
            }

            // Without FlattenHierarchy, reflection returns only the public static methods declared
            // here; excluding the check and the factory leaves KeyVersion and SignedData, and each
            // name must appear as a key.
            foreach (var fieldInfo in typeof(FiscalResponseDenmark).GetMethods(BindingFlags.Public | BindingFlags.Static)
                                                                .Where(a => a.Name is not nameof(CheckCountryAdditionalFields) and not nameof(GetFiscalResponseDenmark)).ToList())
            {
                if (!additionalFields.ContainsKey(fieldInfo.Name))
                {
                    throw new MissingMemberException("Field '" + fieldInfo.Name + "' does not exist.");
                }
            }
        }
        /// <summary>
        /// The document number is passed both as a number and as its string form, and the
        /// additional fields are keyed with nameof, so the readers below find them.
        /// </summary>
        public static FiscalResponse GetFiscalResponseDenmark(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string? errorDescription, string keyVersion, string signedData)
        {
            return new FiscalResponse(FiscalCountry.Denmark, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage, new Dictionary<string, string>(), new Dictionary<string, object>
            {
                {nameof(KeyVersion),keyVersion },
                {nameof(SignedData),signedData },
            }, errorDescription: errorDescription);
        }
        /// <summary>
        /// Casts the stored value to string; it expects GetFiscalResponseDenmark to have set the
        /// key.
        /// </summary>
        public static string KeyVersion(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields[nameof(KeyVersion)];
        }
        public static string SignedData(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields[nameof(SignedData)];
        }
    }
}
