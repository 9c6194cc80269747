/*
 * Points to another invoice by its identifier and issue time; GetReferenceInvoice builds it.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.Invoice
{
    public class ReferenceInvoice
    {
        public InvoiceIdentifier ReferenceInvoiceIdentifier { get; set;  }
        public DateTime ReferenceInvoiceIssueDateTime { get; set; }
    }
}
