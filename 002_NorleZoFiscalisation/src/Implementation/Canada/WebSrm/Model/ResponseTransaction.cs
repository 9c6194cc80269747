using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Model
{
    /// <summary>
    /// The answer to a transaction request: the identifiers WEB-SRM gave the current transaction (PSI number and date)
    /// and its lot, and the errors of the current and the lot transactions (each naming its NoTrans).
    /// </summary>
    internal class ResponseTransaction
    {
        internal string JsonVersi { get; set; }
        internal string CasEssai { get; set; }
        internal string NoTrans { get; set; }
        internal string PsiNoTrans { get; set; }
        internal string PsiDatTrans { get; set; }
        internal string NoLot { get; set; }
        internal string DatLot { get; set; }
        internal List<ErrorWEBSRM> LstErreurs { get; set; }

        internal ResponseTransaction(string jsonVersi, string casEssai, string noTrans, string psiNoTrans, string psiDatTrans, string noLot, string datLot, List<ErrorWEBSRM> lstErreurs)
        {
            JsonVersi = jsonVersi;
            CasEssai = casEssai;
            NoTrans = noTrans;
            PsiNoTrans = psiNoTrans;
            PsiDatTrans = psiDatTrans;
            NoLot = noLot;
            DatLot = datLot;
            LstErreurs = lstErreurs;
        }
    }
}
