/*
 * Builds Azure-backed ICloudServer instances that all share the factory's logger, and can register
 * them under a name for later lookup. CreateAzureServer returns a server that is not stored
 * anywhere. CreateAndAddAzureServer creates one the same way and adds it to an in-memory
 * dictionary. A name therefore has to be registered through CreateAndAddAzureServer (or the test
 * hook) before the indexer can return it.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.Shared.Server;
using System;
using System.Collections.Generic;

namespace NorleZo.Cloud.Shared
{
    /// <summary>
    /// Server factory.
    /// </summary>
    public class CloudServerFactory
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Maps names to servers using the default string comparer, so lookups are ordinal and
        /// case-sensitive.
        /// </summary>
        private Dictionary<string, ICloudServer> _cloudServers = new Dictionary<string, ICloudServer>();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CloudServerFactory(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public ICloudServer CreateAndAddAzureServer(string name, string serviceUrl, string accountName, string accountKey, BlobConfiguration configuration = null)
        {
            var server = CreateAzureServer(serviceUrl, accountName, accountKey, configuration);
            // Dictionary.Add throws ArgumentException for a name already registered and
            // ArgumentNullException for a null name. In both cases the server just built is never
            // returned. An empty name is accepted here but cannot be read back through the
            // indexer.
            _cloudServers.Add(name, server);
            return server;
        }

        public ICloudServer CreateAzureServer(string serviceUrl, string accountName, string accountKey, BlobConfiguration configuration = null)
        {
            return new AzureServer(_logger, serviceUrl, accountName, accountKey, configuration);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null or empty name and ArgumentOutOfRangeException
        /// for an unregistered one; it never returns null, so call ContainsKey first to test a
        /// name.
        /// </summary>
        public ICloudServer this[string name]
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentNullException(nameof(name));
                }

                if (!_cloudServers.ContainsKey(name))
                {
                    throw new ArgumentOutOfRangeException(nameof(name), $"The server with the given name ({name}) doesn't exists.");
                }

                return _cloudServers[name];
            }
        }

        public bool ContainsKey(string name)
        {
            // Dictionary.ContainsKey throws ArgumentNullException for a null name.
            return _cloudServers.ContainsKey(name);
        }

        /// <summary>
        /// Only for unit tests. Pleaes do not use it for any other reasons.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        internal void AddCloudServerForTestsOnly(string name, ICloudServer server)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (server == null)
            {
                throw new ArgumentNullException(nameof(server));
            }

            // Writes to the same registry as CreateAndAddAzureServer, so a duplicate name throws
            // ArgumentException.
            _cloudServers.Add(name, server);
        }
    }
}
