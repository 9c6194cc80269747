/*
 * Builds and reads France-specific fiscal responses that keep their extra values in
 * AdditionalFields, under keys equal to the accessor method names. GetFiscalResponseFrance fills
 * the five keys and checks them with CheckCountryAdditionalFields before it creates the
 * FiscalResponse. Callers later read the values back through the extension accessors. Because the
 * check finds its required keys by reflection, the key set and the accessor methods stay tied
 * together.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Exceptions;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.France
{
    public static class FiscalResponseFrance
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null) throw new ArgumentNullException(nameof(additionalFields));
            // Without FlattenHierarchy only methods declared here are returned, so every public
            // static method except the two skipped below names a required key. Adding any new
            // public static method here therefore adds a required key.
            foreach (MethodInfo field in typeof(FiscalResponseFrance).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.Name == nameof(CheckCountryAdditionalFields) || field.Name == nameof(GetFiscalResponseFrance)) continue;
                // Only the presence of each key is checked, so a null string value passes.
                if (!additionalFields.ContainsKey(field.Name)) throw new MissingMemberException("Field '" + field.Name + "' does not exist.");
            }
        }

        /// <summary>
        /// Each accessor throws KeyNotFoundException when its key is absent and
        /// InvalidCastException when the stored value has another type, for example a long stored
        /// under ReprintCount.
        /// </summary>
        public static string FiscalMark(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(FiscalMark)];
        public static string Siret(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(Siret)];
        public static int ReprintCount(this FiscalResponse fiscalResponse) => (int)fiscalResponse.AdditionalFields[nameof(ReprintCount)];
        public static string DocumentNumber(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(DocumentNumber)];
        public static string SignedData(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(SignedData)];

        public static FiscalResponse GetFiscalResponseFrance(int fiscalDocumentNumber, List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string fiscalMark, string siret, int reprintCount, string documentNumber, string signedData, string userMessage = "")
        {
            var additionalFields = new Dictionary<string, object>();
            additionalFields.Add(nameof(FiscalMark), fiscalMark);
            additionalFields.Add(nameof(Siret), siret);
            additionalFields.Add(nameof(ReprintCount), reprintCount);
            additionalFields.Add(nameof(DocumentNumber), documentNumber);
            additionalFields.Add(nameof(SignedData), signedData);
            CheckCountryAdditionalFields(new ReadOnlyDictionary<string, object>(additionalFields));

            // The document number is passed both as the int and as its text, so 42 is stored as 42
            // and as "42".
            return new FiscalResponse(
                FiscalCountry.France,
                fiscalDocumentNumber,
                fiscalDocumentNumber.ToString(),
                taxPositions,
                fiscalDocumentStartTime,
                signature,
                cashRegisterId,
                printMessage,
                additionalFields,
                userMessage,
                errorDescription
            );
        }
    }
}
