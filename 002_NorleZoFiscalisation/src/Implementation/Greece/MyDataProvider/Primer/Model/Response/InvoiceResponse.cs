/*
 * Holds a parsed response as a list of per-invoice entries, each with an index, identifiers,
 * marks, an authentication code, a status code and errors.
 */
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Primer.Model.Response
{
    public class InvoiceResponse
    {
        public List<InvoiceResponseDetails> Response { get; set; }
    }

    public class InvoiceResponseDetails
    {
        public int Index { get; set; }
        public string InvoiceUid { get; set; }
        public string InvoiceMark { get; set; }
        public string ClassificationMark { get; set; }
        public string CancellationMark { get; set; }
        public string AuthenticationCode { get; set; }
        /// <summary>
        /// Errors are nested one level deep, with the list in ErrorList.Error, so reading messages
        /// needs both objects to be non-null.
        /// </summary>
        public ErrorList Errors { get; set; }
        public string StatusCode { get; set; }
    }

    public class ErrorList
    {
        public List<ErrorMessage> Error { get; set; }
    }

    public class ErrorMessage
    {
        public string Message { get; set; }
        public int Code { get; set; }
    }
}
