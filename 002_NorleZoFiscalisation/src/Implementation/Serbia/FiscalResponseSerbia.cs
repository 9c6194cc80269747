/*
 * Builds Serbian fiscal responses and reads their country-specific values back.
 * GetFiscalResponseSerbia packs six values into the response's AdditionalFields under fixed keys,
 * and each extension accessor reads one key back, cast to string. CheckCountryAdditionalFields
 * uses reflection to treat the name of every other public static method as a required key. So a
 * new accessor needs a key with exactly its name added in GetFiscalResponseSerbia, or building a
 * response fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Serbia
{
    /// <summary>
    /// Some helpers to get country specific response values from fiscal printer response
    /// </summary>
    public static class FiscalResponseSerbia
    {
        /// <summary>
        /// Check is json of additional fields correct for country
        /// </summary>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            // GetFiscalResponseSerbia never passes null here. This guard is for other callers.
            if (additionalFields == null)
                throw new ArgumentNullException(nameof(additionalFields));

            // Without FlattenHierarchy, static methods inherited from object, such as Equals, are
            // not returned. Only the methods declared in this class are checked.
            var methods = typeof(FiscalResponseSerbia).GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            // Each accessor's method name doubles as its dictionary key. For example, the method
            // QrCode needs the key "QrCode".
            foreach (var method in methods)
            {
                // These two are not accessors. Any other public static method added to this class
                // must also be excluded here, or it would be demanded as a key.
                if (method.Name == nameof(CheckCountryAdditionalFields) || method.Name == nameof(GetFiscalResponseSerbia))
                    continue;

                // Only the key's presence is checked. A null value or a value of another type
                // passes, and extra keys are allowed.
                if (!additionalFields.ContainsKey(method.Name))
                    throw new MissingMemberException($"Field '{method.Name}' does not exist.");
            }
        }

        /// <summary>
        /// Get response from country
        /// </summary>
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
            // Keys must match the accessor names exactly, since the default string comparer is
            // case-sensitive. Values may be null.
            var additionalFields = new Dictionary<string, object> {
                { "InvoiceNr", invoiceNr },
                { "QrCode", qrCode },
                { "InvoiceCounter", invoiceCounter },
                { "InvoiceCounterExtension", invoiceCounterExtension },
                { "VerificationUrl", verificationUrl },
                { "SdcDateTime", sdcDateTime }
            };
            // The keys are checked before the response is built, so a key missing for an accessor
            // shows up as an exception here rather than later when the value is read.
            CheckCountryAdditionalFields(new ReadOnlyDictionary<string, object>(additionalFields));
            // The dictionary itself is passed on, not the read-only wrapper used for the check.
            return new FiscalResponse(FiscalCountry.Serbia, fiscalisationDocumentNumber, fiscalDocumentNumber, taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage, additionalFields, errorDescription: errorDescription);
        }

        /// <summary>
        /// Invoice number
        /// </summary>
        public static string InvoiceNr(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields["InvoiceNr"];
        /// <summary>
        /// Qr code
        /// </summary>
        public static string QrCode(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields["QrCode"];
        /// <summary>
        /// Invoice counter
        /// </summary>
        public static string InvoiceCounter(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields["InvoiceCounter"];
        /// <summary>
        /// Invoice counter extension
        /// </summary>
        public static string InvoiceCounterExtension(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields["InvoiceCounterExtension"];
        /// <summary>
        /// Verification url
        /// </summary>
        public static string VerificationUrl(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields["VerificationUrl"];
        /// <summary>
        /// Time when qr code was produced
        /// </summary>
        public static string SdcDateTime(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields["SdcDateTime"];
    }
}
