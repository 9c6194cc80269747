/*
 * Row shape for the CurrentReference table in schema Archive_DE, keyed by terminal and transaction
 * id together, with optional closing number and business date.
 */
using System;
using Dapper.Extra.Annotations;

namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

[Table("CurrentReference", "Archive_DE", false)]
public class CurrentReferenceModel
{
    [Key(true)]
    public Guid TerminalId { get; set; }
    [Key(true)]
    public string TransactionId { get; set; }
    public long? ClosingNumber { get; set; }
    public string CashRegisterId { get; set; }
    public DateTimeOffset? BusinessDate { get; set; }
}
