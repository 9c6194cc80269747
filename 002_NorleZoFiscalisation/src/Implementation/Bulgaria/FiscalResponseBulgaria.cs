/*
 * Builds Bulgarian fiscal responses and reads their printer serial, following the same pattern as
 * FiscalResponseAustria. The builder stores the serial under the key named after the PrinterSerial
 * accessor. CheckCountryAdditionalFields uses reflection to require such a key for each public
 * static method except itself and the builder.
 */
using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Bulgaria
{
    public static class FiscalResponseBulgaria
    {
        public static void CheckCountryAdditionalFields(System.Collections.ObjectModel.ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new System.ArgumentNullException(nameof(additionalFields));

            foreach (var method in typeof(FiscalResponseBulgaria).GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if (method.Name == nameof(CheckCountryAdditionalFields) || method.Name == nameof(GetFiscalResponseBulgaria))
                    continue;

                if (!additionalFields.ContainsKey(method.Name))
                    throw new System.MissingMemberException("Field '" + method.Name + "' does not exist.");
            }
        }

        /// <summary>
        /// The fiscal document number is the integer's text form, so 1042 becomes "1042".
        /// usermessage and printerSerial default to empty strings, so an omitted serial is stored
        /// as "" under its key rather than left out.
        /// </summary>
        public static FiscalResponse GetFiscalResponseBulgaria(
            int fiscalisationDocumentNumber,
            List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime,
            string signature,
            string cashRegisterId,
            string printMessage,
            string errorDescription,
            string usermessage = "",
            string printerSerial = "")
        {
            var additionalFields = new Dictionary<string, object> {{nameof(PrinterSerial), printerSerial}};

            return new FiscalResponse(
                FiscalCountry.Bulgaria,
                fiscalisationDocumentNumber,
                fiscalisationDocumentNumber.ToString(),
                taxPositions,
                fiscalDocumentStartTime,
                signature,
                cashRegisterId,
                printMessage,
                additionalFields,
                usermessage,
                errorDescription,
                null);
        }

        /// <summary>
        /// Reads by the same key the builder writes; the unchecked cast requires a string or null
        /// value.
        /// </summary>
        public static string PrinterSerial(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(PrinterSerial)];
    }
}
