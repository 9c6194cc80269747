/*
 * Carries one error entry as four strings, filled by one of two constructors. The constructor
 * without a transaction argument leaves NoTrans null.
 */
namespace NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Model
{
    internal class ErrorWEBSRM
    {
        internal string Id { get; set; }
        internal string Mess { get; set; }
        internal string CodRetour { get; set; }
        internal string NoTrans { get; set; }

        internal ErrorWEBSRM(string id, string mess, string codRetour, string noTrans)
        {
            Id = id;
            Mess = mess;
            CodRetour = codRetour;
            NoTrans = noTrans;
        }

        /// <summary>
        /// NoTrans is not assigned here and stays null.
        /// </summary>
        internal ErrorWEBSRM(string id, string mess, string codRetour)
        {
            Id = id;
            Mess = mess;
            CodRetour = codRetour;
        }
    }
    
}
