/*
 * Builds Spanish fiscal responses and checks that a response's additional fields carry the Spanish
 * keys. GetFiscalResponseSpain stores the QR code under the key "QrCode" and also passes it to the
 * response's own qrCode parameter, and the QrCode extension reads it back by that key.
 * CheckCountryAdditionalFields finds the required keys by reflection: each public static method of
 * this class other than itself and the factory names a key. That makes QrCode the one required
 * key, and adding any new public static method here adds another.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    public static class FiscalResponseSpain
    {
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException(nameof(additionalFields));

            // Without FlattenHierarchy, only the static methods declared on this class are
            // returned, so inherited object members are not turned into required keys.
            foreach (var methodInfo in typeof(FiscalResponseSpain).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                // Without skipping these two, their own names would be demanded as keys and the
                // check would fail for every dictionary.
                if (methodInfo.Name == nameof(CheckCountryAdditionalFields) ||
                    methodInfo.Name == nameof(GetFiscalResponseSpain))
                    continue;

                if (!additionalFields.ContainsKey(methodInfo.Name))
                {
                    // Stops at the first missing key found, so a dictionary lacking several keys
                    // reports only one of them.
                    throw new MissingMemberException($"Field '{methodInfo.Name}' does not exist.");
                }
            }
        }

        public static FiscalResponse GetFiscalResponseSpain(int fiscalisationDocumentNumber,
                                                                      List<DocumentTaxPosition> taxPositions,
                                                                      long fiscalDocumentStartTime,
                                                                      string signature,
                                                                      string cashRegisterId,
                                                                      string printMessage,
                                                                      Dictionary<string, string> printingFields,
                                                                      string errorDescription,
                                                                      string qrCode)
        {
            var additionalFields = new Dictionary<string, object>();

            // The key comes from nameof(QrCode), the same name the extension reads and the
            // reflection check demands, so renaming the method renames the key in all three places
            // at once.
            additionalFields.Add(nameof(QrCode), qrCode);

            // The document number is passed twice, as the int and as its ToString() text, e.g. 42
            // and "42".
            return new FiscalResponse(
                                        FiscalCountry.Spain,
                                        fiscalisationDocumentNumber,
                                        fiscalisationDocumentNumber.ToString(),
                                        taxPositions,
                                        fiscalDocumentStartTime,
                                        signature,
                                        cashRegisterId,
                                        printMessage,
                                        printingFields,
                                        additionalFields: additionalFields,
                                        errorDescription: errorDescription,
                                        qrCode: qrCode);
        }

        [Obsolete("Use QrCode property of agnostic fiscal response instead.")]
        public static string QrCode(this FiscalResponse fiscalResponse)
        {
            // Reads by the same key; for a response built by GetFiscalResponseSpain the value is
            // the stored qrCode string, which is null if null was passed in.
            return (string)fiscalResponse.AdditionalFields[nameof(QrCode)];
        }
    }
}
