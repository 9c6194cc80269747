/*
 * Outer object whose single property holds the invoice reply.
 */
namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.Invoice
{
    public class InvoiceResponseContainer
    {
        public InvoiceResponse InvoiceResponse { get; set; }
    }

}
