/*
 * Plain data holder for one item group's gross amount, tied to a closing, user, document type and
 * book date; SaftDocument keeps lists of these per string key.
 */
using NorleZo.Fiscalisation.Model.Document;
using System;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftItemGroup
    {
        public string ItemGroupId { get; set; }
        public string ItemCaption { get; set; }
        public string ClosingIndentifier { get; set; }
        public decimal GrossAmount { get; set; }
        public string DocumentUserId { get; set; }
        public DocumentType DocumentType { get; set; }
        public DateTimeOffset BookDate { get; set; }
    }
}
