using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Shared;

namespace NorleZo.Fiscalisation.Implementation.Norway.Signing
{
    /// <summary>
    /// Where a register's rolling signature is kept between documents.
    /// </summary>
    internal interface INorwayChainStateStore
    {
        /// <summary>
        /// The number recorded for the last document signed for the register, and the signature that sealed it.
        /// Both null when the register has none recorded.
        /// </summary>
        (string LastNumber, string LastSignature) Read();

        /// <summary>Records the number just used and the signature it sealed, as the new chain state.</summary>
        void Write(int number, string signature);
    }

    /// <summary>
    /// Keeps the chain state of a register in a file; when the file is missing or empty the state is taken
    /// from the stored documents.
    /// </summary>
    internal sealed class NorwayChainStateFileStore : INorwayChainStateStore
    {
        /// <summary>
        /// One chain file per register, inside the directory given.
        /// </summary>
        private readonly string _path;
        private readonly Func<(string LastNumber, string LastSignature)> _seedFromStoredDocuments;

        internal NorwayChainStateFileStore(
            string directory,
            string registerId,
            Func<(string LastNumber, string LastSignature)> seedFromStoredDocuments)
        {
            if (string.IsNullOrEmpty(directory))
            {
                throw new ArgumentNullException(nameof(directory));
            }
            if (string.IsNullOrEmpty(registerId))
            {
                throw new ArgumentNullException(nameof(registerId));
            }

            _seedFromStoredDocuments = seedFromStoredDocuments ?? throw new ArgumentNullException(nameof(seedFromStoredDocuments));
            // Separators in the register id are replaced, so the file stays directly in the given
            // directory. For example "12/3" becomes "chain_12_3.json".
            string fileName = "chain_" +
                              registerId.Replace(Path.DirectorySeparatorChar, '_').Replace(Path.AltDirectorySeparatorChar, '_') + ".json";
            _path = Path.Combine(directory, fileName);
        }

        public (string LastNumber, string LastSignature) Read()
        {
            if (!File.Exists(_path))
            {
                return _seedFromStoredDocuments();
            }

            ChainState state = JsonConvert.DeserializeObject<ChainState>(File.ReadAllText(_path));
            // A file whose JSON is "null" or empty deserializes to null and is reseeded from the
            // stored documents, the same as a missing file.
            if (state == null)
            {
                return _seedFromStoredDocuments();
            }
            // The number is converted back to invariant text so NextNumber parses it the same way
            // as a seeded value.
            return (state.LastNumber?.ToString(CultureInfo.InvariantCulture), state.LastSignature);
        }

        public void Write(int number, string signature)
        {
            // Written atomically so a crash cannot leave a half-written state that would break the
            // next read.
            AtomicFile.WriteAllText(_path, JsonConvert.SerializeObject(
                new ChainState { LastNumber = number, LastSignature = signature }));
        }

        private sealed class ChainState
        {
            public int? LastNumber { get; set; }

            public string LastSignature { get; set; }
        }
    }

    /// <summary>
    /// Serialises the read-increment-sign-record sequence per register, for the life of the process.
    /// </summary>
    internal sealed class NorwaySignatureChain
    {
        /// <summary>
        /// Static, so every module instance in the process shares one lock per register key.
        /// Entries are never removed.
        /// </summary>
        private static readonly Dictionary<string, NorwaySignatureChain> Registers = new Dictionary<string, NorwaySignatureChain>();
        private static readonly object RegistryGate = new object();

        private readonly object _gate = new object();

        private NorwaySignatureChain()
        {
        }

        /// <summary>
        /// The chain for the given register key, created on first use.
        /// </summary>
        internal static NorwaySignatureChain ForRegister(string registerKey)
        {
            if (string.IsNullOrEmpty(registerKey))
            {
                throw new ArgumentNullException(nameof(registerKey));
            }

            lock (RegistryGate)
            {
                if (!Registers.TryGetValue(registerKey, out NorwaySignatureChain chain))
                {
                    chain = new NorwaySignatureChain();
                    Registers.Add(registerKey, chain);
                }
                return chain;
            }
        }

        /// <summary>
        /// Reads, signs over, and records in one step, under the register's lock, so two documents cannot
        /// sign the same number or chain over the same predecessor.
        /// </summary>
        internal TResult Append<TResult>(INorwayChainStateStore stateStore, Func<int, string, (string Signature, TResult Result)> signer)
        {
            if (stateStore == null)
            {
                throw new ArgumentNullException(nameof(stateStore));
            }
            if (signer == null)
            {
                throw new ArgumentNullException(nameof(signer));
            }

            // Reading, signing and writing happen under one lock. Outside it, two documents could
            // sign the same number or chain over the same predecessor.
            lock (_gate)
            {
                (string lastNumber, string lastSignature) = stateStore.Read();
                int number = NextNumber(lastNumber);
                // The first document chains over the literal "0" rather than an empty string.
                string previousSignature = string.IsNullOrEmpty(lastSignature) ? "0" : lastSignature;

                (string signature, TResult result) = signer(number, previousSignature);
                // If the signer throws, nothing is written, so the same number is used again next
                // time.
                stateStore.Write(number, signature);
                return result;
            }
        }

        private static int NextNumber(string recordedNumber)
        {
            if (string.IsNullOrEmpty(recordedNumber))
            {
                return 1; // a register's first document
            }
            // A recorded number that is not an integer stops the chain instead of restarting it at
            // 1, which would reuse numbers.
            if (!int.TryParse(recordedNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
            {
                throw new InvalidOperationException(
                    $"The last fiscal document number '{recordedNumber}' is not a valid integer; the signature-chain sequence cannot be continued.");
            }
            // Incremented without a checked context, so int.MaxValue would wrap to a negative
            // number.
            return number + 1;
        }
    }
}
