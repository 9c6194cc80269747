/*
 * Maps a row of DocumentStore.DocAuthComGroupMetaDataJournal through Dapper.Extra attributes; each
 * row holds a journal date and blob file name and refers to a group row by
 * DocAuthComGroupMetaDataId.
 */
using System;
using Dapper.Extra.Annotations;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model.DocumentStore
{
    [Table("DocAuthComGroupMetaDataJournal", "DocumentStore")]
    internal class DtoAuthComGroupMetaDataJournal
    {
        /// <summary>
        /// Primary key
        /// </summary>
        [Key(true)]
        public long DocAuthComGroupMetaDataJournalId { get; set; }
        public long DocAuthComGroupMetaDataId { get; set; }
        public DateTimeOffset JournalDate { get; set; }
        public string BlobFileName { get; set; }
    }
}
