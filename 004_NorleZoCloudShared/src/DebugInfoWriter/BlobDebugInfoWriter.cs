using NorleZo.Cloud.AzureBlob;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace NorleZo.Cloud.Shared.DebugInfoWriter
{
    /// <summary>
    ///     Class that allows the saving and retrieving of debuginformation to an external blob storage
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BlobDebugInfoWriter : BaseDebugInfoWriter
    {
        private readonly ICloudServer _cloudServer;

        /// <summary>
        /// The container name is DebugPath, validated by the base constructor.
        /// </summary>
        public BlobDebugInfoWriter(ICloudServer cloudServer, string debugPath): base(debugPath)
        {
            if (cloudServer == null)
            {
                throw new System.ArgumentNullException(nameof(cloudServer));
            }

            _cloudServer = cloudServer;
        }

        /// <summary>
        /// Remove debugInfos that exceed the maximum number of entries to keep
        /// </summary>
        /// <param name="numberOfEntriesToKeep">Maximum number of entries to keep</param>
        public override void ClearDebugInfo(int numberOfEntriesToKeep = 15)
        {
            // No validation of numberOfEntriesToKeep here; values below 1 delete every parsed
            // blob.
            if (!_cloudServer.ExistsContainer(DebugPath))
            {
                return;
            }

            var result = GetEntryNamesToDelete(_cloudServer.GetBlobs(DebugPath), numberOfEntriesToKeep);
            foreach (var identifier in result)
            {
                foreach (var blobName in identifier.Value)
                {
                    _cloudServer.DeleteBlob(blobName, this.DebugPath);
                }
            }
        }

        /// <summary>
        /// Gets the debuginfos
        /// </summary>
        /// <returns>Collection of <see cref="DebugInfoModel"/></returns>
        public override List<DebugInfoModel> GetDebugInfos()
        {
            if (!_cloudServer.ExistsContainer(DebugPath))
            {
                return new List<DebugInfoModel>();
            }

            return GetDebugInfosInternal(_cloudServer.GetBlobs(DebugPath));
        }

        public override IEnumerable<(Stream stream, string name)> ExportDebugInfo(string identifier)
        {
            identifier = NormalizeIdentifier(identifier);
            // Lists blobs without checking the container, unlike the other methods here.
            foreach (var entryName in _cloudServer.GetBlobs(DebugPath))
            {
                // The exported name turns '^' back into '_', including in the identifier part.
                var name = DeNormalizeIdentifier(Path.GetFileName(entryName));
                if (TryGetIdentifierFromEntryName(entryName, out var id) && id == identifier)
                {
                    yield return (_cloudServer.CreateDownloadStream(entryName, DebugPath), name);
                }
            }
        }

        /// <summary>
        ///     Writes a string with the specified debug information
        /// </summary>
        /// <param name="identifier">Identification of the current record (ClientID or Device IP)</param>
        /// <param name="data">Information to write</param>
        /// <param name="debugInfoType">Information type to be saved</param>
        public override void WriteDebugInfo(string identifier, string data, DebugInfoTypes debugInfoType)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                throw new System.ArgumentNullException(nameof(identifier));
            }

            // The container is created on first write, so callers need not prepare it.
            if (!_cloudServer.ExistsContainer(DebugPath))
            {
                _cloudServer.CreateContainer(DebugPath, true);
            }

            var entryName = BaseDebugInfoWriter.GetEntryName(identifier, debugInfoType);
            _cloudServer.UploadStringContent(data, entryName, DebugPath);
        }

        /// <summary>
        ///     Writes a string of bytes with the specified debug information
        /// </summary>
        /// <param name="identifier">Identification of the current record (ClientID or Device IP)</param>
        /// <param name="data">Information to write</param>
        /// <param name="debugInfoType">Information type to be saved</param>
        public override void WriteDebugInfo(string identifier, byte[] data, DebugInfoTypes debugInfoType)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                throw new System.ArgumentNullException(nameof(identifier));
            }

            if (!_cloudServer.ExistsContainer(DebugPath))
            {
                _cloudServer.CreateContainer(DebugPath, true);
            }

            string entryName = BaseDebugInfoWriter.GetEntryName(identifier, debugInfoType);
            // The stream is disposed after writing to finish the upload; a null data array throws
            // here.
            using (var stream = _cloudServer.CreateUploadStream(entryName, DebugPath))
            {
                stream.Write(data, 0, data.Length);
                stream.Flush();
            }
        }
    }
}
