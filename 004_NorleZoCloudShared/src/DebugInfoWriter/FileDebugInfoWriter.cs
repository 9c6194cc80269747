using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace NorleZo.Cloud.Shared.DebugInfoWriter
{
    /// <summary>
    ///     Class that allows the saving and retrieving of debuginformation to a file
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FileDebugInfoWriter : BaseDebugInfoWriter
    {
        public FileDebugInfoWriter(string debugPath) : base(debugPath)
        {
        }

        /// <summary>
        /// Remove debugInfos that exceed the maximum number of entries to keep
        /// </summary>
        /// <param name="numberOfEntriesToKeep">Maximum number of entries to keep</param>
        public override void ClearDebugInfo(int numberOfEntriesToKeep = 15)
        {
            // Values below 1 are rejected because they would delete every debug file.
            if (numberOfEntriesToKeep < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(numberOfEntriesToKeep));
            }

            if (!Directory.Exists(DebugPath))
            {
                return;
            }

            // Directory.GetFiles returns full paths, which File.Delete then uses directly.
            var result = GetEntryNamesToDelete(Directory.GetFiles(DebugPath), numberOfEntriesToKeep);
            foreach (var identifier in result)
            {
                foreach (var fileName in identifier.Value)
                {
                    File.Delete(fileName);
                }
            }
        }

        /// <summary>
        /// Gets the debuginfos
        /// </summary>
        /// <returns>Collection of <see cref="DebugInfoModel"/></returns>
        public override List<DebugInfoModel> GetDebugInfos()
        {
            if (!Directory.Exists(DebugPath))
            {
                return new List<DebugInfoModel>();
            }

            var allFiles = Directory.GetFiles(DebugPath);
            return GetDebugInfosInternal(allFiles);
        }

        public override IEnumerable<(Stream stream, string name)> ExportDebugInfo(string identifier)
        {
            identifier = NormalizeIdentifier(identifier);
            // Throws if the folder does not exist, since no existence check comes first; the
            // enumeration is lazy.
            foreach (var entryName in Directory.GetFiles(DebugPath))
            {
                var name = DeNormalizeIdentifier(Path.GetFileName(entryName));
                if (TryGetIdentifierFromEntryName(Path.GetFileName(entryName), out var id) && identifier == id)
                {
                    // Each returned stream is opened for reading and must be disposed by the
                    // caller.
                    yield return (File.Open(entryName, FileMode.Open, FileAccess.Read), name);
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
                throw new ArgumentNullException(nameof(identifier));
            }

            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(DebugPath);
            var fileName = BaseDebugInfoWriter.GetEntryName(identifier, debugInfoType);
            File.WriteAllText(Path.Combine(DebugPath, fileName), data);
        }

        /// <summary>
        ///     Writes a string of bytes with the specified debug information
        /// </summary>
        /// <param name="identifier">Identification of the current record (ClientID or Device IP)</param>
        /// <param name="data">Information to write</param>
        /// <param name="debugInfoType">Information type to be saved</param>
        public override void WriteDebugInfo(string identifier, byte[] data, DebugInfoTypes debugInfoType)
        {
            // Repeats the check GetEntryName already makes, so unknown types fail before anything
            // is written.
            if (!_fileExtensions.TryGetValue(debugInfoType, out var extension))
            {
                throw new NotImplementedException($"Type: {debugInfoType} is not implemented");
            }

            if (string.IsNullOrWhiteSpace(identifier))
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            Directory.CreateDirectory(DebugPath);
            var fileName = BaseDebugInfoWriter.GetEntryName(identifier, debugInfoType);
            File.WriteAllBytes(Path.Combine(DebugPath, fileName), data);
        }
    }
}
