using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Common.IO;
using Path = System.IO.Path;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// File configuration provider. Used by client application for configuration of fiscal module.
    /// </summary>
    public class FileConfigurationProvider : JsonConfigurationProviderBase
    {
        private readonly string _configurationFile;
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileConfigurationProvider"/> class.
        /// </summary>
        /// <param name="configurationFile">The configuration file path and name.</param>
        /// <param name="logger">The logger.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="DirectoryNotFoundException"/>
        public FileConfigurationProvider(string configurationFile, ILogger logger)
        {
            if (string.IsNullOrEmpty(configurationFile))
            {
                throw new ArgumentNullException(nameof(configurationFile));
            }

            // Only the directory must exist; a missing file is handled on load as an empty
            // configuration.
            if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(configurationFile))))
            {
                throw new DirectoryNotFoundException($"Directory of configuration file '{configurationFile}' not found.");
            }

            _configurationFile = configurationFile;
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            // Loading in the constructor means the checksum and changed-client files are read and
            // possibly rewritten as soon as the provider is created.
            LoadConfiguration();
        }

        /// <summary>
        /// Load configuration from configuration file.
        /// </summary>
        /// <exception cref="Exception"/>
        protected override void LoadConfiguration()
        {
            _LoadConfigurationFromFile();
        }

        /// <summary>
        /// Store configuration to configuration file.
        /// </summary>
        protected override void StoreConfiguration()
        {
            _StoreConfigurationToFile();
        }

        /// <summary>
        /// Save changed client list for next process - or delete it when no changes.
        /// </summary>
        /// <param name="changedClients">The changed clients since module start.</param>
        protected override void PersistClientChangedList(Dictionary<Guid, Boolean> changedClients)
        {
            try
            {
                var changedClientFile = File.Exists(GetChangedClientsFilename());
                // A null map counts the same as an empty one.
                var changesExist = (changedClients is not null) && (changedClients.Count > 0);

                // Non-short-circuit & evaluates both sides; the result equals && here since both
                // are plain booleans.
                if (!changesExist & changedClientFile)
                {
                    // No changes remain, so a stale file is removed and the next process does not
                    // reapply old changes.
                    File.Delete(GetChangedClientsFilename());
                }
                else if (changesExist)
                {
                    var changedClientsJson = Newtonsoft.Json.JsonConvert.SerializeObject(changedClients);
                    FileOperation.WriteAllTextWithoutBuffering(GetChangedClientsFilename(), changedClientsJson);
                }
            }
            catch (Exception e)
            {
                // Failures are only logged; the configuration itself is still treated as stored.
                _logger.LogError(e, "Error while persisting client configuration changed list.");
            }
        }

        /// <summary>
        /// Validates the checksum.
        /// </summary>
        /// <returns>True if checksum valid - else false.</returns>
        public bool ValidateChecksum()
        {
            // Throws if the configuration file is missing, since the checksum reads the file.
            return _CalculateFileChecksum() == _ReadFileChecksum();
        }

        // Helper method -----------------------------------------------------------
        internal string GetChecksumFilename()
        {
            return Path.Combine(Path.GetDirectoryName(_configurationFile), Path.GetFileNameWithoutExtension(_configurationFile) + ".check");
        }

        internal string GetChangedClientsFilename()
        {
            return Path.Combine(Path.GetDirectoryName(_configurationFile), Path.GetFileNameWithoutExtension(_configurationFile) + ".changed");
        }

        /// <summary>
        /// Load configuration from file.
        /// </summary>
        private void _LoadConfigurationFromFile()
        {
            if (File.Exists(_configurationFile))
            {
                // read client configuration from file
                GetFiscalClients(File.ReadAllText(_configurationFile));

                // read changed clients since module start
                _LoadChangedClientsFromFile();

                var calculatedChecksum = _CalculateFileChecksum();
                if (calculatedChecksum != _ReadFileChecksum())
                {
                    _logger.LogWarning($"Configuration file was changed, checksum '{calculatedChecksum}'!='{_ReadFileChecksum()}'.");

                    // file modified --> force update of clients

                    var changedClients = Clients.ToDictionary(c => c.Key, c => true);
                    ResetChangedClients(changedClients, true);
					
                    // The new checksum is stored so the same edit is not reported again on the
                    // next start.
                    FileOperation.WriteAllTextWithoutBuffering(GetChecksumFilename(), calculatedChecksum);
                }
            }
            else
            {
                if (File.Exists(GetChecksumFilename()))
                {
                    _logger.LogWarning("Configuration file was deleted.");

                    File.Delete(GetChecksumFilename());
                }
	            
                // With no file there are no clients, so the changed list is cleared as well.
                ResetChangedClients(null, true);
                Clients = new Dictionary<Guid, FiscalClient>();
            }
        }

        /// <summary>
        /// Load list with changed client ids since module start.
        /// </summary>
        private void _LoadChangedClientsFromFile()
        {
            // reset changed clients first
            ResetChangedClients(null, false);

            var changedClientsFile = GetChangedClientsFilename();

            if (!File.Exists(changedClientsFile))
            {
                return;
            }

            try
            {
                // read file content and handle old and new format
                var jsonToken = JToken.Parse(File.ReadAllText(changedClientsFile));

                // A JSON array is the plain id list; duplicates are dropped and each id maps to
                // false. An object is read directly as id to flag.
                var changedClients = jsonToken.Type == JTokenType.Array
                    ? jsonToken.ToObject<List<Guid>>().Distinct().ToDictionary(clientId => clientId, _ => false)
                    : jsonToken.ToObject<Dictionary<Guid, bool>>();

                ResetChangedClients(changedClients, false);
            }
            catch (Exception e)
            {
                // A corrupt list is logged and the list stays empty, so loading continues.
                _logger.LogError(e, "Error while loading client configuration changed list.");
            }
        }

        /// <summary>
        /// Store configuration in file.
        /// </summary>
        private void _StoreConfigurationToFile()
        {
            // The configuration is written before its checksum, because the checksum is computed
            // from the file on disk.
            FileOperation.WriteAllTextWithoutBuffering(_configurationFile, GetJsonConfiguration());

            // write checksum
            FileOperation.WriteAllTextWithoutBuffering(GetChecksumFilename(), _CalculateFileChecksum());
        }

        /// <summary>
        /// Calculate the checksum of the configuration file.
        /// </summary>
        /// <returns>The calculated checksum.</returns>
        private string _CalculateFileChecksum()
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(_configurationFile))
                {
                    // The MD5 hash is Base64-encoded so it can be stored as text and compared as a
                    // string.
                    return Convert.ToBase64String(md5.ComputeHash(stream));
                }
            }
        }

        /// <summary>
        /// Read file content of checksum file.
        /// </summary>
        /// <returns>The checksum string. Empty string if check file doesn't exist.</returns>
        private string _ReadFileChecksum()
        {
            var checksumFilename = GetChecksumFilename();
            // Creates the configuration directory as a side effect of reading.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_configurationFile)));
            if (!File.Exists(checksumFilename))
            {
                // An empty string never equals a Base64 MD5, so a missing check file always counts
                // as a mismatch.
                return string.Empty;
            }
            
            return File.ReadAllText(checksumFilename);
        }
    }
}
