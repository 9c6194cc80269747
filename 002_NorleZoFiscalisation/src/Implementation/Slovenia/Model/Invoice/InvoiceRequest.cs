/*
 * Request body pairing a message header with one invoice.
 */
namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.Invoice
{
    public class InvoiceRequest
    {
        public MessageHeader Header { get; set; }
        public Invoice Invoice { get; set; }
    }
}
