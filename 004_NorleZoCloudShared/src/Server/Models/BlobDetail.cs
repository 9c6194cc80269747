using System;

namespace NorleZo.Cloud.Shared.Server.Models
{
    /// <summary>
    /// Blob detail class
    /// </summary>
    public class BlobDetail
    {
        /// <summary>
        /// Only the name is guaranteed; the dates can be unset.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Created
        /// </summary>
        public DateTimeOffset? Created { get; set; }

        /// <summary>
        /// LastModified
        /// </summary>
        public DateTimeOffset? LastModified { get; set; }

        public long Size { get; set; }
    }
}
