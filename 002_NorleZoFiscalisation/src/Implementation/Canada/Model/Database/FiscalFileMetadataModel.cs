/*
 * Maps one fiscal file's database row for the Dapper.Extra table annotation. It holds the document
 * identity, the blob name and nullable send results that stay null until the file is sent.
 * GetFilename returns BlobFileName to meet IMetadataModel, and the cloud storage casts provider
 * results to this type.
 */
using NorleZo.Fiscalisation.Implementation.Shared.Communication.CloudFileStorage;
using Dapper.Extra.Annotations;
using System;

namespace NorleZo.Fiscalisation.Implementation.Canada.Model.Database
{
    [Table("FiscalFileMetaData", "Archive_ES", false, true)]
    public class FiscalFileMetadataModel : IMetadataModel
    {
        [Key]
        public long MetaDataId { get; set; }
        public Guid TerminalId { get; set; }
        public Guid DocumentGuid { get; set; }
        public string DocumentNumber { get; set; }
        public DateTimeOffset BookDate { get; set; }
        public string DocumentType { get; set; }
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
