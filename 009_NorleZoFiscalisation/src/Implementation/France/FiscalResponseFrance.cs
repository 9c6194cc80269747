using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.France
{
    /// <summary>
    /// Extends fiscal response for France.
    /// </summary>
    public static class FiscalResponseFrance
    {
        /// <summary>
        /// Following additionalFields are defined in response:
        /// 'FiscalMark' (string)
        /// 'Siret' (string)
        /// 'ReprintCount' (int)
        /// 'ReprintCountAll' (int)
        /// 'DocumentNumber' (string)
        /// 'SignedData' (string)
        /// 'SoftwareIdentification' (string)
        /// </summary>
        /// <param name="additionalFields">additional fields from fiscal response (FiscalResponse.AdditionalFields)</param>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException("additionalFields");

            // Each public static method name must appear as a key. SignedData uses an expression
            // body, but it is still a public static method, so it is still required.
            foreach (MethodInfo ae in (typeof(FiscalResponseFrance)).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                // The builder is excluded by name. Renaming it without updating this string makes
                // the check fail on every call.
                if (ae.Name == "CheckCountryAdditionalFields" || ae.Name == "GetFiscalResponseFrance")
                    continue;

                if (!additionalFields.ContainsKey(ae.Name))
                    throw new MissingMemberException("Field '" + ae.Name + "' does not exist.");
            }
        }

        /// <summary>
        /// Gets the fiscal response France.
        /// </summary>
        /// <param name="fiscalDocumentNumber">The fiscal document number.</param>
        /// <param name="taxPositions">The tax positions.</param>
        /// <param name="fiscalDocumentStartTime">The fiscal document start time.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="cashRegisterId">The cash register identifier.</param>
        /// <param name="printMessage">The print message.</param>
        /// <param name="errorDescription">The error description.</param>
        /// <param name="fiscalMark">The fiscal mark field.</param>
        /// <param name="siret">The siret number field.</param>
        /// <param name="reprintCount">The reprint count.</param>
        /// <param name="reprintCountAll">The reprint count all.</param>
        /// <param name="documentNumber">The document number.</param>
        /// <param name="signedData">The signed data.</param>
        /// <param name="userMessage">The usermessage field.</param>
        /// <param name="softwareIdentification">The software identification field.</param>
        /// <returns></returns>
        public static FiscalResponse GetFiscalResponseFrance(int fiscalDocumentNumber, List<DocumentTaxPosition> taxPositions,
            long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string fiscalMark, string siret, int reprintCount, int reprintCountAll, string documentNumber, string signedData,
            string userMessage = "", string softwareIdentification = "")
        {
            // Keys mirror the getter names. The optional softwareIdentification defaults to "", so
            // the key is always present even when the caller omits it.
            var countrySpecificValues = new Dictionary<string, object>()
            {
                { "FiscalMark", fiscalMark },
                { "Siret", siret },
                { "ReprintCount", reprintCount },
                { "ReprintCountAll", reprintCountAll },
                { "DocumentNumber", documentNumber },
                { "SignedData", signedData },
                { "SoftwareIdentification", softwareIdentification }
            };
            // Validation happens before construction, so a missing key surfaces as
            // MissingMemberException.
            CheckCountryAdditionalFields(new ReadOnlyDictionary<string, object>(countrySpecificValues));
            // userMessage is passed positionally, ahead of errorDescription. Reordering the
            // constructor parameters would silently swap these two strings.
            return new FiscalResponse(FiscalCountry.France, fiscalDocumentNumber, fiscalDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime,
                signature, cashRegisterId, printMessage, null, countrySpecificValues, userMessage, errorDescription, qrCode: null);
        }

        /// <summary>
        /// Gets the value of fiscal mark field from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static string FiscalMark(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["FiscalMark"];
        }

        /// <summary>
        /// Gets the value of siret number field from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static string Siret(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["Siret"];
        }

        /// <summary>
        /// Gets the value of the reprint count field only for this terminal from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static int ReprintCount(this FiscalResponse fiscalResponse)
        {
            // The cast unboxes exactly an int, matching the builder's int parameter. A long stored
            // under this key would throw.
            return (int) fiscalResponse.AdditionalFields["ReprintCount"];
        }

        /// <summary>
        /// Gets the value of the reprint count field for all terminals on location.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static int ReprintCountAll(this FiscalResponse fiscalResponse)
        {
            // Same int unboxing rule as ReprintCount.
            return (int) fiscalResponse.AdditionalFields["ReprintCountAll"];
        }

        /// <summary>
        /// Gets the value of number field from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static string DocumentNumber(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["DocumentNumber"];
        }

        /// <summary>
        /// Gets the value of signed data from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static string SignedData(this FiscalResponse fiscalResponse) =>
            (string)fiscalResponse.AdditionalFields["SignedData"];

        /// <summary>
        /// Gets the value of software identification from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static string SoftwareIdentification(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["SoftwareIdentification"];
        }
    }


    /// <summary>
    /// Indicates if a specific attribute / property is required for France  fields.
    /// The Attribute is applicable on properties.
    /// </summary>
    /// <remarks>
    /// This attribute is intent to designate the fields used on the France  source.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property)]
    public class FranceFiscalisationRequiredAttribute : RequiredAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredAttribute"/> attribute that validates that
        /// the value of the component is not null.
        /// </summary>
        public FranceFiscalisationRequiredAttribute() : base()
        {
        }
    }
}
