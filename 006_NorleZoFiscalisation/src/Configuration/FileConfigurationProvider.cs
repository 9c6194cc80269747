using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// File-based configuration provider which stores the configuration as json file together with a checksum file.
    /// </summary>
    public class FileConfigurationProvider : JsonConfigurationProviderBase
    {
        private readonly string _configurationFile;
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of FileConfigurationProvider.
        /// It means that directory of <paramref name="configurationFile"/> shall already be created.
        /// </summary>
        /// <param name="configurationFile"></param>
        /// <param name="logger">Logger for the reporting errors</param>
        /// <exception cref="ArgumentNullException"><paramref name="configurationFile"/> is null or empty, or <paramref name="logger"/> is null.</exception>
        /// <exception cref="DirectoryNotFoundException">The directory of <paramref name="configurationFile"/> does not exist.</exception>
        public FileConfigurationProvider(string configurationFile, ILogger logger)
        {
            if (string.IsNullOrEmpty(configurationFile)) throw new ArgumentNullException(nameof(configurationFile));

            // A bare file name is resolved against the working directory.
            if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(configurationFile))))
                throw new DirectoryNotFoundException($"Directory of configuration file '{configurationFile}' not found.");

            this._configurationFile = configurationFile;

            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));

            // Loading in the constructor means Clients is set, either from the file or as an empty
            // dictionary, before any caller can use the instance.
            this.LoadConfiguration();
        }

        /// <summary>
        /// Load configuration from configuration file, if exists.
        /// If the checksum does not match, a warning is logged and the checksum file is updated.
        /// If the configuration file is missing, the checksum file is removed and an empty client list is initialized.
        /// </summary>
        public override void LoadConfiguration()
        {
            _LoadConfigurationFromFile();
        }

        /// <summary>
        /// Stores the configuration file and writes the checksum of the stored file to the checksum file.
        /// </summary>
        public override void StoreConfiguration()
        {
            _StoreConfigurationToFile();
        }

        /// <summary>
        /// Validate file configuration with a file checksum
        /// </summary>
        /// <returns></returns>
        public bool ValidateChecksum()
        {
            return _CalculateFileChecksum() == _ReadFileChecksum();
        }

        internal string GetChecksumFilename()
        {
            // For "C:\cfg\tills.json" this gives "C:\cfg\tills.check", so two files that differ
            // only by extension share one checksum file.
            return Path.Combine(Path.GetDirectoryName(_configurationFile), $"{Path.GetFileNameWithoutExtension(_configurationFile)}.check");
        }

        private void _LoadConfigurationFromFile()
        {
            if (File.Exists(_configurationFile))
            {
                string fileChecksum = this._CalculateFileChecksum();

                // An empty checksum string from a missing .check file never equals a Base64 MD5
                // hash, so a first load with no checksum file logs the warning and creates it.
                if (fileChecksum != _ReadFileChecksum())
                {
                    _logger.LogWarning($"Configuration file was changed, checksum '{fileChecksum}'!='{_ReadFileChecksum()}'.");
                    // The stored checksum is replaced with the current one, so an edit is reported
                    // only once and the edited content is then accepted as is.
                    File.WriteAllText(GetChecksumFilename(), fileChecksum);
                }

                GetFiscalClients(File.ReadAllText(_configurationFile));

                return;
            }

            // With no configuration file, a leftover checksum file means the configuration existed
            // before and was removed.
            if (File.Exists(GetChecksumFilename()))
            {
                _logger.LogWarning("Configuration file was deleted.");
                File.Delete(GetChecksumFilename());
            }

            this.Clients = new Dictionary<Guid, FiscalClient>();
        }

        private void _StoreConfigurationToFile()
        {
            File.WriteAllText(_configurationFile, GetJsonConfiguration());
            // The checksum is taken from the bytes just written, so it has to run after the
            // configuration file is saved.
            File.WriteAllText(GetChecksumFilename(), _CalculateFileChecksum());
        }

        private string _CalculateFileChecksum()
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(_configurationFile))
                {
                    // MD5 yields 16 bytes, which encode to a 24-character Base64 string.
                    return Convert.ToBase64String(md5.ComputeHash(stream));
                }
            }
        }

        private string _ReadFileChecksum()
        {
            string checksumFilename = GetChecksumFilename();
            // Creating the directory here does nothing if it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_configurationFile)));

            if (!File.Exists(checksumFilename))
            {
                // An empty string stands for no stored checksum and never equals a computed one.
                return string.Empty;
            }

            return File.ReadAllText(checksumFilename);
        }
    }
}
