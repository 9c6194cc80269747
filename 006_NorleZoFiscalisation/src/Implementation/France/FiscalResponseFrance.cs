/*
 * Builds French fiscal responses and reads their country-specific fields back.
 * GetFiscalResponseFrance packs seven named values into an additional-fields dictionary, checks it
 * with CheckCountryAdditionalFields, and passes it to the FiscalResponse constructor. The
 * extension accessors later read the same keys back out. Because the check works by reflection,
 * each key name and its accessor method name must stay identical.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.France
{
    public static class FiscalResponseFrance
    {
        /// <summary>
        /// Reflects over the public static methods declared on this class and requires a key equal
        /// to each method's name. Adding a public static method without a matching key, or renaming
        /// an accessor, therefore makes every call throw MissingMemberException. Extra keys are not
        /// rejected.
        /// </summary>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException("additionalFields");
            }

            Type t = typeof(FiscalResponseFrance);
            MethodInfo[] methodInfos = t.GetMethods(BindingFlags.Static | BindingFlags.Public);

            foreach(var methodInfo in methodInfos)
            {
                // These two methods are not field accessors, so they are excluded. Any further
                // public static method that is not an accessor would have to be added to this
                // condition.
                if(methodInfo.Name == "CheckCountryAdditionalFields" || methodInfo.Name == "GetFiscalResponseFrance")
                {
                    continue;
                }

                if(!additionalFields.ContainsKey(methodInfo.Name))
                {
                    throw new MissingMemberException("Field '" + methodInfo.Name + "' does not exist.");
                }
            }
        }

        public static FiscalResponse GetFiscalResponseFrance(int fiscalDocumentNumber, List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string fiscalMark, string siret, int reprintCount, int reprintCountAll, string documentNumber, string signedData, string userMessage = "", string softwareIdentification = "", Dictionary<string, string> printingFields = null)
        {
            var additionalFields = new Dictionary<string, object>();
            additionalFields.Add("FiscalMark", fiscalMark);
            additionalFields.Add("Siret", siret);
            additionalFields.Add("ReprintCount", reprintCount);
            additionalFields.Add("ReprintCountAll", reprintCountAll);
            additionalFields.Add("DocumentNumber", documentNumber);
            additionalFields.Add("SignedData", signedData);
            additionalFields.Add("SoftwareIdentification", softwareIdentification);

            // This runs before the response is created, so a key missing from the list above fails
            // here instead of later inside an accessor.
            CheckCountryAdditionalFields(new ReadOnlyDictionary<string, object>(additionalFields));

            // fiscalDocumentNumber is passed both as the int and as its decimal string, for
            // example 42 and "42".
            return new FiscalResponse(FiscalCountry.France, fiscalDocumentNumber, fiscalDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage, printingFields, additionalFields, userMessage, errorDescription);
        }

        /// <summary>
        /// Each accessor casts the stored object back to the type that GetFiscalResponseFrance put
        /// in. ReprintCount and ReprintCountAll unbox ints, and the others read strings, which are
        /// null if null was passed in.
        /// </summary>
        public static string FiscalMark(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["FiscalMark"];
        }

        public static string Siret(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["Siret"];
        }

        public static int ReprintCount(this FiscalResponse fiscalResponse)
        {
            return (int)fiscalResponse.AdditionalFields["ReprintCount"];
        }

        public static int ReprintCountAll(this FiscalResponse fiscalResponse)
        {
            return (int)fiscalResponse.AdditionalFields["ReprintCountAll"];
        }

        public static string DocumentNumber(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["DocumentNumber"];
        }

        public static string SignedData(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["SignedData"];
        }

        public static string SoftwareIdentification(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["SoftwareIdentification"];
        }
    }
}
