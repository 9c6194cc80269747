/*
 * Builds a reference to another invoice from a generic document reference. It maps store, terminal
 * and document numbers onto the premise, device and invoice number fields.
 */
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.Invoice
{
    public static class DocumentExtensions
    {
        public static ReferenceInvoice GetReferenceInvoice(this DocumentReference documentReference)
        {
            // Reading members of a null documentReference throws NullReferenceException; the issue
            // time is the DateTime part of DocumentBookDate.
            return new ReferenceInvoice
            {
                ReferenceInvoiceIdentifier = new InvoiceIdentifier
                {
                    BusinessPremiseID = documentReference.StoreNumber,
                    ElectronicDeviceID = documentReference.TerminalNumber,
                    InvoiceNumber = documentReference.DocumentNumber
                },
                ReferenceInvoiceIssueDateTime = documentReference.DocumentBookDate.DateTime
            };
        }
    }
}
