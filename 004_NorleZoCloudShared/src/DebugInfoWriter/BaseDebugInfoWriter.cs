using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace NorleZo.Cloud.Shared.DebugInfoWriter
{
    /// <summary>
    /// Class with the base implementation of a DebugInfoWriter
    /// </summary>
    public abstract class BaseDebugInfoWriter : IDebugInfoWriter
    {
        /// <summary>
        ///     Pattern to be applied to the name of each log entry
        /// </summary>
        private static readonly string _blobNamePattern = "{0}_{1}_{2}.{3}";

        /// <summary>
        /// Used only for the readable third name part; sorting and parsing use the ticks in the
        /// first part.
        /// </summary>
        private static readonly string _dateTimeFormat = "yyyyMMdd-HHmmss";

        /// <summary>
        ///     Dictionary containing the supported debug info types and the corresponding file extension.
        /// </summary>
        protected static readonly Dictionary<DebugInfoTypes, string> _fileExtensions = new Dictionary<DebugInfoTypes, string>
        {
            { DebugInfoTypes.Debug, "debug" },
            { DebugInfoTypes.Request, "request" },
            { DebugInfoTypes.Response, "response" },
            { DebugInfoTypes.ByteDebug, "bytedebug" },
            { DebugInfoTypes.Encoding, "encoding" },
            {DebugInfoTypes.ResponseDebug, "responseDebug"},
            { DebugInfoTypes.FlinkCommand, "flinkcommand" },
            { DebugInfoTypes.RawOutputBytes, "rawoutputbytes" },
            { DebugInfoTypes.RawOutputTransmissionEncoding, "rawoutputencoding" },
            { DebugInfoTypes.RawResponse, "rawresponse" },
            { DebugInfoTypes.DataSentToCountryAuthority, "datasenttocountryauthority" },
            { DebugInfoTypes.DataReceivedFromCountryAuthority, "datareceivedfromcountryauthority" }
        };

        /// <summary>
        /// Entries whose names do not split into three parts are grouped under this key and are
        /// always deleted.
        /// </summary>
        private const string OLD_ENTRIES_KEY = "Old_Entries";

        /// <summary>
        /// A blank path is rejected up front so every derived writer has a usable location.
        /// </summary>
        protected BaseDebugInfoWriter(string debugPath)
        {
            if (string.IsNullOrWhiteSpace(debugPath))
            {
                throw new ArgumentNullException(nameof(debugPath));
            }

            DebugPath = debugPath;
        }
        
        /// <summary>
        ///     Path where to store debug info
        /// </summary>
        public string DebugPath { get; private set; }

        /// <summary>
        ///     Remove debugInfos that exceed the maximum number of entries to keep
        /// </summary>
        /// <param name="numberOfEntriesToKeep">Maximum number of entries to keep</param>
        public abstract void ClearDebugInfo(int numberOfEntriesToKeep = 15);
        
        /// <summary>
        ///     Writes a string with the specified debug information
        /// </summary>
        /// <param name="identifier">Identification of the current record (ClientID or Device IP)</param>
        /// <param name="data">Information to write</param>
        /// <param name="debugInfoType">Information type to be saved</param>
        public abstract void WriteDebugInfo(string identifier, string data, DebugInfoTypes debugInfoType);

        /// <summary>
        ///     Writes a byte array with the specified debug information
        /// </summary>
        /// <param name="identifier">Identification of the current device (ClientID or Device IP)</param>
        /// <param name="data">Information to write</param>
        /// <param name="debugInfoType">Information type to be saved</param>
        public abstract void WriteDebugInfo(string identifier, byte[] data, DebugInfoTypes debugInfoType);

        /// <summary>
        ///     This function returns a list of the devices that have debug information available on storage
        /// </summary>
        /// <returns></returns>
        public abstract List<DebugInfoModel> GetDebugInfos();

        /// <summary>
        ///     This will export the given debuginfo logs as a tuple with an input stream and a name
        /// </summary>
        /// <returns>DebugInfoModel</returns>
        public abstract IEnumerable<(Stream stream, string name)> ExportDebugInfo(string identifier);

        /// <summary>
        ///     This function builds the entry name from the given idenfier and the debugInfoType, to allow the reconstruction
        ///     of the information from the entry, or of the debuginfo io from the entryname
        ///     <a href="https://docs.microsoft.com/en-us/rest/api/storageservices/naming-and-referencing-containers--blobs--and-metadata">See MS naming rules</a>
        /// </summary>
        /// <param name="identifier">RequestID or deviceIp</param>
        /// <param name="debugInfoType">Type of debug info to be saved</param>
        /// <returns></returns>
        private protected static string GetEntryName(string identifier, DebugInfoTypes debugInfoType)
        {
            // Types absent from _fileExtensions cannot be written; adding a DebugInfoTypes value
            // needs an entry there too.
            if (!_fileExtensions.TryGetValue(debugInfoType, out var extension))
            {
                throw new NotImplementedException($"Type: {debugInfoType} is not implemented");
            }

            // Local time; the same instant supplies the ticks prefix and the readable stamp.
            var now = DateTime.Now;
            // Underscores in the identifier become '^' so the name still splits into exactly three
            // parts on '_'.
            identifier = NormalizeIdentifier(identifier);
            return string.Format(_blobNamePattern, now.Ticks, identifier, now.ToString(_dateTimeFormat, CultureInfo.InvariantCulture), extension);
        }
        
        /// <summary>
        /// Filters all entries to delete, by ordering descending and keeping the entries of the first
        /// numberOfEntriesToKeep identifiers
        /// </summary>
        /// <param name="entryNames">Collection of blob/filenames</param>
        /// <param name="numberOfEntriesToKeep">Number of entriesToKeep</param>
        /// <returns>Dictionary of Identifier paired by filenames</returns>
        private protected static Dictionary<string, List<string>> GetEntryNamesToDelete(IEnumerable<string> entryNames, int numberOfEntriesToKeep)
        {
            // Returns a map of identifier to names to delete; names of kept identifiers never
            // appear in it.
            if (entryNames == null)
            {
                throw new ArgumentNullException(nameof(entryNames));
            }

            var identifiers = new HashSet<string>();
            var result = new Dictionary<string, List<string>>();

            // Descending name order puts the newest ticks first, so the first identifiers met are
            // the most recent ones.
            foreach (var entryName in entryNames.OrderByDescending(o => o))
            {
                var fileName = Path.GetFileName(entryName);
                // Only the file name is parsed, since full paths may contain underscores.
                if (!TryGetIdentifierFromEntryName(fileName, out var identifier))
                {
                    // Add Old_Entries to old entries key
                    if (!result.ContainsKey(OLD_ENTRIES_KEY))
                    {
                        result.Add(OLD_ENTRIES_KEY, new List<string>());
                    }

                    result[OLD_ENTRIES_KEY].Add(entryName);
                }
                else if (!identifiers.Contains(identifier))
                {
                    // With numberOfEntriesToKeep 0 or less nothing is kept and every parsed entry
                    // is deleted.
                    if (identifiers.Count < numberOfEntriesToKeep)
                    {
                        identifiers.Add(identifier);
                    }
                    else
                    {
                        if (!result.ContainsKey(identifier))
                        {
                            result.Add(identifier, new List<string>());
                        }

                        // The identifier is never added to the set, so all its later, older
                        // entries also land here.
                        result[identifier].Add(entryName);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the debug infos per identifier from the given entry names
        /// </summary>
        /// <param name="entryNames">Collection of blob/filenames</param>
        /// <returns>Collection of <see cref="DebugInfoModel"/></returns>
        private protected List<DebugInfoModel> GetDebugInfosInternal(IEnumerable<string> entryNames)
        {
            // Entries whose names do not parse are skipped rather than counted.
            if (entryNames == null)
            {
                throw new ArgumentNullException(nameof(entryNames));
            }

            var result = new Dictionary<string, DebugInfoModel>();
            foreach (var entryName in entryNames)
            {
                var fileName = Path.GetFileName(entryName);
                // The first name part must be a number; other text makes long.Parse throw.
                if (!_TryGetDataFromEntryName(fileName, out var dateTime, out var identifier)) continue;
                if (!result.ContainsKey(identifier))
                {
                    // The dictionary is keyed by the normalized identifier, while the model shows
                    // the original one.
                    result.Add(identifier, new DebugInfoModel { Identifier = DeNormalizeIdentifier(identifier) });
                }

                var debugInfo = result[identifier];
                debugInfo.AddDebugInfo(dateTime);
            }

            return result.Values.ToList();
        }

        /// <summary>
        /// Normalizes the identifier
        /// </summary>
        /// <param name="identifier">Identifier to normalize</param>
        /// <returns>Normalized Identifier</returns>
        public static string NormalizeIdentifier(string identifier)
        {
            // Null or blank identifiers are returned unchanged.
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return identifier;
            }

            // An identifier that already contains '^' cannot be told apart after
            // DeNormalizeIdentifier.
            return identifier.Replace("_", "^");
        }

        /// <summary>
        /// Denormalizes the identifier
        /// </summary>
        /// <param name="identifier">Identifier to denormalize</param>
        /// <returns>DeNormalizedIdentifier</returns>
        public static string DeNormalizeIdentifier(string identifier)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return identifier;
            }

            return identifier.Replace("^", "_");
        }

        /// <summary>
        /// Tries to retrieve the identifier from the entryname
        /// </summary>
        /// <param name="entryName">Name to get the identifier from</param>
        /// <param name="identifier">Found Identifier</param>
        /// <returns>True if the identifier can be found</returns>
        public static bool TryGetIdentifierFromEntryName(string entryName, out string identifier)
        {
            identifier = null;
            if (string.IsNullOrWhiteSpace(entryName))
            {
                return false;
            }

            // Exactly three parts are required; anything else is treated as a foreign or old
            // entry.
            var entrynameParts = entryName.Split('_');
            if (entrynameParts.Length != 3)
            {
                return false;
            }

            identifier = entrynameParts[1];
            return true;
        }

        /// <summary>
        /// Tries to retrieve the identifier and the DateTime from the entryname
        /// </summary>
        /// <param name="entryName">Name to get the identifier from</param>
        /// <param name="dateTime">Recorded datetime</param>
        /// <param name="identifier">Found Identifier</param>
        /// <returns>True if the identifier and the datetime can be found</returns>
        private static bool _TryGetDataFromEntryName(string entryName, out DateTime dateTime, out string identifier)
        {
            dateTime = DateTime.MinValue;
            identifier = null;
            if (string.IsNullOrWhiteSpace(entryName))
            {
                return false;
            }

            var entrynameParts = entryName.Split('_');
            if (entrynameParts.Length != 3)
            {
                return false;
            }

            // The first part is read as DateTime ticks, the value written by GetEntryName.
            dateTime = new DateTime(long.Parse(entrynameParts[0]));
            identifier = entrynameParts[1];
            return true;
        }
    }
}
