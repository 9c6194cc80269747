/*
 * Row shape for the TaxonomyMetaData table in schema Archive_DE, keyed by terminal id, holding an
 * open closing number and last transaction head number.
 */
using System;
using Dapper.Extra.Annotations;

namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

[Table("TaxonomyMetaData", "Archive_DE", false)]
public class TaxonomyMetaDataModel
{
    [Key(true)]
    public Guid TerminalId { get; set; }
    public int OpenCashPointClosingNumber { get; set; }
    public long LastTransactionHeadNumber { get; set; }
}
