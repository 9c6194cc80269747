/*
 * Maps rows of DocumentStore.MoveToCloud with TerminalId as key, holding a move state stored as
 * text plus creation and update times.
 */
using System;
using Dapper.Extra.Annotations;

namespace NorleZo.Cloud.Shared.Model.DocumentStore
{
    [Table(tableName: "MoveToCloud", schemaName: "DocumentStore")]
    public class DtoMoveToCloud
    {
        [Key]
        public Guid TerminalId { get; set; }

        public string MoveState { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public DateTimeOffset UpdatedDate { get; set; }
    }
}
