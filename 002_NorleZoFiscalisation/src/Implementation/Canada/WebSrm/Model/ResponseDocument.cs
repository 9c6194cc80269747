/*
 * Bundles a document response: a version string, a test-case string, a document number and a list
 * of ErrorWEBSRM entries.
 */
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Model
{
    internal class ResponseDocument
    {
        internal string JsonVersi { get; set; }
        internal string CasEssai { get; set; }
        internal string NoDoc { get; set; }
        internal List<ErrorWEBSRM> LstErreurs { get; set; }

        /// <summary>
        /// The parameter shares the LstErreurs property's name, so this. is needed to assign the
        /// property instead of the parameter.
        /// </summary>
        internal ResponseDocument(string jsonVersi, string casEssai, string noDoc, List<ErrorWEBSRM> LstErreurs)
        {
            JsonVersi = jsonVersi;
            CasEssai = casEssai;
            NoDoc = noDoc;
            this.LstErreurs = LstErreurs;
        }
    }
}
