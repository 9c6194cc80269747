/*
 * Holds twenty-six string fields and flattens them into three text forms. The first is a bare
 * concatenation of eighteen fields with no keys or separators. The second is a KEY=value; list of
 * fourteen fields, and the third lists all twenty-six fields that way. Each form writes its fields
 * in a fixed order, so reordering or adding an append changes the produced text. AppendFormat
 * writes a null argument as empty text, so unset fields add nothing but never throw.
 */
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Model
{
    internal class DocumentRUT
    {

        internal string RT { get; set; }

        internal string TQ { get; set; }

        internal string UT { get; set; }

        internal string NO { get; set; }

        internal string MT { get; set; }

        internal string DF { get; set; }

        internal string AN { get; set; }

        internal string SN { get; set; }

        internal string SV { get; set; }

        internal string SS { get; set; }

        internal string SF { get; set; }

        internal string SP { get; set; }

        internal string ST { get; set; }

        internal string SA { get; set; }

        internal string SD { get; set; }

        internal string TS { get; set; }

        internal string SR { get; set; }

        internal string CM { get; set; }

        internal string IA { get; set; }

        internal string IS { get; set; }

        internal string VR { get; set; }

        internal string DC { get; set; }

        internal string DR { get; set; }

        internal string SI { get; set; }

        internal string EM { get; set; }

        internal string AD { get; set; }

        internal DocumentRUT()
        {

        }

        /// <summary>
        /// Joins the values with no separators, so field boundaries cannot be recovered from the
        /// result. For example RT="A", TQ=null, UT="C" and all others null gives "AC". SA, SD, TS,
        /// SR, CM, SI, EM and AD are not included.
        /// </summary>
        internal string GetDocumentConcateneSignature()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}", RT);
            sb.AppendFormat("{0}", TQ);
            sb.AppendFormat("{0}", UT);
            sb.AppendFormat("{0}", NO);
            sb.AppendFormat("{0}", MT);
            sb.AppendFormat("{0}", DF);
            sb.AppendFormat("{0}", AN);
            sb.AppendFormat("{0}", SN);
            sb.AppendFormat("{0}", SV);
            sb.AppendFormat("{0}", SS);
            sb.AppendFormat("{0}", SF);
            sb.AppendFormat("{0}", SP);
            sb.AppendFormat("{0}", ST);
            sb.AppendFormat("{0}", IA);
            sb.AppendFormat("{0}", IS);
            sb.AppendFormat("{0}", VR);
            sb.AppendFormat("{0}", DC);
            sb.AppendFormat("{0}", DR);
            return sb.ToString();
        }

        /// <summary>
        /// Writes fourteen KEY=value pairs, each ending in a semicolon except the final AD pair.
        /// Values are inserted as-is without escaping. With only RT="A" set, the result starts
        /// "RT=A;TQ=;UT=;" and ends "EM=;AD=".
        /// </summary>
        internal string GetDocumentConcateneQRCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("RT={0};", RT);
            sb.AppendFormat("TQ={0};", TQ);
            sb.AppendFormat("UT={0};", UT);
            sb.AppendFormat("NO={0};", NO);
            sb.AppendFormat("MT={0};", MT);
            sb.AppendFormat("DF={0};", DF);
            sb.AppendFormat("IA={0};", IA);
            sb.AppendFormat("IS={0};", IS);
            sb.AppendFormat("VR={0};", VR);
            sb.AppendFormat("DC={0};", DC);
            sb.AppendFormat("DR={0};", DR);
            sb.AppendFormat("SI={0};", SI);
            sb.AppendFormat("EM={0};", EM);
            sb.AppendFormat("AD={0}", AD);

            return sb.ToString();
        }
        /// <summary>
        /// Uses the same KEY=value; pattern as the QR form, but lists all twenty-six fields in
        /// declaration order. This includes SA, SD, TS, SR and CM, which neither of the other two
        /// forms contains.
        /// </summary>
        internal string GetDocumentConcateneJSonRequest()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("RT={0};", RT);
            sb.AppendFormat("TQ={0};", TQ);
            sb.AppendFormat("UT={0};", UT);
            sb.AppendFormat("NO={0};", NO);
            sb.AppendFormat("MT={0};", MT);
            sb.AppendFormat("DF={0};", DF);
            sb.AppendFormat("AN={0};", AN);
            sb.AppendFormat("SN={0};", SN);
            sb.AppendFormat("SV={0};", SV);
            sb.AppendFormat("SS={0};", SS);
            sb.AppendFormat("SF={0};", SF);
            sb.AppendFormat("SP={0};", SP);
            sb.AppendFormat("ST={0};", ST);
            sb.AppendFormat("SA={0};", SA);
            sb.AppendFormat("SD={0};", SD);
            sb.AppendFormat("TS={0};", TS);
            sb.AppendFormat("SR={0};", SR);
            sb.AppendFormat("CM={0};", CM);
            sb.AppendFormat("IA={0};", IA);
            sb.AppendFormat("IS={0};", IS);
            sb.AppendFormat("VR={0};", VR);
            sb.AppendFormat("DC={0};", DC);
            sb.AppendFormat("DR={0};", DR);
            sb.AppendFormat("SI={0};", SI);
            sb.AppendFormat("EM={0};", EM);
            sb.AppendFormat("AD={0}", AD);

            return sb.ToString();
        }
    }
}
