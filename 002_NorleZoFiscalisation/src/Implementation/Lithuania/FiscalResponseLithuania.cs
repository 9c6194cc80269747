/*
 * Builds Lithuanian fiscal responses and reads their country-specific values back.
 * GetFiscalResponseLithuania packs four Lithuania-only values into an additional-fields dictionary
 * under fixed string keys. It then verifies the dictionary and passes it to the shared
 * FiscalResponse constructor. The extension accessors read the same keys back. The check uses
 * reflection, so the accessor method names are themselves the list of required keys, and the
 * builder and accessors must always be changed together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public static class FiscalResponseLithuania
    {
        //List of required additional fields for given country implementation
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null) throw new ArgumentNullException(nameof(additionalFields));

            //check if all country fields exists
            foreach (MethodInfo propertyInfo in typeof(FiscalResponseLithuania).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                // The two non-accessor public static methods are skipped by name; renaming either
                // one, or adding another public static helper, makes it be demanded as a field and
                // throws here.
                if (propertyInfo.Name == "CheckCountryAdditionalFields" || propertyInfo.Name == "GetFiscalResponseLithuania") continue;
                // Example: adding a public static accessor named Foo without a matching "Foo" key
                // in the builder makes every GetFiscalResponseLithuania call throw
                // MissingMemberException.
                if (!additionalFields.ContainsKey(propertyInfo.Name))
                    throw new MissingMemberException("Field '" + propertyInfo.Name + "' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponseLithuania(
            int fiscalDocumentNumber,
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
            string userMessage = ""
        )
        {
            var additionalFields = new Dictionary<string, object>();
            //Required in every receipt:
            additionalFields.Add("SecurityModuleNr", securityModuleNr);
            // Key strings must match the accessor method names exactly, since the check compares
            // against MethodInfo.Name.
            additionalFields.Add("ReceiptCode", receiptCode);
            additionalFields.Add("QrCode", qrCode);
            // Stored as a boxed int; the ClosingReportNumber accessor unboxes with an int cast, so
            // the stored type must stay int.
            additionalFields.Add("ClosingReportNumber", closingReportNumber);
            //check if all fields present
            CheckCountryAdditionalFields(new ReadOnlyDictionary<string, object>(additionalFields));
            // The numeric document number is also passed as its decimal string, e.g. 42 becomes
            // "42".
            return new FiscalResponse(
                FiscalCountry.Lithuania,
                fiscalDocumentNumber,
                fiscalDocumentNumber.ToString(),
                taxPositions,
                fiscalDocumentStartTime, 
                signature, 
                cashRegisterId, 
                printMessage, 
                additionalFields, 
                userMessage,
                errorDescription);
        }

        /// <summary>
        /// Each accessor indexes AdditionalFields directly, so a response built elsewhere without
        /// the key throws KeyNotFoundException instead of returning null.
        /// </summary>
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
            // An unboxing cast: a value stored as long or string here would throw
            // InvalidCastException.
            return (int)fiscalResponse.AdditionalFields["ClosingReportNumber"];
        }
    }
}
