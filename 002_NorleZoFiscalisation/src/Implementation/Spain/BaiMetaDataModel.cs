/*
 * Row model for the Spanish document metadata table; it records each stored blob and the outcome
 * of sending it.
 */
using System;
using Dapper.Extra.Annotations;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.CloudFileStorage;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    [TableAttribute("BaiMetaData", "Archive_ES")]
    public class BaiMetaDataModel : IMetadataModel
    {
		[KeyAttribute(true)]
		public long BaiMetaDataId { get; set; }
        public Guid TerminalId { get; set; }
        public Guid DocumentGuid { get; set; }
        public string DocumentNumber { get; set; }
        public DateTimeOffset BookDate { get; set; }
        public string DocumentType { get; set; }
        /// <summary>
        /// Null until the document is sent. Once it is set, the storage code reads HasError and
        /// SentAsync with .Value, so both must then be non-null.
        /// </summary>
        public DateTimeOffset? SentDate { get; set; }
        public bool? HasError { get; set; }
        public bool? SentAsync { get; set; }
        public string BlobFileName { get; set; }

        public string GetFilename()
        {
            return BlobFileName;
        }
    }
}
