/*
 * Carries the values taken from a processed Canadian response, along with a flag and a list for
 * reported errors. Deconstruct unpacks every value except Errors into tuple variables.
 */
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Canada.Communication;

public class CanadaResponseProcessResult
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
    public List<Models.ResponseError> Errors { get; set; }

    public CanadaResponseProcessResult()
    {
        // Initialized so callers can add to Errors without a null check.
        Errors = new List<Models.ResponseError>();
    }

    /// <summary>
    /// Positional unpacking needs all twelve variables in this order, e.g. var (qr, s, n, p, c, t,
    /// pn, pd, l, d, v, err) = result; Errors is not included.
    /// </summary>
    public void Deconstruct(out string qrCode, out string concatenatedString, out int countTransactions,
        out int countPaymentTransactions, out string casEssai, out string noTrans, out string psiNoTrans,
        out string psiDatTrans, out string noLot, out string datLot, out string jsonVersi,
        out bool responseWasError)
    {
        qrCode = QrCode;
        concatenatedString = ConcatenatedString;
        countTransactions = CountTransactions;
        countPaymentTransactions = CountPaymentTransactions;
        casEssai = CasEssai;
        noTrans = NoTrans;
        psiNoTrans = PsiNoTrans;
        psiDatTrans = PsiDatTrans;
        noLot = NoLot;
        datLot = DatLot;
        jsonVersi = JsonVersi;
        responseWasError = ResponseWasError;
    }
}
