/*
 * Builds Serbian fiscal responses whose six extras are stored as strings in the additional-fields
 * dictionary: invoice number, QR code, invoice counter and its extension, verification URL and SDC
 * date-time. GetFiscalResponseSerbia fills the dictionary, checks it with
 * CheckCountryAdditionalFields and creates the FiscalResponse using a caller-supplied document
 * number string. The six extension methods read the values back by key.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Serbia
{
    public static class FiscalResponseSerbia
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException("additionalFields");
            }

            // Every other public static method counts, including the obsolete QrCode accessor, so
            // its key must stay in the dictionary for as long as that method exists.
            foreach (var field in typeof(FiscalResponseSerbia).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.Name == "CheckCountryAdditionalFields" || field.Name == "GetFiscalResponseSerbia")
                    continue;
                if (!additionalFields.ContainsKey(field.Name))
                    throw new MissingMemberException("Field '" + field.Name + "' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponseSerbia(int fiscalisationDocumentNumber,
            string fiscalDocumentNumber,
            List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime,
            string signature,
            string cashRegisterId,
            string printMessage,
            string errorDescription,
            string invoiceNr,
            string qrCode,
            string invoiceCounter,
            string invoiceCounterExtension,
            string verificationUrl,
            string sdcDateTime)
        {
            var additionalFields = new Dictionary<string, object>
            {
                {"InvoiceNr", invoiceNr},
                {"QrCode", qrCode},
                {"InvoiceCounter", invoiceCounter},
                {"InvoiceCounterExtension", invoiceCounterExtension},
                {"VerificationUrl", verificationUrl},
                {"SdcDateTime", sdcDateTime}
            };

            // If any of the six accessor names has no key, this raises MissingMemberException
            // before the response is created.
            CheckCountryAdditionalFields(new ReadOnlyDictionary<string, object>(additionalFields));

            // The QR code is also passed to the constructor's own qrCode parameter, so it is held
            // both there and in the extras. The string document number is used as given, not
            // derived from the integer.
            return new FiscalResponse(FiscalCountry.Serbia, fiscalisationDocumentNumber, fiscalDocumentNumber, taxPositions,
                fiscalDocumentStartTime, signature, cashRegisterId, printMessage, null,
                additionalFields, null, errorDescription, qrCode: qrCode);
        }

        public static string InvoiceNr(this FiscalResponse fiscalResponse)
        {
            // Each accessor casts to string, so a non-string value under its key throws
            // InvalidCastException, and a null comes back as null.
            return (string)fiscalResponse.AdditionalFields["InvoiceNr"];
        }

        [Obsolete("Use QrCode property of agnostic fiscal response instead.")]
        public static string QrCode(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["QrCode"];
        }

        public static string InvoiceCounter(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["InvoiceCounter"];
        }

        public static string InvoiceCounterExtension(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["InvoiceCounterExtension"];
        }

        public static string VerificationUrl(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["VerificationUrl"];
        }

        public static string SdcDateTime(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["SdcDateTime"];
        }
    }
}
