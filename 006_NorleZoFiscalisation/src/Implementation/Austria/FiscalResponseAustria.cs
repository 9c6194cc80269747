using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    /// <summary>
    /// Helper class for Austrian FiscalResponse AdditionalFields
    /// </summary>
    /// <exception cref="ArgumentNullException">
    /// Thrown when additionalfields collection is null
    /// </exception>
    /// <exception cref="MissingMemberException">
    ///  Thrown when the fields in additionalFields doesn't match with the members in this class.
    /// </exception>
    public static class FiscalResponseAustria
    {
        /// <summary>
        /// Checks if the additionalFields collection contains all the Austrian additional field names
        /// </summary>
        /// <param name="additionalFields">The additional fields dictionary that should be checked</param>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException(nameof(additionalFields));
            }

            // Every public static method except the two excluded below counts as a required field
            // name, so adding an extension accessor adds a required key.
            var requiredFields = typeof(FiscalResponseAustria).GetMethods(BindingFlags.Public | BindingFlags.Static);
            foreach (var responseField in requiredFields)
            {
                // These two are helpers, not field accessors, and must be excluded or every check
                // would fail.
                if (responseField.Name != nameof(CheckCountryAdditionalFields) &&
                    responseField.Name != nameof(GetFiscalResponseAustria) &&
                    !additionalFields.ContainsKey(responseField.Name))
                {
                    throw new MissingMemberException($"Field '{responseField.Name}' does not exist.");
                }
            }
        }

        public static FiscalResponse GetFiscalResponseAustria(
            int fiscalisationDocumentNumber,
            string fiscalDocumentNumber,
            List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime,
            string signature,
            string cashRegisterId,
            string printMessage,
            string errorDescription,
            string qrCode)

        {

            // Keys use nameof of the accessor so CheckCountryAdditionalFields finds each one by
            // method name.
            Dictionary<string, object> additionalFields = new Dictionary<string, object>
            {
                { nameof(QrCode), qrCode }
                // Additional fields should be added here, further sub-methods must be created for getting and setting values.
            };

            // The QR code is passed both inside the additional fields and as its own argument, so
            // the obsolete accessor and the agnostic property read the same value.
            return new FiscalResponse(
                FiscalCountry.Austria,
                fiscalisationDocumentNumber,
                fiscalDocumentNumber,
                taxPositions,
                fiscalDocumentStartTime,
                signature,
                cashRegisterId,
                printMessage,
                new Dictionary<string, string>(),
                additionalFields,
                null,
                errorDescription,
                null,
                qrCode,
                null);
            
        }

        /// <summary>
        /// It returns the fiscal token printed as Qr-Code.
        /// </summary>
        [Obsolete("Use QrCode property of agnostic fiscal response instead.")] 
        public static string QrCode(this FiscalResponse fiscalResponse) => (string)fiscalResponse.AdditionalFields[nameof(QrCode)];
    }
}
