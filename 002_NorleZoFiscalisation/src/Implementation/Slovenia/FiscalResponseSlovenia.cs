/*
 * Builds Slovenian fiscal responses that carry a protective mark in their additional fields, and
 * reads that mark back through an extension method. The mark is stored under the accessor's own
 * name, and the check method uses reflection to require a dictionary key for each public static
 * accessor. So adding an accessor here adds a required field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Slovenia
{
    public static class FiscalResponseSlovenia
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, dynamic> additionalFields)
        {
            if (additionalFields == null) throw new ArgumentNullException(nameof(additionalFields));

            // Skipping the two builder and check methods leaves only accessor methods, so each
            // accessor's name must appear as a key.
            foreach (var method in typeof(FiscalResponseSlovenia).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name == nameof(CheckCountryAdditionalFields) || method.Name == nameof(GetFiscalResponseSlovenia))
                    continue;
                if (!additionalFields.ContainsKey(method.Name))
                    throw new MissingMemberException($"Field '{method.Name}' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponseSlovenia(
            int fiscalisationDocumentNumber,
            List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime,
            string signature,
            string cashRegisterId,
            string printMessage,
            string errorDescription,
            string protectiveMark)
        {
            // The key is taken from the accessor's name, so the builder, the check and the
            // accessor all agree on it.
            var additionalFields = new Dictionary<string, dynamic> {{nameof(ProtectiveMark), protectiveMark}};

            return new FiscalResponse(
                FiscalCountry.Slovenia,
                fiscalisationDocumentNumber,
                fiscalisationDocumentNumber.ToString(),
                taxPositions,
                fiscalDocumentStartTime,
                signature,
                cashRegisterId,
                printMessage,
                additionalFields,
                null,
                errorDescription,
                null);
        }

        /// <summary>
        /// Casts the stored value to string; CheckCountryAdditionalFields can be run first to
        /// confirm the key exists.
        /// </summary>
        public static string ProtectiveMark(this FiscalResponse fiscalResponse) =>
            (string) fiscalResponse.AdditionalFields[nameof(ProtectiveMark)];
    }
}
