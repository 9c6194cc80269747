/*
 * Maps a row of the DocumentStore.DocAuthComGroupMetaData table through Dapper.Extra attributes;
 * rows of DocAuthComMetaData and DocAuthComGroupMetaDataJournal refer to it by
 * DocAuthComGroupMetaDataId.
 */
using System;
using Dapper.Extra.Annotations;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model.DocumentStore
{
    [Table("DocAuthComGroupMetaData", "DocumentStore")]
    internal class DtoAuthComGroupMetaData
    {
        /// <summary>
        /// Primary key
        /// </summary>
        [Key(true)]
        public long DocAuthComGroupMetaDataId { get; set; }
        public Guid RequestGuid { get; set; }
        public DateTimeOffset SentDate { get; set; }
        /// <summary>
        /// Nullable, so a row can be stored without a response date.
        /// </summary>
        public DateTimeOffset? ResponseDate { get; set; }
        public string GroupBlobFileName { get; set; }
        public string GroupResultBlobFileName { get; set; }
    }
}
