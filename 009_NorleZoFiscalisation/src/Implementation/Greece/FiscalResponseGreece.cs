/*
 * Builds Greek fiscal responses and reads their country-specific extras back.
 * GetFiscalResponseGreece stores the invoice UID and the authentication code in the
 * additional-fields dictionary of a FiscalResponse. The InvoiceUid and AuthenticationCode
 * extension methods read them back under the same keys. CheckCountryAdditionalFields requires one
 * key for each public static accessor, so a new accessor needs a matching key written by the
 * factory.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Greece
{
    public static class FiscalResponseGreece
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException("additionalFields");
            }

            // Each public static method name, apart from the two skipped below, is a required key.
            // Here that means InvoiceUid and AuthenticationCode, and the first one that is missing
            // raises MissingMemberException.
            foreach (var field in typeof(FiscalResponseGreece).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.Name == "CheckCountryAdditionalFields" || field.Name == "GetFiscalResponseGreece")
                    continue;
                if (!additionalFields.ContainsKey(field.Name))
                    throw new MissingMemberException("Field '" + field.Name + "' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponseGreece(int fiscalisationDocumentNumber,
                                           List<DocumentTaxPosition> taxPositions,
                                           long fiscalDocumentStartTime,
                                           string signature,
                                           string cashRegisterId,
                                           string printMessage,
                                           string errorDescription,
                                           string qrCode,
                                           string invoiceUid,
                                           string authenticationCode
                                           )
        {
            var additionalFields = new Dictionary<string, object>();
            additionalFields.Add("InvoiceUid", invoiceUid);
            additionalFields.Add("AuthenticationCode", authenticationCode);
            // The document number goes in both as the integer and as its decimal string, so 1234
            // is passed as 1234 and as "1234".
            return new FiscalResponse(FiscalCountry.Greece, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage, null,
                additionalFields, null, errorDescription, qrCode: qrCode);
        }

        public static string InvoiceUid(this FiscalResponse fiscalResponse)
        {
            // The cast throws InvalidCastException if the stored value is not a string, and a
            // stored null comes back as null.
            return (string)fiscalResponse.AdditionalFields["InvoiceUid"];
        }

        public static string AuthenticationCode(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["AuthenticationCode"];
        }
    }
}
