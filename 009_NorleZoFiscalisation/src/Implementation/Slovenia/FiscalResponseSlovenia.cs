/*
 * Builds Slovenian fiscal responses with one extra, the protective mark, stored in the
 * additional-fields dictionary and read back by the ProtectiveMark extension method.
 * CheckCountryAdditionalFields requires one key for each accessor name it finds by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Slovenia
{
    // ReSharper disable once InconsistentNaming
    public static class FiscalResponseSlovenia
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException("additionalFields");
            }

            foreach (var field in typeof(FiscalResponseSlovenia).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                // ProtectiveMark is the only public static method that is not skipped, so the
                // dictionary must hold a ProtectiveMark key.
                if (field.Name == "CheckCountryAdditionalFields" || field.Name == "GetFiscalResponseSlovenia")
                    continue;
                if (!additionalFields.ContainsKey(field.Name))
                    throw new MissingMemberException("Field '" + field.Name + "' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponseSlovenia(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription,
            string protectiveMark, string qrCode)
        {
            var additionalFields = new Dictionary<string, object>
            {
                {"ProtectiveMark", protectiveMark}
            };

            // The QR code goes only to the constructor's qrCode parameter and not into the extras.
            // The integer document number is also passed as its decimal string.
            return new FiscalResponse(FiscalCountry.Slovenia, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(),
                taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage, null,
                additionalFields, null, errorDescription,qrCode: qrCode);
        }
        
        public static string ProtectiveMark(this FiscalResponse fiscalResponse)
        {
            // A null mark passed to the factory comes back as null.
            return (string) fiscalResponse.AdditionalFields["ProtectiveMark"];
        }
    }
}
