// Stands in for the vendor's fiscal cloud: what the cloud keeps, in memory for the life of the process
// (terminals registered with their client configuration and licences, country configurations, stored files,
// moves to the cloud, IoT devices, the certificates issued to the terminals, their FinanzOnline and i.EKA registrations,
// i.EKA's uploads).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace FiscalCloud;

public class CloudState
{
    public CloudState(IDictionary<string, string> accounts)
    {
        Accounts = new ConcurrentDictionary<string, string>(accounts);
    }

    /// <summary>
    /// Cloud API keys and their secrets (HTTP basic authentication).
    /// </summary>
    public ConcurrentDictionary<string, string> Accounts { get; }

    public ConcurrentDictionary<Guid, Terminal> Terminals { get; } = new();

    /// <summary>
    /// Country configurations by "country/clientId" (JSON as sent).
    /// </summary>
    public ConcurrentDictionary<string, string> CountryConfigurations { get; } = new();

    public List<StoredFile> Files { get; } = new();

    /// <summary>
    /// Lithuania: the uploads i.EKA received (Ieka.cs), by their request number.
    /// </summary>
    public ConcurrentDictionary<string, IekaRequest> IekaRequests { get; } = new();

    /// <summary>
    /// Issues the terminals' signing certificates.
    /// </summary>
    public CertificateAuthority CertificateAuthority { get; } = new();

    /// <summary>
    /// Key that signs the download addresses of stored files.
    /// </summary>
    public byte[] UrlKey { get; } = RandomNumberGenerator.GetBytes(32);

    private int _lastShortId;

    public string NextGlobalShortId()
    {
        // base62 (0-9, A-Z, a-z) of a running number, four digits
        const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        var number = Interlocked.Increment(ref _lastShortId);
        var text = "";
        for (var i = 0; i < 4; i++, number /= 62)
        {
            text = digits[number % 62] + text;
        }

        return text;
    }

    public List<StoredFile> FilesOf(Guid clientId, string license, string container)
    {
        lock (Files)
        {
            return Files.Where(f => f.ClientId == clientId && (license == null || f.License == license) && (container == null || f.Container == container)).ToList();
        }
    }
}

public class Terminal
{
    public Guid UniqueClientId { get; set; }

    public string Account { get; set; }

    /// <summary>
    /// The client configuration as the service sent it (JSON).
    /// </summary>
    public JsonObject FiscalClient { get; set; }

    public List<string> Licenses { get; set; } = new();

    public Guid LicenseConsumerId => Guid.TryParse((string)FiscalClient?["LicenseConsumerId"], out var id) ? id : Guid.Empty;

    public string StoreNumber => (string)FiscalClient?["StoreNumber"];

    public string TerminalNumber => (string)FiscalClient?["TerminalNumber"];

    /// <summary>
    /// The country as the model writes it ("[1] = Austria").
    /// </summary>
    public string FiscalCountry => (string)FiscalClient?["FiscalCountry"];

    public string GlobalShortId { get; set; }

    public string InitializationDate { get; set; }

    public string DecommissioningDate { get; set; }

    public string ClientVersion { get; set; }

    public string UpgradeTime { get; set; }

    /// <summary>
    /// State of the move to cloud fiscalisation: null (not started), Preparing, Finished, Moved, Finalized or Error...
    /// </summary>
    public string MoveState { get; set; }

    /// <summary>
    /// The IoT hub device key of the terminal (base64), once the cloud has issued IoT access.
    /// </summary>
    public string DeviceKey { get; set; }

    /// <summary>
    /// The signing certificates issued to the terminal by name ("" = its default certificate).
    /// </summary>
    public ConcurrentDictionary<string, IssuedCertificate> Certificates { get; } = new();

    /// <summary>
    /// Austria: cash registers and signature certificates the terminal registered with FinanzOnline through the cloud.
    /// </summary>
    public FinanzOnlineAccount FinanzOnline { get; } = new();

    /// <summary>
    /// Messages the client sent for its contacts (CloudMessage / MessageApiModel as sent, with the contact type).
    /// </summary>
    public List<JsonObject> Messages { get; } = new();

    /// <summary>
    /// Lithuania: the terminal's i.EKA registration (null until it registers).
    /// </summary>
    public LithuaniaRegistration Lithuania { get; set; }
}

public class StoredFile
{
    public int Number { get; set; }

    public Guid ClientId { get; set; }

    public string License { get; set; }

    /// <summary>
    /// Empty for files stored directly under the licence.
    /// </summary>
    public string Container { get; set; }

    public string Name { get; set; }

    public byte[] Content { get; set; }

    public DateTime StoredUtc { get; set; }
}
