/*
 * Contract for writing debug entries, as text or bytes tagged with a DebugInfoTypes value, under
 * DebugPath, and for listing, exporting by identifier and pruning them.
 */
using System.Collections.Generic;
using System.IO;

namespace NorleZo.Cloud.Shared.DebugInfoWriter
{
    public interface IDebugInfoWriter
    {
        string DebugPath { get; }
        /// <summary>
        /// Unless told otherwise, it keeps 15 entries.
        /// </summary>
        void ClearDebugInfo(int numberOfEntriesToKeep = 15);
        void WriteDebugInfo(string identifier, string data, DebugInfoTypes debugInfoType);
        void WriteDebugInfo(string identifier, byte[] data, DebugInfoTypes debugInfoType);
        List<DebugInfoModel> GetDebugInfos();
        IEnumerable<(Stream stream, string name)> ExportDebugInfo(string identifier);
    }
}
