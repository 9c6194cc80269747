/*
 * Holds the additional-data key strings used for Canada and a result object that carries the
 * values taken from a processed response. Those values include QR code data, transaction counts,
 * the identifiers named as they stand, an error flag and a list of errors.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Canada.Models;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Canada.Communication
{
    public static class CountrySpecificAdditionalDataKeys
    {
        public static string ReprintType = "reprintType";
        public static string CurrentTransaction = "currentTransaction";
    }

    /// <summary>
    /// Errors starts as an empty list, so callers can add to it or count it without a null check.
    /// </summary>
    public class ResponseProcessResult
    {
        public string QrCode { get; set; }
        public string ConcatenatedString { get; set; }
        public int CountTransactions { get; set; }
        public int CountPaymentTransactions { get; set; }
        public string CasEssai { get; set; }
        public string NoTrans { get; set; }
        public string PsiNoTrans { get; set; }
        public string PsiDatTrans { get; set; }
        public string NoLot { get; set; }
        public string DatLot { get; set; }
        public string JsonVersi { get; set; }

        public bool ResponseWasError { get; set; }
        public List<ResponseError> Errors { get; set; }
        public ResponseProcessResult()
        {
            Errors = new List<ResponseError>();
        }


        /// <summary>
        /// Allows positional deconstruction into twelve variables in declaration order. Errors is
        /// not among them and must be read from the property.
        /// </summary>
        public void Deconstruct(out string qrCode, out string concatenatedString, out int countTransactions, out int countPaymentTransactions, out string casEssai, out string noTrans, out string psiNoTrans, out string psiDatTrans, out string noLot, out string datLot, out string jsonVersi, out bool responseWasError)
        {
            qrCode = this.QrCode;
            concatenatedString = this.ConcatenatedString;
            countTransactions = this.CountTransactions;
            countPaymentTransactions = this.CountPaymentTransactions;
            casEssai = this.CasEssai;
            noTrans = this.NoTrans;
            psiNoTrans = this.PsiNoTrans;
            psiDatTrans = this.PsiDatTrans;
            noLot = this.NoLot;
            datLot = this.DatLot;
            jsonVersi = this.JsonVersi;
            responseWasError = this.ResponseWasError;
        }
    }
}
