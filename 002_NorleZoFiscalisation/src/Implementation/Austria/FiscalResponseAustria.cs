/*
 * Builds Austrian fiscal responses and reads back their country-specific extra fields.
 * GetFiscalResponseAustria stores the QR code under the key "QrCode" in the additional fields, and
 * the QrCode extension reads it back by that key. CheckCountryAdditionalFields verifies a
 * response's fields by reflection, so each new public static accessor needs its key added in the
 * builder too.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    public static class FiscalResponseAustria
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException(nameof(additionalFields));

            // Every public static method other than the two named here is treated as a field
            // accessor whose method name must be a key; currently that is only QrCode.
            foreach (var method in typeof(FiscalResponseAustria).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name == nameof(CheckCountryAdditionalFields) || method.Name == nameof(GetFiscalResponseAustria))
                    continue;

                if (!additionalFields.ContainsKey(method.Name))
                    throw new MissingMemberException("Field '" + method.Name + "' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponseAustria(int fiscalisationDocumentNumber,
            string fiscalDocumentNumber, List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature,
            string cashRegisterId, string printMessage, string errorDescription, string qrCode)
        {
            var additionalFields = new Dictionary<string, object> {{nameof(QrCode), qrCode}};

            return new FiscalResponse(FiscalCountry.Austria,
                fiscalisationDocumentNumber,
                fiscalDocumentNumber,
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
        /// The cast is unchecked, so the stored value must be a string or null.
        /// </summary>
        public static string QrCode(this FiscalResponse fiscalResponse) => (string) fiscalResponse.AdditionalFields[nameof(QrCode)];
    }
}
