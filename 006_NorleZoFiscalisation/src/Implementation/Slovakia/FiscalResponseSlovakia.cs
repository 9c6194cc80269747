/*
 * Builds Slovak fiscal responses and checks the additional fields of a response.
 * GetFiscalResponseSlovakia fills in defaults and passes everything to FiscalResponse with the
 * country fixed to Slovakia. CheckCountryAdditionalFields uses reflection on this class: every
 * public static method name, apart from the two it skips, must appear as a key in the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Slovakia
{
    public static class FiscalResponseSlovakia
    {
        /// <summary>
        /// A null dictionary throws ArgumentNullException. Without BindingFlags.FlattenHierarchy,
        /// GetMethods lists only static methods declared on this class. So the required keys are
        /// exactly the names of its other public static methods, and a missing one throws
        /// MissingMemberException.
        /// </summary>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException("additionalFields");
            }

            foreach (System.Reflection.MethodInfo info in typeof(FiscalResponseSlovakia).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (info.Name == "CheckCountryAdditionalFields")
                {
                    continue;
                }

                if (info.Name == "GetFiscalResponseSlovakia")
                {
                    continue;
                }

                if (!additionalFields.ContainsKey(info.Name))
                {
                    throw new MissingMemberException("Field '" + info.Name + "' does not exist.");
                }
            }
        }

        public static FiscalResponse GetFiscalResponseSlovakia(int fiscalisationDocumentNumber,
                                List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature,
                                string cashRegisterId, string printMessage, Dictionary<string, string> printingFields,
                                Dictionary<string, object> additionalFields, string errorDescription, string qrCode,
                                List<string> userMessages = null)
        {
            // Null dictionaries are replaced with empty ones, so the FiscalResponse never receives
            // null for printing or additional fields.
            if (printingFields == null)
            {
                printingFields = new Dictionary<string, string>();
            }
            if (additionalFields == null)
            {
                additionalFields = new Dictionary<string, object>();
            }

            string userMessage = null;
            // A null or empty list leaves the message null. Otherwise the entries are joined with
            // " / ", so ["Paper low", "Offline"] becomes "Paper low / Offline".
            if (userMessages != null && userMessages.Count > 0)
            {
                userMessage = String.Join(" / ", userMessages.ToArray());
            }

            // The document number is passed twice, as the int and as its decimal string: 42 gives
            // 42 and "42". The argument between errorDescription and qrCode is always null here.
            return new FiscalResponse(FiscalCountry.Slovakia, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions,
                                    fiscalDocumentStartTime, signature, cashRegisterId, printMessage, printingFields,
                                    additionalFields, userMessage, errorDescription, null, qrCode);
        }
    }
}
