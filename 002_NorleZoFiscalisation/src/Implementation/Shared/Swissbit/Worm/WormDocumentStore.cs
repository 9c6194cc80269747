using Microsoft.Extensions.Logging;
using NorleZo.Common.Logging;
using NorleZo.Fiscalisation.Implementation.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm
{
    /// <summary>
    /// Maps document names to their starting block on the WORM device and keeps that map in a
    /// per-client reference file.
    /// </summary>
    public class WormDocumentStore : LoggingBase
    {
        private const string ReferenceFileName = "wormDocumentReferences.dat";
        /// <summary>
        /// Names are compared case-insensitively once loaded, so names that differ only in case
        /// collide.
        /// </summary>
        private readonly Dictionary<string, int> _documentReferences;

        public IWormHardware WormHardware { get; set; }

		private Guid _uniqueClientId;

        public WormDocumentStore(ILogger logger, IWormHardware wormHardware, Guid uniqueClientId) : base(logger, "WormDocumentStore")
        {
            WormHardware = wormHardware ?? throw new ArgumentNullException(nameof(wormHardware));
            _uniqueClientId = uniqueClientId;

            _documentReferences = LoadDocumentReferences();
        }

        /// <summary>
        /// Write a text document to the next available block and add reference with provided identificator name.
        /// </summary>
        public bool WriteDocument(string identificator, string content)
        {
            if (string.IsNullOrWhiteSpace(identificator))
                throw new ArgumentNullException(nameof(identificator));
            if (content == null)
                throw new ArgumentNullException(nameof(content));
            if (_documentReferences.ContainsKey(identificator))
                throw new InvalidOperationException($"Document with id '{identificator}' already exists.");

            // The start block is taken from the device size before the write, so it points at
            // where this document begins.
            var startBlock = FindNextFreeBlock();
            if (startBlock < 0)
                throw new InvalidOperationException("No free block available on the WORM device.");

            var isSuccess = WormHardware.WriteToDevice(content);

            if (!isSuccess)
            {
                // On a failed write no reference is recorded, so the same name can be written
                // again later.
                return false;
            }

            WormHardware.RefreshStatus();
            _documentReferences[identificator] = startBlock;
            // The reference file is rewritten after every write; if this fails after the device
            // write, the data is on the device but has no name.
            SaveDocumentReferences();
            
            return true;
        }

        /// <summary>
        /// Read a text document by its identificator reference.
        /// </summary>
        public string ReadDocument(string documentId)
        {
            if (!_documentReferences.TryGetValue(documentId, out var startBlock))
                throw new KeyNotFoundException($"Document with id '{documentId}' not found.");

            int nextBlockToRead;
            return WormHardware.ReadDataFromDevice(startBlock, out nextBlockToRead);
        }

        public bool DocumentExists(string documentId)
        {
            return _documentReferences.ContainsKey(documentId);
        }

        private int FindNextFreeBlock()
        {
            var writeIndex = WormHardware.CurrentSize;
            var wormSize = WormHardware.WormSize;
            if (writeIndex >= wormSize)
            {
                return -1; // No free block
            }
            return (int)writeIndex;
        }

        private Dictionary<string, int> LoadDocumentReferences()
        {
            var references = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            var referenceFile = GetReferenceFilePath(true);
            if (!File.Exists(referenceFile))
                return references;

            foreach (var line in File.ReadAllLines(referenceFile))
            {
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                var parts = line.Split('|');
                // Malformed lines are skipped. A name containing '|' splits into more than two
                // parts and is lost on reload.
                if (parts.Length == 2 && int.TryParse(parts[1], out int block))
                {
                    references[parts[0]] = block;
                }
            }

            return references;
        }

        private void SaveDocumentReferences()
        {
            var lines = _documentReferences.Select(kvp => $"{kvp.Key}|{kvp.Value}");
            File.WriteAllLines(GetReferenceFilePath(), lines);
        }

        private string GetReferenceFilePath(bool createIfItDoesNotExist = false)
        {
            var localClientDataPath = _GetLocalClientDirectory();
            if (createIfItDoesNotExist) { Directory.CreateDirectory(localClientDataPath); }

            var referenceFile = Path.Combine(_GetLocalClientDirectory(), ReferenceFileName);

            // Creating an empty file means later loads find it and parse zero entries.
            if (createIfItDoesNotExist && !File.Exists(referenceFile)) { File.Create(referenceFile).Dispose(); }

            return referenceFile;
        }

		private string _GetLocalClientDirectory()
		{
			return TrustedFiscalModule.GetStaticStandardLocalClientDataPath(_uniqueClientId);
		}

		/// <summary>
		/// Exports the raw data and command responses stored on the WORM device.
		/// </summary>
		/// <returns>
		/// A tuple where item1 is the list of command responses and item2 is the list of raw data blocks.
		/// </returns>
		public (List<string> CommandResponses, List<byte[]> RawData) ExportWormData()
		{
			// Initialize the lists to store the command responses and raw data.
			List<string> commandResponses = new List<string>();
			List<byte[]> rawData = new List<byte[]>();

			// Refresh the WORM device status to ensure we have the latest info.
			WormHardware.RefreshStatus();

			// Read through the device from block 0 up to (but not including) CurrentSize.
			for (int i = 0; i >= 0 && i < (long)WormHardware.CurrentSize; )
			{
				// Try to read one block at index i. 'next' will be set to the next block index
				int next;
				var (rawBlock, commandText) = WormHardware.ReadDataOrCommandFromDevice(i, out next);

				// If the read returned raw data, add that to our rawData list.
				if (rawBlock != null)
				{
					rawData.Add(rawBlock);
				}
				else
				{
					// Otherwise, the read returned a command response string.
					commandResponses.Add(commandText);
				}

				// Move our loop pointer to the next block as indicated by the read operation.
				i = next;
			}

			// Return the lists as a tuple.
			return (commandResponses, rawData);
		}
    }
}
