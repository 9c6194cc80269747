/*
 * Wraps an invoice request under one named property. The constructor refuses null with
 * ArgumentNullException, but the setter does not.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.Invoice
{
    public class InvoiceRequestContainer
    {
        public InvoiceRequestContainer(InvoiceRequest invoiceRequest)
        {
            InvoiceRequest = invoiceRequest ?? throw new ArgumentNullException(nameof(invoiceRequest));
        }
        public InvoiceRequest InvoiceRequest { get; set; }
    }
}
