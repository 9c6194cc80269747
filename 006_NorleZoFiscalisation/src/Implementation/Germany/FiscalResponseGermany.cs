using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    /// This class will help user to check the additional fields the Germany fiscalisation requires.
    /// </summary>
    public static class FiscalResponseGermany
    {
        /// <summary>
        /// Checks the additional fields (TSE description etc).
        /// </summary>
        /// <param name="additionalFields">Additional fields to check.</param>
        /// <exception cref="System.MissingMemberException"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
        {
            if (additionalFields == null)
            {
                throw new ArgumentNullException(nameof(additionalFields));
            }

            // Every public static method except the two skipped below is treated as a required
            // field name, so each new extension accessor must have a matching key added in
            // GetFiscalResponseGermany.
            var methods = typeof(FiscalResponseGermany).GetMethods(BindingFlags.Public | BindingFlags.Static);
            foreach (var m in methods)
            {
                // These two methods are helpers, not field accessors, so they are excluded from
                // the required field names.
                if (m.Name == "CheckCountryAdditionalFields" || m.Name == "GetFiscalResponseGermany")
                {
                    continue;
                }

                // Only key presence is checked; a key present with a null value passes.
                if (!additionalFields.ContainsKey(m.Name))
                {
                    throw new MissingMemberException($"Field '{m.Name}' does not exist.");
                }
            }
        }

        /// <summary>
        /// Gets the fiscal response germany.
        /// </summary>
        /// <param name="fiscalDocumentNumber">The fiscal document number</param>
        /// <param name="taxPositions">The taxpositions containing the VAT.</param>
        /// <param name="signature">The transaction signature.</param>
        /// <param name="cashRegisterId">The cash register identifier.</param>
        /// <param name="printMessage">The print message.</param>
        /// <param name="errorDescription">The error description.</param>
        /// <param name="qrCodeDataString">The qr code data string.</param>
        /// <param name="transactionStartTime">The transaction start time.</param>
        /// <param name="transactionEndTime">The transaction end time.</param>
        /// <param name="processData">The process data.</param>
        /// <param name="processType">Type of the process.</param>
        /// <param name="tseSerial">The TSE serial.</param>
        /// <param name="tseTimeFormat">The TSE time format.</param>
        /// <param name="tseHashAlgorithm">The TSE hash algorithm.</param>
        /// <param name="tsePublicKey">The TSE public key.</param>
        /// <param name="tseSignatureCounter">The TSE signature counter.</param>
        /// <param name="tseCertificate">The TSE certificate.</param>
        /// <param name="fiscalDocumentRevision">Sometimes jobs needs to be completed even if they are for closed transactions. In such cases the revision numbers distinguishes the post job transactions.</param>
        /// <returns>Fiscal response.</returns>
        public static FiscalResponse GetFiscalResponseGermany(
            int fiscalDocumentNumber,
            List<DocumentTaxPosition> taxPositions,
            string signature,
            string cashRegisterId,
            string printMessage,
            string errorDescription,
            string qrCodeDataString,
            long transactionStartTime,
            long transactionEndTime,
            string processData,
            string processType,
            string tseSerial,
            string tseTimeFormat,
            string tseHashAlgorithm,
            string tsePublicKey,
            long tseSignatureCounter,
            string tseCertificate,
            int fiscalDocumentRevision)
        {
            // Keys must match the accessor method names exactly, since the check below compares
            // against those names.
            var additionalFields = new Dictionary<string, object>();

            additionalFields.Add("QrCodeDataString", qrCodeDataString);
            additionalFields.Add("TransactionStartTime", transactionStartTime);
            additionalFields.Add("TransactionEndTime", transactionEndTime);
            additionalFields.Add("ProcessData", processData);
            additionalFields.Add("ProcessType", processType);
            additionalFields.Add("TseSerial", tseSerial);
            additionalFields.Add("TseTimeFormat", tseTimeFormat);
            additionalFields.Add("TseHashAlgorithm", tseHashAlgorithm);
            additionalFields.Add("TsePublicKey", tsePublicKey);
            additionalFields.Add("TseSignatureCounter", tseSignatureCounter);
            additionalFields.Add("TseCertificate", tseCertificate);
            additionalFields.Add("FiscalDocumentRevision", fiscalDocumentRevision);

            // This check fails immediately if a new accessor was added without adding its key
            // here.
            CheckCountryAdditionalFields(new ReadOnlyDictionary<string, object>(additionalFields));

            // The document number is passed both as an int and as its decimal string, for example
            // 42 and "42"; the transaction start time is also passed on.
            return new FiscalResponse(FiscalCountry.Germany, fiscalDocumentNumber,
                fiscalDocumentNumber.ToString(), taxPositions, transactionStartTime,
                signature, cashRegisterId, printMessage, null, additionalFields, null,
                errorDescription, null, qrCodeDataString, null);
        }

        /// <summary>
        /// Transactions the start time. It contains the transaction start time of TSE (weird to say)
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns>Start time.</returns>
        public static long TransactionStartTime(this FiscalResponse fiscalResponse)
        {
            // The direct cast needs a boxed long; a value that was deserialised as another numeric
            // type makes this cast throw InvalidCastException.
            return (long) fiscalResponse.AdditionalFields["TransactionStartTime"];
        }

        /// <summary>
        /// Transactions the end time.  It contains the transaction end time of TSE (weird to say)
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns>End time.</returns>
        public static long TransactionEndTime(this FiscalResponse fiscalResponse)
        {
            return (long) fiscalResponse.AdditionalFields["TransactionEndTime"];
        }

        /// <summary>
        /// Process data.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns>Process data.</returns>
        public static string ProcessData(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["ProcessData"];
        }

        /// <summary>
        /// Process type.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns>Process type.</returns>
        public static string ProcessType(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["ProcessType"];
        }

        /// <summary>
        /// TSE signature counter.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns>TSE signature counter.</returns>
        public static long TseSignatureCounter(this FiscalResponse fiscalResponse)
        {
            // The value is stored as a boxed long, so the unboxing cast must use long, not int.
            return (long) fiscalResponse.AdditionalFields["TseSignatureCounter"];
        }

        /// <summary>
        /// TSE serial number.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns>TSE serial number.</returns>
        public static string TseSerial(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["TseSerial"];
        }

        /// <summary>
        /// TSE certificate.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns>TSE certificate.</returns>
        public static string TseCertificate(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["TseCertificate"];
        }

        /// <summary>
        /// TSE hash algorithm.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns>TSE hash algorithm.</returns>
        public static string TseHashAlgorithm(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["TseHashAlgorithm"];
        }

        /// <summary>
        /// TSE public key.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns>TSE public key.</returns>
        public static string TsePublicKey(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["TsePublicKey"];
        }

        /// <summary>
        /// TSE time format.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns>TSE time format.</returns>
        public static string TseTimeFormat(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["TseTimeFormat"];
        }

        /// <summary>
        /// Fiscal document revision.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns>Fiscal document revison.</returns>
        public static int FiscalDocumentRevision(this FiscalResponse fiscalResponse)
        {
            // Responses without this key return revision 0 instead of throwing, unlike the other
            // accessors.
            if (!fiscalResponse.AdditionalFields.ContainsKey("FiscalDocumentRevision"))
            {
                return 0;
            }

            // Convert is used rather than a cast, so an int, a long or a numeric string are all
            // accepted.
            return Convert.ToInt32(fiscalResponse.AdditionalFields["FiscalDocumentRevision"]);
        }

        /// <summary>
        /// Qr code data string.
        /// </summary>
        /// <param name="fiscalResponse">The fiscal response.</param>
        /// <returns></returns>
        [Obsolete("This field will be moved to standard field QrCode of fiscal response. This field will be removed from upon version 1.9.")]
        public static string QrCodeDataString(this FiscalResponse fiscalResponse)
        {
            return (string) fiscalResponse.AdditionalFields["QrCodeDataString"];
        }
    }
}
