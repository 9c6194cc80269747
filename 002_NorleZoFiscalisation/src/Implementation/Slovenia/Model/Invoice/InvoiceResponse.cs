/*
 * Invoice reply body. UniqueInvoiceId is nullable, so an absent identifier stays null instead of
 * becoming Guid.Empty.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.Invoice
{
    public class InvoiceResponse
    {
        public MessageHeader Header { get; set; }
        public Guid? UniqueInvoiceId { get; set; }
        public ResponseError Error { get; set; }
    }
}
