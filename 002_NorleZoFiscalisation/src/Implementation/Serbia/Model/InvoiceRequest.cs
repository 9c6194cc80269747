using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Serbia.Model
{
    /// <summary>
    /// Invoice request for online simplified e-invoicing according to "Poseban sw reviziona istorija_v1.1"
    /// </summary>
    public class InvoiceRequest
    {
        /// <summary>
        /// 1
        /// </summary>
        /// <remarks>
        /// Issuance time of document
        /// </remarks>
        public string DateAndTimeOfIssue { get; set; }

        /// <summary>
        /// 2
        /// </summary>
        /// <remarks>
        /// Invoice type (Compliant with code list)
        /// </remarks>
        public int InvoiceType { get; set; }

        /// <summary>
        /// 3
        /// </summary>
        /// <remarks>
        /// Transaction type (up to 254 characters)
        /// </remarks>
        /// <see cref="TransactionType"/>
        public int TransactionType { get; set; }

        /// <summary>
        /// 4
        /// </summary>
        /// <remarks>
        /// Reference number on the related document (up to 254 characters)
        /// </remarks>
        public string ReferentDocumentNumber { get; set; }

        /// <summary>
        /// 5
        /// </summary>
        /// <remarks>
        /// Date of issuance of the referent document (if the reference number is filled in, and if the Referent Document DT is not filled in, ADKNJIZ_DATUM shall be used as the default value)
        /// </remarks>
        public DateTime? ReferentDocumentDT { get; set; }

        /// <summary>
        /// 6
        /// </summary>
        /// <remarks>
        /// Methods of payment. There must be at least one method of payment specified. Because of the structure of document we have to send all posible payment methods. Amount = 0 if paid with that method. Amounts are in indirect order.
        /// Required payment methods if present CashPayment > 0, CardPayment > 0, CheckCurrent > 0, Other > 0, Advance > 0.
        /// </remarks>
        public List<InvoicePayment> Payment { get; set; }

        /// <summary>
        /// 7
        /// </summary>
        /// <remarks>
        /// Item list of invoice.
        /// </remarks>
        public List<InvoiceItem> Items { get; set; }
    }
}
