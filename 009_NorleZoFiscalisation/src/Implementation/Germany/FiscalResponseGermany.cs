using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    /// Extends fiscal response for Germany
    /// </summary>
    public static class FiscalResponseGermany
    {
        /// <summary>
        /// Following additionalFields are defined in response:
        /// 'QrCodeDataString' (string)
        /// 'TransactionStartTime' (long), Transaction start time
        /// 'TransactionEndTime' (long), Transaction end time
        /// 'ProcessData' (string)
        /// 'ProcessType' (string)
        /// 'TseSerial' (string)
        /// 'TseTimeFormat' (string)
        /// 'TseHashAlgorithm' (string)
        /// 'TsePublicKey' (string)
        /// 'TseSignatureCounter' (long)
        /// 'TseCertificate' (string)
        /// 'FiscalDocumentRevision' (int)
        /// </summary>
        /// <param name="additionalFields">additional fields from fiscal response (FiscalResponse.AdditionalFields)</param>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            // A null dictionary is rejected up front, before reflection starts.
            if (additionalFields == null)
                throw new ArgumentNullException("additionalFields");

            // Every public static method of this class counts as a required field name, so each
            // new extension getter adds a key the builder must supply. The builder and this method
            // are skipped by name, so renaming either makes the check demand a field that never
            // exists.
            foreach (var property in typeof(FiscalResponseGermany).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (property.Name == "CheckCountryAdditionalFields" || property.Name == "GetFiscalResponseGermany")
                    continue;

                // Only presence is checked, not type or value. A key holding null passes, and the
                // first missing name in reflection order is the one reported.
                if (!additionalFields.ContainsKey(property.Name))
                    throw new MissingMemberException("Field '" + property.Name + "' does not exist.");
            }
        }

        public static FiscalResponse GetFiscalResponseGermany(int fiscalDocumentNumber, List<DocumentTaxPosition> taxPositions, string signature, string cashRegisterId, string printMessage, string errorDescription, string qrCodeDataString, long transactionStartTime, long transactionEndTime, string processData, string processType, string tseSerial, string tseTimeFormat, string tseHashAlgorithm, string tsePublicKey, long tseSignatureCounter, string tseCertificate, int fiscalDocumentRevision)
        {
            // The keys must match the getter names below exactly, because the check compares them
            // against method names.
            var countrySpecificValues = new Dictionary<string, object>
            {
                { "QrCodeDataString", qrCodeDataString },
                { "TransactionStartTime", transactionStartTime },
                { "TransactionEndTime", transactionEndTime },
                { "ProcessData", processData },
                { "ProcessType", processType },
                { "TseSerial", tseSerial },
                { "TseTimeFormat", tseTimeFormat },
                { "TseHashAlgorithm", tseHashAlgorithm },
                { "TsePublicKey", tsePublicKey },
                { "TseSignatureCounter", tseSignatureCounter },
                { "TseCertificate", tseCertificate },
                { "FiscalDocumentRevision", fiscalDocumentRevision }
            };

            // This runs before the response is built, so a key dropped from the dictionary fails
            // here with MissingMemberException instead of failing later in a getter.
            CheckCountryAdditionalFields(new ReadOnlyDictionary<string, object>(countrySpecificValues));

            // The document number is passed both as an int and as its decimal text, for example 42
            // and "42". The transaction start time is used as the document start time, and the QR
            // data also fills the standard QrCode field.
            return new FiscalResponse(FiscalCountry.Germany, fiscalDocumentNumber, fiscalDocumentNumber.ToString(), taxPositions, transactionStartTime,
                signature, cashRegisterId, printMessage, null, countrySpecificValues, errorDescription: errorDescription, qrCode: qrCodeDataString);
        }

        /// <summary>
        /// Transaction start time
        /// </summary>
        /// <param name="fiscalResponse">fiscal response</param>
        /// <returns></returns>
        public static long TransactionStartTime(this FiscalResponse fiscalResponse)
        {
            // The cast unboxes exactly a long. A boxed int or a missing key throws here.
            return (long)fiscalResponse.AdditionalFields["TransactionStartTime"];
        }

        /// <summary>
        /// Transaction end time
        /// </summary>
        /// <param name="fiscalResponse">fiscal response</param>
        /// <returns></returns>
        public static long TransactionEndTime(this FiscalResponse fiscalResponse)
        {
            return (long)fiscalResponse.AdditionalFields["TransactionEndTime"];
        }

        /// <summary>
        /// Process data
        /// </summary>
        /// <param name="fiscalResponse">fiscal response</param>
        /// <returns></returns>
        public static string ProcessData(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["ProcessData"];
        }

        /// <summary>
        /// Process type
        /// </summary>
        /// <param name="fiscalResponse">fiscal response</param>
        /// <returns></returns>
        public static string ProcessType(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["ProcessType"];
        }

        /// <summary>
        /// Signature counter
        /// </summary>
        /// <param name="fiscalResponse">fiscal response</param>
        /// <returns></returns>
        public static long TseSignatureCounter(this FiscalResponse fiscalResponse)
        {
            // Unboxing needs a stored long, which the builder guarantees by passing its long
            // parameter.
            return (long)fiscalResponse.AdditionalFields["TseSignatureCounter"];
        }

        /// <summary>
        /// TSE serial number
        /// </summary>
        /// <param name="fiscalResponse">fiscal response</param>
        /// <returns></returns>
        public static string TseSerial(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["TseSerial"];
        }

        /// <summary>
        /// TSE certificate
        /// </summary>
        /// <param name="fiscalResponse">fiscal response</param>
        /// <returns></returns>
        public static string TseCertificate(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["TseCertificate"];
        }

        /// <summary>
        /// TSE hash algorithm
        /// </summary>
        /// <param name="fiscalResponse">fiscal response</param>
        /// <returns></returns>
        public static string TseHashAlgorithm(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["TseHashAlgorithm"];
        }

        /// <summary>
        /// TSE public key
        /// </summary>
        /// <param name="fiscalResponse">fiscal response</param>
        /// <returns></returns>
        public static string TsePublicKey(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["TsePublicKey"];
        }

        /// <summary>
        /// TSE time format
        /// </summary>
        /// <param name="fiscalResponse">fiscal response</param>
        /// <returns></returns>
        public static string TseTimeFormat(this FiscalResponse fiscalResponse)
        {
            return (string)fiscalResponse.AdditionalFields["TseTimeFormat"];
        }

        /// <summary>
        /// FiscalDocumentRevision
        /// </summary>
        /// <param name="fiscalResponse">fiscal response</param>
        /// <returns></returns>
        /// <remarks>
        /// If the response does not contain this element, the default value 0 is returned.
        /// </remarks>
        public static int FiscalDocumentRevision(this FiscalResponse fiscalResponse)
        {
            // This is the only tolerant getter. A missing key gives 0, and Convert.ToInt32 accepts
            // any convertible numeric box, where a direct cast would not.
            return fiscalResponse.AdditionalFields.ContainsKey("FiscalDocumentRevision") ? Convert.ToInt32(fiscalResponse.AdditionalFields["FiscalDocumentRevision"]) : 0;
        }

        /// <summary>
        /// Returns the JSON QR-code string.
        /// </summary>
        /// <param name="fiscalResponse">fiscal response</param>
        /// <returns>
        /// The JSON QR-code string for the fiscalisation record.
        /// </returns>
        [Obsolete("This field will be moved to standard field QrCode of fiscal response. This field will be removed from upon version 1.9.")]
        public static string QrCodeDataString(this FiscalResponse fiscalResponse)
        {
            // Throws KeyNotFoundException when the key is absent. The same text is also carried in
            // the response's QrCode field.
            return (string)fiscalResponse.AdditionalFields["QrCodeDataString"];
        }
    }

    /// <summary>
    /// Indicates if a specific attribute / property is required for Germany fields.
    /// The Attribute is applicable on properties.
    /// </summary>
    /// <remarks>
    /// This attribute is intent to designate the fields used on the Germany source.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property)]
    public class GermanFiscalisationRequiredAttribute : RequiredAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredAttribute"/> attribute that validates that
        /// the value of the component is not null.
        /// </summary>
        public GermanFiscalisationRequiredAttribute() : base()
        {
        }
    }
}
