using System;

namespace NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Model
{
    /// <summary>
    /// What UtilesJSON.SendJson got back: the HTTP status (-1 when no answer came), the body, and the exception of a
    /// failed exchange.
    /// </summary>
    internal class ResponseWEBSRM
    {
        internal int StatusCode { get; set; }
        internal string StatusDescription { get; set; }
        internal string ResponseJsonWEBSRM { get; set; }
        internal Exception ResponseExceptionWEBSRM { get; set; }
    }
}
