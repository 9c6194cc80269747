/*
 * Builds Lithuanian fiscal responses that keep four extras in the additional-fields dictionary:
 * security module number, receipt code, QR code and closing report number.
 * GetFiscalResponseLithuania fills the dictionary, checks it with CheckCountryAdditionalFields and
 * then creates the FiscalResponse. The four extension methods read the values back under the same
 * keys. If an accessor is added without its key, every construction throws.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public static class FiscalResponseLithuania
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException("additionalFields");
            }

            foreach (var field in typeof(FiscalResponseLithuania).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.Name == "CheckCountryAdditionalFields" || field.Name == "GetFiscalResponseLithuania")
                    continue;
                if (!additionalFields.ContainsKey(field.Name))
                    throw new MissingMemberException("Field '" + field.Name + "' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponseLithuania(int fiscalDocumentNumber,
            List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime,
            string signature,
            string cashRegisterId,
            string printMessage,
            string errorDescription,
            string securityModuleNr,
            string receiptCode,
            string qrCode,
            int closingReportNumber,
            string userMessage = "")
        {
            // Each key must equal its accessor's method name exactly, because both the reflection
            // check and the accessors look values up by those names.
            var additionalFields = new Dictionary<string, object>
            {
                {"SecurityModuleNr", securityModuleNr},
                {"ReceiptCode", receiptCode},
                {"QrCode", qrCode},
                {"ClosingReportNumber", closingReportNumber}
            };

            // Runs before the response is created, so a missing key raises MissingMemberException
            // here rather than later in an accessor.
            CheckCountryAdditionalFields(new ReadOnlyDictionary<string, object>(additionalFields));

            // The integer number is also passed as its string form, so 7 is passed as "7". The
            // optional user message defaults to an empty string.
            return new FiscalResponse(FiscalCountry.Lithuania, fiscalDocumentNumber, fiscalDocumentNumber.ToString(), taxPositions,
                fiscalDocumentStartTime, signature, cashRegisterId, printMessage,
                printingFields: null, additionalFields: additionalFields, userMessage: userMessage, errorDescription: errorDescription);
        }

        public static string SecurityModuleNr(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["SecurityModuleNr"];
        }

        public static string ReceiptCode(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["ReceiptCode"];
        }

        public static string QrCode(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["QrCode"];
        }

        public static int ClosingReportNumber(this FiscalResponse fiscalResponse)
        {
            // The factory stores this value as a boxed int, so it is unboxed with an int cast
            // rather than a string cast.
            return (int)fiscalResponse.AdditionalFields["ClosingReportNumber"];
        }
    }
}
