/*
 * Dapper.Extra mapping for table Fiscalisation.FiscalClient, keyed by TerminalId, holding the
 * client configuration as a string.
 */
using System;
using Dapper.Extra.Annotations;

namespace NorleZo.Cloud.Shared.Model.Configuration
{
    [Table(tableName: "FiscalClient", schemaName: "Fiscalisation")]
    public class FiscalClientTable
    {
        [Key]
        public Guid TerminalId { get; set; }

        public string FiscalClientConfiguration { get; set; }
    }
}
