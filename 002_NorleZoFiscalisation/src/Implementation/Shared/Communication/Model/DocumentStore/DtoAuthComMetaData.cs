/*
 * Maps a row of DocumentStore.DocAuthComMetaData through Dapper.Extra attributes, recording a
 * terminal, a document GUID and date, and an optional group link.
 */
using System;
using Dapper.Extra.Annotations;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model.DocumentStore
{
    [Table("DocAuthComMetaData", "DocumentStore")]
    internal class DtoAuthComMetaData
    {
        /// <summary>
        /// Primary key
        /// </summary>
        [Key(true)]
        public long DocAuthComMetaDataId { get; set; }
        public Guid TerminalId { get; set; }
        public Guid DocumentGuid { get; set; }
        public DateTimeOffset DocumentDate { get; set; }
        /// <summary>
        /// Nullable: a row may have no link to a DocAuthComGroupMetaData row.
        /// </summary>
        public long? DocAuthComGroupMetaDataId { get; set; }
        /// <summary>
        /// Nullable, so besides true and false a row can hold no error result at all.
        /// </summary>
        public bool? HasError { get; set; }
        public string TempBlobFileName { get; set; }
        public DateTimeOffset? DeletedDateTime { get; set; }
    }
}
