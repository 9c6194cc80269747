using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    /// <summary>
    /// Extends fiscal response for Austria
    /// </summary>
    public static class FiscalResponseAustria
    {
        /// <summary>
        /// Following additionalFields are defined in response:
        /// 'QrCode' (string) qr code string
        /// </summary>
        /// <param name="additionalFields">additional fields from fiscal response (FiscalResponse.AdditionalFields)</param>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException("additionalFields");

            // QrCode is the only required key derived from the getter names.
            foreach (MethodInfo ae in (typeof(FiscalResponseAustria)).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (ae.Name == "CheckCountryAdditionalFields" || ae.Name == "GetFiscalResponseAustria")
                    continue;

                if (!additionalFields.ContainsKey(ae.Name))
                    throw new MissingMemberException("Field '" + ae.Name + "' does not exist.");
            }
        }

        /// <summary>
        /// Gets the fiscal response Austria.
        /// </summary>
        /// <param name="fiscalisationDocumentNumber">The fiscalisation document number.</param>
        /// <param name="fiscalDocumentNumber">The fiscal document number.</param>
        /// <param name="taxPositions">The tax positions.</param>
        /// <param name="fiscalDocumentStartTime">The fiscal document start time.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="cashRegisterId">The cash register identifier.</param>
        /// <param name="printMessage">The print message.</param>
        /// <param name="errorDescription">The error description.</param>
        /// <param name="qrCode">The qr code field.</param>
        /// <returns></returns>
        public static FiscalResponse GetFiscalResponseAustria(int fiscalisationDocumentNumber, string fiscalDocumentNumber, List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string qrCode)
        {
            var countrySpecificValues = new Dictionary<string, object>()
            {
                { "QrCode",  qrCode }
            };
            // Unlike the other countries, the document number text is passed in separately rather
            // than derived from the int.
            return new FiscalResponse(FiscalCountry.Austria, fiscalisationDocumentNumber, fiscalDocumentNumber, taxPositions, fiscalDocumentStartTime,
                signature, cashRegisterId, printMessage, new Dictionary<string, string>(), countrySpecificValues, null, errorDescription, qrCode: qrCode);
        }

        /// <summary>
        /// Gets the value of qr code field from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        [Obsolete("Use QrCode property of agnostic fiscal response instead.")]
        public static string QrCode(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["QrCode"];
        }
    }
}
