using NorleZo.Fiscalisation.Model.Document;
using System;

namespace NorleZo.Fiscalisation.Model.ElectronicPayment
{
    /// <summary>
    /// Class for an Electronic payment
    /// </summary>
    public class ElectronicPayment
    {
        /// <summary>
        /// Gets or Sets the Date of the Electronic Payment
        /// </summary>
        public DateTimeOffset PaymentDate { get; set; }
        /// <summary>
        /// Gets or Sets the Document Guid of the Electronic Payment
        /// </summary>
        public Guid DocumentGuid { get; set; }
        /// <summary>
        /// Gets or Sets the Document type of the Electronic Payment
        /// </summary>
        public DocumentType DocumentType { get; set; }
        /// <summary>
        /// Gets or Sets the document number of the Electronic Payment
        /// </summary>
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Gets or Sets the net value of the Electronic Payment
        /// </summary>
        public decimal NetValue { get; set; }
        /// <summary>
        /// Gets or Sets the tax value of the Electronic Payment
        /// </summary>
        public decimal TaxValue { get; set; }
        /// <summary>
        /// Gets or Sets the gross value of the Electronic Payment
        /// </summary>
        public decimal GrossValue { get; set; }
        /// <summary>
        /// Gets or Sets the payment value of the Electronic Payment
        /// </summary>
        public decimal PaymentValue { get; set; }
        /// <summary>
        /// Gets or Sets the terminal Id of the Electronic Payment
        /// </summary>
        public string TerminalId { get; set; }
    }
}
