using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Canada
{
    /// <summary>
    /// Extends fiscal response for Canada
    /// </summary>
    public static class FiscalResponseCanada
    {
        /// <summary>
        /// Following additionalFields are defined in response:
        /// 'NoTrans' (string)
        /// 'DatTrans' (string)
        /// </summary>
        /// <param name="additionalFields">additional fields from fiscal response (FiscalResponse.AdditionalFields)</param>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException("additionalFields");

            // NoTrans and DatTrans are the required keys derived from the getter names.
            foreach (MethodInfo ae in (typeof(FiscalResponseCanada)).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (ae.Name == "CheckCountryAdditionalFields" || ae.Name == "GetFiscalResponseCanada")
                    continue;

                if (!additionalFields.ContainsKey(ae.Name))
                    throw new MissingMemberException("Field '" + ae.Name + "' does not exist.");
            }
        }

        /// <summary>
        /// Gets the fiscal response Canada.
        /// </summary>
        /// <param name="fiscalisationDocumentNumber">The fiscalisation document number.</param>
        /// <param name="taxPositions">The tax positions.</param>
        /// <param name="fiscalDocumentStartTime">The fiscal document start time.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="cashRegisterId">The cash register identifier.</param>
        /// <param name="printMessage">The print message.</param>
        /// <param name="errorDescription">The error description.</param>
        /// <param name="qrCode">The qr code.</param>
        /// <param name="noTrans">The no trans.</param>
        /// <param name="datTrans">The dat trans.</param>
        /// <returns></returns>
        public static FiscalResponse GetFiscalResponseCanada(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string qrCode, string noTrans, string datTrans)
        {
            // The QR code is not stored here. It goes only to the standard QrCode field of the
            // response.
            var countrySpecificValues = new Dictionary<string, object>()
            {
                { "NoTrans", noTrans },
                { "DatTrans", datTrans }
            };
            // A null tax-authority message is passed, unlike the empty dictionary that Denmark and
            // Bulgaria pass.
            return new FiscalResponse(FiscalCountry.Canada, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime,
                signature, cashRegisterId, printMessage, null, countrySpecificValues, errorDescription: errorDescription, qrCode: qrCode);
        }

        /// <summary>
        /// Gets the value of No trans field from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static string NoTrans(this FiscalResponse fiscalResponse)
        {
            // Throws KeyNotFoundException when the key is absent.
            return (string) fiscalResponse.AdditionalFields["NoTrans"];
        }

        /// <summary>
        /// Gets the value of dat trans field from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static string DatTrans(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["DatTrans"];
        }
    }
}
