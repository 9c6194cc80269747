/*
 * Maps rows of DocumentStore.CreatedDocumentCache; its two Key attributes make TerminalId plus
 * DocumentGuid a composite key for a stored fiscal response string.
 */
using System;
using Dapper.Extra.Annotations;

namespace NorleZo.Cloud.Shared.Model.DocumentStore
{
    [Table(tableName: "CreatedDocumentCache", schemaName: "DocumentStore")]
    public class DtoCreatedDocumentCache
    {
        [Key]
        public Guid TerminalId { get; set; }

        [Key]
        public Guid DocumentGuid { get; set; }

        public string FiscalResponse { get; set; }
    }
}
