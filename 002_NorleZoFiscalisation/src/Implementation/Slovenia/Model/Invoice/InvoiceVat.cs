/*
 * Groups the VAT rows of one seller within the TaxesPerSeller list.
 */
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.Invoice
{
    public class InvoiceVat
    {
        public List<TaxPosition> VAT { get; set; }
    }
}
