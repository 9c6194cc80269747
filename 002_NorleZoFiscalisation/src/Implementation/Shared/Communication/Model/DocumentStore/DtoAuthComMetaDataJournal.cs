/*
 * Maps one row of the document store journal table, linking a journal entry to its document
 * metadata row and naming the blob that holds its text.
 */
using System;
using Dapper.Extra.Annotations;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model.DocumentStore
{
    /// <summary>
    /// DTO for the document store AuthComMetaDataJournal table.
    /// </summary>
    [Table("DocAuthComMetaDataJournal", "DocumentStore", false, true)]
    internal class DtoAuthComMetaDataJournal
    {
        [Key(true)]
        public Int64 DocAuthComMetaDataJournalId { get; set; }

        public Int64 DocAuthComMetaDataId { get; set; }

        public DateTimeOffset JournalDate { get; set; }

        /// <summary>
        /// Set by AddJournalEntry to an acqueue name ending in .jour.acqueue.
        /// </summary>
        public string TempBlobFileName { get; set; }
    }
}
