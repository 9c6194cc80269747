// Stand-in for a TSE (fiskaly TSS, Swissbit Cloud TSE): key pair, counters, registered clients, transactions and the
// signed log messages that an export returns as tar.
using System.Formats.Tar;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace TseClouds
{
    internal sealed class Tse
    {
        private readonly ECDsa _key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        private readonly List<(string Name, byte[] Content)> _log = new();

        public Tse(string id)
        {
            Id = id;
            var parameters = _key.ExportParameters(false);
            var publicKey = new byte[] { 0x04 }.Concat(parameters.Q.X).Concat(parameters.Q.Y).ToArray();
            PublicKey = Convert.ToBase64String(publicKey);
            Serial = Convert.ToHexString(SHA256.HashData(publicKey)).ToLowerInvariant();
            var request = new CertificateRequest($"CN={Serial}, O=TSE stand-in", _key, HashAlgorithmName.SHA256);
            // The certificate is self-signed with the TSE's own key. A real TSE's certificate is
            // issued by a certification authority, so here the chain consists of this one
            // certificate.
            using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
            CertificatePem = certificate.ExportCertificatePem();
            CertificateExpiration = certificate.NotAfter.ToUniversalTime();
            Created = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public string Id { get; }
        public string Serial { get; }
        public string PublicKey { get; }
        public string CertificatePem { get; }
        public DateTime CertificateExpiration { get; }
        public long Created { get; }
        public long SignatureCounter { get; private set; }
        public long TransactionCounter { get; private set; }
        public string State { get; set; } = "CREATED";
        public long TimeInit { get; set; }
        public string AdminPuk { get; set; } = RandomNumberGenerator.GetInt32(100000000, 999999999).ToString() + "0";
        public string AdminPin { get; set; }
        public bool AdminLoggedIn { get; set; }
        public Dictionary<string, string> Metadata { get; set; } = new();
        public Dictionary<string, string> Clients { get; } = new();
        public Dictionary<long, Transaction> Transactions { get; } = new();

        public const string Algorithm = "ecdsa-plain-SHA256";
        public const string TimeFormat = "unixTime";

        public Transaction Start(string clientId, string processType, string processData)
        {
            var transaction = new Transaction { Number = ++TransactionCounter, ClientId = clientId, State = "ACTIVE", ProcessType = processType ?? "", ProcessData = processData ?? "" };
            transaction.TimeStart = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Sign(transaction, "StartTransaction", transaction.TimeStart);
            Transactions[transaction.Number] = transaction;
            return transaction;
        }

        public Transaction Finish(Transaction transaction, string state, string processType, string processData)
        {
            transaction.State = state;
            transaction.ProcessType = processType ?? transaction.ProcessType;
            transaction.ProcessData = processData ?? "";
            transaction.Revision++;
            transaction.TimeEnd = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Sign(transaction, "FinishTransaction", transaction.TimeEnd);
            return transaction;
        }

        /// <summary>
        /// Signs the log message of the operation with the next signature counter.
        /// </summary>
        private void Sign(Transaction transaction, string operation, long time)
        {
            transaction.SignatureCounter = ++SignatureCounter;
            // The signed data is this semicolon-joined text, not the ASN.1 log message that a real
            // TSE signs. The exported .log files therefore hold plain text followed by the
            // signature and do not parse as real TSE log messages.
            var data = string.Join(";", operation, transaction.ClientId, transaction.Number, transaction.ProcessType,
                Convert.ToBase64String(Encoding.UTF8.GetBytes(transaction.ProcessData)), transaction.SignatureCounter, time.ToString(CultureInfo.InvariantCulture));
            transaction.Signature = Convert.ToBase64String(_key.SignData(Encoding.UTF8.GetBytes(data), HashAlgorithmName.SHA256));
            _log.Add(($"Unixt_{time}_Sig-{transaction.SignatureCounter}_Log-Tra_No-{transaction.Number}_{operation}_Client-{transaction.ClientId}.log", Encoding.UTF8.GetBytes(data + ";" + transaction.Signature)));
        }

        /// <summary>
        /// Tar of the log messages (between the unix times, if given) and the certificate.
        /// </summary>
        public byte[] Export(long? from = null, long? till = null)
        {
            using var stream = new MemoryStream();
            using (var writer = new TarWriter(stream, TarEntryFormat.Pax, leaveOpen: true))
            {
                foreach (var (name, content) in _log.Where(l => InRange(l.Name, from, till)))
                {
                    writer.WriteEntry(new PaxTarEntry(TarEntryType.RegularFile, name) { DataStream = new MemoryStream(content) });
                }

                writer.WriteEntry(new PaxTarEntry(TarEntryType.RegularFile, $"TSE_{Serial}_X509.pem") { DataStream = new MemoryStream(Encoding.ASCII.GetBytes(CertificatePem)) });
            }

            return stream.ToArray();
        }

        public void DeleteExported() => _log.Clear();

        private static bool InRange(string name, long? from, long? till)
        {
            var time = long.Parse(name.Split('_')[1], CultureInfo.InvariantCulture);
            return (from == null || time >= from) && (till == null || time <= till);
        }
    }

    internal sealed class Transaction
    {
        public Guid Guid { get; set; }
        public long Number { get; set; }
        public int Revision { get; set; } = 1;
        public string ClientId { get; set; }
        public string State { get; set; }
        public string ProcessType { get; set; }
        public string ProcessData { get; set; }
        public long TimeStart { get; set; }
        public long TimeEnd { get; set; }
        public long SignatureCounter { get; set; }
        public string Signature { get; set; }
    }
}
