using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Croatia
{
    /// <summary>
    /// Extends fiscal response for Croatia
    /// </summary>
    public static class FiscalResponseCroatia
    {
        /// <summary>
        /// Following additionalFields are defined in response:
        /// 'ProtectiveMark' (string)
        /// 'QrCode' (string) qr code string
        /// </summary>
        /// <param name="additionalFields">additional fields from fiscal response (FiscalResponse.AdditionalFields)</param>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException("additionalFields");

            // The required keys are ProtectiveMark and QrCode. The QrCode getter still counts as a
            // field while it is obsolete.
            foreach (MethodInfo ae in (typeof(FiscalResponseCroatia)).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (ae.Name == "CheckCountryAdditionalFields" || ae.Name == "GetFiscalResponseCroatia")
                    continue;

                if (!additionalFields.ContainsKey(ae.Name))
                    throw new MissingMemberException("Field '" + ae.Name + "' does not exist.");
            }
        }

        /// <summary>
        /// Gets the fiscal response Croatia.
        /// </summary>
        /// <param name="fiscalisationDocumentNumber">The fiscalisation document number.</param>
        /// <param name="taxPositions">The tax positions.</param>
        /// <param name="fiscalDocumentStartTime">The fiscal document start time.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="cashRegisterId">The cash register identifier.</param>
        /// <param name="printMessage">The print message.</param>
        /// <param name="errorDescription">The error description.</param>
        /// <param name="protectiveMark">The protective mark.</param>
        /// <param name="qrCode">The qr code field.</param>
        /// <returns></returns>
        public static FiscalResponse GetFiscalResponseCroatia(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string protectiveMark, string qrCode)
        {
            // Keys match the getter names, so that CheckCountryAdditionalFields would pass if it
            // were called.
            var countrySpecificValues = new Dictionary<string, object>()
            {
                { "ProtectiveMark", protectiveMark },
                { "QrCode",  qrCode }
            };
            // The protective mark is also exposed to the tax-authority message under the key
            // "ZKI". Changing either value means keeping the two consistent.
            var taxAuthMessage = new Dictionary<string, string>() { { "ZKI", protectiveMark } };
            // The QR code is stored twice: in the additional fields and in the standard QrCode
            // field.
            return new FiscalResponse(FiscalCountry.Croatia, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime,
                signature, cashRegisterId, printMessage, taxAuthMessage, countrySpecificValues, errorDescription: errorDescription, qrCode: qrCode);
        }

        /// <summary>
        /// Gets the value of protective mark field from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static string ProtectiveMark(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["ProtectiveMark"];
        }

        /// <summary>
        /// Gets the value of qr code field from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        [Obsolete("Use QrCode property of agnostic fiscal response instead.")]
        public static string QrCode(this FiscalResponse fiscalResponse)
        {
            // Reads the copy kept in the additional fields. The standard QrCode property holds the
            // same value.
            return (string) fiscalResponse.AdditionalFields["QrCode"];
        }
    }
}
