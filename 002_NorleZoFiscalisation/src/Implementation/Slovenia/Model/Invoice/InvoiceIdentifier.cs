/*
 * Three-part invoice number made of premise, device and invoice number, all kept as strings.
 */
namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.Invoice
{
    public class InvoiceIdentifier
    {
        public string BusinessPremiseID { get; set; }
        public string ElectronicDeviceID { get; set; }
        public string InvoiceNumber { get; set; }
    }
}
