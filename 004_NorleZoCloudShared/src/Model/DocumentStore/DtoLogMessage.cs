/*
 * Maps rows of DocumentStore.LogMessage, each with a terminal, a DbLogType from the provider
 * namespace, message text and creation time; it declares no Key.
 */
using System;
using Dapper.Extra.Annotations;
using NorleZo.Cloud.Shared.Provider;

namespace NorleZo.Cloud.Shared.Model.DocumentStore
{
    [Table(tableName: "LogMessage", schemaName: "DocumentStore")]
    public class DtoLogMessage
    {
        public Guid TerminalId { get; set; }

        public DbLogType LogType { get; set; }
        
        public string LogMessage { get; set; }

        public DateTimeOffset CreatedDate { get; set; }
    }
}
