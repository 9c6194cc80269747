using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Model
{
    /// <summary>
    /// The answer to adding or removing a user: the validity WEB-SRM found for the GST (NoTPS) and QST (NoTVQ) numbers.
    /// </summary>
    internal class ResponseUtilisateur
    {
        internal string JsonVersi { get; set; }
        internal string CasEssai { get; set; }
        internal string NoTPS { get; set; }
        internal string NoTVQ { get; set; }
        internal List<ErrorWEBSRM> LstErreurs { get; set; }

        internal ResponseUtilisateur(string jsonVersi, string casEssai, string noTPS, string noTVQ, List<ErrorWEBSRM> lstErreurs)
        {
            JsonVersi = jsonVersi;
            CasEssai = casEssai;
            NoTPS = noTPS;
            NoTVQ = noTVQ;
            LstErreurs = lstErreurs;
        }
    }
}
