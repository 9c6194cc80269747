/*
 * Plain data holder for one value of a closing report, with its element type and the closing,
 * document, user and entry time it belongs to.
 */
using NorleZo.Fiscalisation.Model.Document;
using System;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftReportElement
    {
        public string ClosingIdentifier { get; set; }
        public Guid DocumentGuid { get; set; }
        public decimal? Value { get; set; }
        public SaftReportElementTypesEnum ElementType { get; set; }
        public string UserId { get; set; }
        public DocumentType DocumentType { get; set; }
        public DateTimeOffset? SystemEntryDate { get; set; }
    }
}
