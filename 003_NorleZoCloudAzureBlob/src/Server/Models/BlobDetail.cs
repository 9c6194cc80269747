/*
 * One entry from GetBlobsDetailed; LastModified falls back to Created, and Size falls back to 0
 * when unknown.
 */
using System;

namespace NorleZo.Cloud.AzureBlob.Server.Models
{
    public class BlobDetail
    {
        public string Name { get; set; }
        public DateTimeOffset? Created { get; set; }
        public DateTimeOffset? LastModified { get; set; }
        public long Size { get; set; }
    }
}
