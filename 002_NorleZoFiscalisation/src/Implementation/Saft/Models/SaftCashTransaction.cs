/*
 * Plain data holder for the header of one cash transaction in the SAF-T model, with its amounts,
 * dates, version strings, signature data and sums for each category. SaftDocument stores it in
 * CashTransactions keyed by DocumentGuid. The same Guid keys this transaction's lines, VAT rates,
 * payments and response fields in the sibling dictionaries, so that Guid is what ties them
 * together.
 */
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftCashTransaction
    {
        #region From Document
        /// <summary>
        /// Document Identified of Closing which it belongs to.
        /// </summary>
        public string ClosingIdentifier { get; set; }
        /// <summary>
        /// Must equal the key used in SaftDocument's Guid-keyed dictionaries for this transaction's
        /// lines, VAT rates and payments, or those entries cannot be matched to it.
        /// </summary>
        public Guid DocumentGuid { get; set; }

        /// <summary>
        /// Fiscal Document number
        /// </summary>
        public string DocumentId { get; set; }
        public string FiscalDocumentNumber { get; set; }
        public decimal TotalGrossAmount { get; set; }
        public decimal TotalNetAmount { get; set; }
        public DocumentType DocumentType { get; set; }
        public string DocumentUserId { get; set; }
        public string DocumentPartnerId { get; set; }
        public bool IsTraining { get; set; }
        public DateTimeOffset BookDate { get; set; }
        public DateTimeOffset? ServicePeriodEnd { get; set; }
        public DateTimeOffset? SystemEntryDate { get; set; }
        public DateTimeOffset? AccountingDate { get; set; }
        public string DocumentNumber { get; set; }
        public string AllocationGroup { get; set; }

        public string SignedData { get; set; }
        public string ApplicationVersion { get; set; }
        public string FiscalModuleVersion { get; set; }
        public string FiscalCountryModuleVersion { get; set; }
        public decimal? Rounding { get; set; }
        /// <summary>
        /// The setter is internal, so only code in this assembly can assign the signature.
        /// </summary>
        public string Signature { get; internal set; }
        public bool HasResponse { get; set; }
        public string CertificatePem { get; set; }
        public bool HasDepositOnEmpties { get; set; }
        public decimal DepositOnEmptiesSum { get; set; }
        public decimal MoneyTransferSum { get; set; }
        public decimal RevenueSum { get; set; }
        public decimal ReturnsSum { get; set; }
        public decimal DiscountsSum { get; set; }
        public int ItemPositionsCount { get; set; }
        public int ReturnPositionsCount { get; set; }
        public bool HasCreditSale { get; set; }
        public ReturnReasonType? DocumentReferenceReturnReasonType { get; set; }

        /// <summary>
        /// Has no initialiser, so it stays null until a caller assigns a dictionary.
        /// </summary>
        public Dictionary<string, object> AdditionalFields { get; set; }
        public string ServiceType { get; set; }

        #endregion


    }

}
