using System;
using System.Collections.Generic;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Bulgaria
{
    /// <summary>
    /// Extends fiscal response for Bulgaria
    /// </summary>
    public static class FiscalResponseBulgaria
    {
        /// <summary>
        /// Following additionalFields are defined in response:
        /// 'PrinterSerial' (string), serial number of the printer
        /// </summary>
        /// <param name="additionalFields">additional fields from fiscal response (FiscalResponse.AdditionalFields)</param>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException("additionalFields");

            // PrinterSerial is the only required key derived from the getter names.
            foreach (MethodInfo ae in (typeof(FiscalResponseBulgaria)).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (ae.Name == "CheckCountryAdditionalFields" || ae.Name == "GetFiscalResponseBulgaria")
                    continue;

                if (!additionalFields.ContainsKey(ae.Name))
                    throw new MissingMemberException("Field '" + ae.Name + "' does not exist.");
            }
        }

        /// <summary>
        /// Gets the fiscal response Bulgaria.
        /// </summary>
        /// <param name="fiscalisationDocumentNumber">The fiscalisation document number.</param>
        /// <param name="taxPositions">The tax positions.</param>
        /// <param name="fiscalDocumentStartTime">The fiscal document start time.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="cashRegisterId">The cash register identifier.</param>
        /// <param name="printMessage">The print message.</param>
        /// <param name="errorDescription">The error description.</param>
        /// <param name="usermessage">The usermessage.</param>
        /// <param name="printerSerial">The printer serial.</param>
        /// <returns></returns>
        public static FiscalResponse GetFiscalResponseBulgaria(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string usermessage = "", string printerSerial = "")
        {
            // printerSerial defaults to "", so the key is present even when the caller omits it.
            var countrySpecificValues = new Dictionary<string, object>()
            {
                { "PrinterSerial", printerSerial }
            };
            // usermessage is passed positionally before errorDescription, so their order must
            // follow the constructor's.
            return new FiscalResponse(FiscalCountry.Bulgaria, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime,
                signature, cashRegisterId, printMessage, new Dictionary<string, string>(), countrySpecificValues, usermessage, errorDescription, qrCode: null);
        }

        /// <summary>
        /// Gets the value of printer serial field from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static string PrinterSerial(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["PrinterSerial"];
        }
    }
}
