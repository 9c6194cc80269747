using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    /// <summary>
    /// Extends fiscal response for Denmark
    /// </summary>
    public static class FiscalResponseDenmark
    {
        /// <summary>
        /// Following additionalFields are defined in response:
        /// 'KeyVersion' (string), Key version
        /// 'SignedData' (string), signed data
        /// </summary>
        /// <param name="additionalFields">additional fields from fiscal response (FiscalResponse.AdditionalFields)</param>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
                throw new ArgumentNullException("additionalFields");

            // Public static method names act as the required-key list. Only KeyVersion and
            // SignedData remain once the named exclusions are applied.
            foreach (MethodInfo ae in (typeof(FiscalResponseDenmark)).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                // The builder must be excluded by its exact name, or it would be treated as a
                // required field.
                if (ae.Name == "CheckCountryAdditionalFields" || ae.Name == "GetFiscalResponseDenmark")
                    continue;

                if (!additionalFields.ContainsKey(ae.Name))
                    throw new MissingMemberException("Field '" + ae.Name + "' does not exist.");
            }
        }

        /// <summary>
        /// Gets the fiscal response Denmark.
        /// </summary>
        /// <param name="fiscalisationDocumentNumber">The fiscalisation document number.</param>
        /// <param name="taxPositions">The tax positions.</param>
        /// <param name="fiscalDocumentStartTime">The fiscal document start time.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="cashRegisterId">The cash register identifier.</param>
        /// <param name="printMessage">The print message.</param>
        /// <param name="errorDescription">The error description.</param>
        /// <param name="keyVersion">The key version.</param>
        /// <param name="signedData">The signed data.</param>
        /// <returns></returns>
        public static FiscalResponse GetFiscalResponseDenmark(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions,
          long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string keyVersion, string signedData)
        {
            // Keys match the getter names. The builder does not call the check itself, so keeping
            // them in step is up to the caller.
            var countrySpecificValues = new Dictionary<string, object>()
            {
                { "KeyVersion", keyVersion },
                { "SignedData", signedData }
            };
            // An empty, non-null tax-authority message dictionary is passed, and no QR code is
            // set.
            return new FiscalResponse(FiscalCountry.Denmark, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime,
                signature, cashRegisterId, printMessage, new Dictionary<string, string>(), countrySpecificValues, errorDescription: errorDescription, qrCode: null);
        }

        /// <summary>
        /// Gets the value of key version field from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static string KeyVersion(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["KeyVersion"];
        }

        /// <summary>
        /// Gets the value of signed data field from response.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        public static string SignedData(this FiscalResponse fiscalResponse)
        {
            // Throws KeyNotFoundException if the response lacks the key. A null stored value comes
            // back as null.
            return (string) fiscalResponse.AdditionalFields["SignedData"];
        }
    }


    /// <summary>
    /// Indicates if a specific attribute / property is required for Denmark fields.
    /// The Attribute is applicable on properties.
    /// </summary>
    /// <remarks>
    /// This attribute is intent to designate the fields used on the Denmark source.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property)]
    public class DenmarkFiscalisationRequiredAttribute : RequiredAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredAttribute"/> attribute that validates that
        /// the value of the component is not null.
        /// </summary>
        public DenmarkFiscalisationRequiredAttribute() : base()
        {
        }
    }
}
