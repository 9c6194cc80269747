using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Croatia
{
    /// <summary>
    ///     Class that holds extension methods related to croatian fiscal implementation.
    /// </summary>
    public static class FiscalResponseCroatia
    {
        /// <summary>
        ///     Method validates existence of additional fiscal fields in dictionary for concrete country.
        /// </summary>
        /// <param name="additionalFields">Additional fields of fiscal implementation.</param>
        /// <exception cref="ArgumentNullException">Thrown when null argument given.</exception>
        /// <exception cref="MissingMemberException">Thrown when field with certain name is not found.</exception>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException(nameof(additionalFields));
            }

            // Every public static method of this class counts as a required key, so a new public
            // extension method makes its name mandatory in the dictionary.
            MethodInfo[] methods = typeof(FiscalResponseCroatia).GetMethods(BindingFlags.Public | BindingFlags.Static);

            foreach (MethodInfo methodInfo in methods)
            {
                // These two are the check and the factory, not field readers, so they have no
                // matching key and are skipped.
                if (methodInfo.Name == nameof(CheckCountryAdditionalFields) ||
                    methodInfo.Name == nameof(GetFiscalResponseCroatia))
                {
                    continue;
                }

                // The lookup matches exact method names, so a renamed reader without a renamed key
                // fails here with MissingMemberException.
                if (!additionalFields.ContainsKey(methodInfo.Name))
                {
                    throw new MissingMemberException($"Field '{methodInfo.Name}' does not exist.");
                }
            }
        }

        /// <summary>
        ///     Method creates fiscal response with country specific additional fields.
        /// </summary>
        public static FiscalResponse GetFiscalResponseCroatia(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage,
            string errorDescription, string protectiveMark, string qrCode)
        {
            // Keys are taken from the reader method names, which keeps them in step with the check
            // above and with the lookups in ProtectiveMark and QrCode.
            var additionalFields = new Dictionary<string, object>
            {
                { nameof(ProtectiveMark), protectiveMark },
                { nameof(QrCode), qrCode }
            };

            // The protective mark is stored under ZKI and the signature under JIR; both are also
            // passed on to FiscalResponse separately.
            var signingProperties = new Dictionary<string, string> { { "ZKI", protectiveMark }, { "JIR", signature } };

            // The document number is passed both as an int and as its string form, so both always
            // carry the same value.
            return
                new FiscalResponse(FiscalCountry.Croatia, fiscalisationDocumentNumber,
                                   fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime,
                                   signature, cashRegisterId, printMessage, signingProperties, additionalFields,
                                   errorDescription: errorDescription, qrCode: qrCode);
        }

        /// <summary>
        ///     Extension method for getting croatian ZKI protective mark.
        /// </summary>
        public static string ProtectiveMark(this FiscalResponse fiscalResponse)
        {
            // The indexer throws KeyNotFoundException when the response was not built by
            // GetFiscalResponseCroatia, and the cast fails for a non-string value.
            return (string)fiscalResponse.AdditionalFields[nameof(ProtectiveMark)];
        }


        /// <summary>
        ///     Extension method for getting QR code from fiscal response.
        /// </summary>
        [Obsolete("Use QrCode property of agnostic fiscal response instead.")]
        public static string? QrCode(this FiscalResponse fiscalResponse)
        {
            // The cast allows null, but a missing key still throws.
            return (string?)fiscalResponse.AdditionalFields[nameof(QrCode)];
        }
    }
}
