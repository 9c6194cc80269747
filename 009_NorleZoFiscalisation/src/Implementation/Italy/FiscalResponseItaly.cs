/*
 * Builds Italian fiscal responses and reads their country-specific values back through extension
 * methods. Each value is stored in the additional fields under a key equal to its accessor's
 * method name. A reflection check confirms a field set holds every such key, so a new public
 * static accessor also needs an entry in GetFiscalResponseItaly.
 */
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Italy
{
    public static class FiscalResponseItaly
    {
        /// <summary>
        /// Throws ArgumentNullException on null and MissingMemberException naming an absent key;
        /// only keys are checked, so a null value passes.
        /// </summary>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException(nameof(additionalFields));

            // Without FlattenHierarchy, only methods declared here are returned, and the two
            // non-accessor methods are skipped by name.
            foreach (MethodInfo method in typeof(FiscalResponseItaly).GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                if (method.Name != nameof(CheckCountryAdditionalFields) && method.Name != nameof(GetFiscalResponseItaly))
                {
                    if (!additionalFields.ContainsKey(method.Name))
                        throw new MissingMemberException($"Field '{method.Name}' does not exist.");
                }
            }
        }

        public static FiscalResponse GetFiscalResponseItaly(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string qrCode, string printerSerial, string zReportNumber)
        {
            // Keys use nameof of the accessors, so they match what the check and the getters look
            // up.
            Dictionary<string, object> additionalFields = new Dictionary<string, object>
            {
                {nameof(QrCode), qrCode},

                {nameof(PrinterSerial), printerSerial},

                {nameof(ZReportNumber), zReportNumber},
            };

            // The document number is also passed as its decimal text, for example 42 becomes "42";
            // printing fields start empty.
            return new FiscalResponse(
                fiscalCountry: Configuration.FiscalCountry.Italy,
                fiscalisationDocumentNumber: fiscalisationDocumentNumber,
                fiscalDocumentNumber: $"{fiscalisationDocumentNumber}",
                taxPositions: taxPositions,
                fiscalDocumentStartTime: fiscalDocumentStartTime,
                signature: signature,
                cashRegisterId: cashRegisterId,
                printMessage: printMessage,
                printingFields: new Dictionary<string, string>(),
                additionalFields: additionalFields,
                errorDescription : errorDescription
            );
        }

        /// <summary>
        /// Casts the stored value to string, so a non-string value fails the cast; the key must
        /// exist, which CheckCountryAdditionalFields verifies.
        /// </summary>
        public static string QrCode(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(QrCode)];

        public static string PrinterSerial(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(PrinterSerial)];

        public static string ZReportNumber(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(ZReportNumber)];
    }

}
