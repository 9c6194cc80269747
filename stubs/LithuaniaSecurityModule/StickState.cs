// Stands in for the memory of Lithuania's security module: what the stick keeps between commands and across restarts
// (a JSON file named on the command line, rewritten after every command that changes it).
using System.Security.Cryptography;
using System.Text.Json;

namespace LithuaniaSecurityModule;

/// <summary>
/// The last document of one type (receipt, non-fiscal document, Z report) and, for receipts and non-fiscal documents,
/// how many of them the current fiscal day has (the Z report resets that number; a Z report's number is the fiscal
/// day's). Times are the host's wall-clock seconds since 1970 as the module sends them, amounts are cents.
/// </summary>
public class LastDocument
{
    public uint DocNr { get; set; }

    public uint GeneralDocNr { get; set; }

    public uint DateTime { get; set; }

    public byte[] Hash { get; set; } = new byte[32];

    public uint SalesAmount { get; set; }

    public uint SalesTaxAmount { get; set; }

    public uint PayoutAmount { get; set; }
}

/// <summary>
/// One document the stick signs.
/// </summary>
public class JournalEntry
{
    public uint GeneralDocNr { get; set; }

    public uint DocumentType { get; set; }

    public uint DocNr { get; set; }

    public uint DateTime { get; set; }

    public uint PositiveAmount { get; set; }

    public uint VatPositiveAmount { get; set; }

    public uint NegativeAmount { get; set; }

    public byte[] Hash { get; set; }

    public byte[] InfoBlock { get; set; }

    public byte[] Signature { get; set; }

    public string CertificateSerialNr { get; set; }

    public string SlipSignature { get; set; }

    public string DocumentCode { get; set; }
}

public class StickState
{
    /// <summary>
    /// Fixed at manufacture (kept by the reset).
    /// </summary>
    public string SerialNumber { get; set; }

    /// <summary>
    /// key=value lines fixed at manufacture (kept by the reset); VMI=on marks a production stick.
    /// </summary>
    public string CustomMemory { get; set; } = "VMI=off\nMODEL=stand-in\n";

    /// <summary>
    /// "N/A" until the module sets it (once).
    /// </summary>
    public string IdentificationNr { get; set; } = "N/A";

    public uint RegistrationNr { get; set; }

    public ulong OwnerVatId { get; set; }

    public ulong OwnerCode { get; set; }

    public string CashRegisterRegistrationNo { get; set; } = "";

    public string CashRegisterRegistrationId { get; set; } = "";

    public uint IekaSoftVersionId { get; set; }

    public uint IekaHardwareVersionId { get; set; }

    /// <summary>
    /// PKCS#8 of the RSA key the stick signs with (its certificate activated), and of one generated since whose
    /// certificate is not yet activated.
    /// </summary>
    public byte[] ActiveKey { get; set; }

    public byte[] PendingKey { get; set; }

    /// <summary>
    /// PEM per certificate slot (the module's CertificateTypeCode numbers).
    /// </summary>
    public Dictionary<byte, string> Certificates { get; set; } = new();

    /// <summary>
    /// PEM of the security module certificate the stick signs under.
    /// </summary>
    public string ActiveCertificate { get; set; }

    /// <summary>
    /// The symmetric keys generated for i.EKA (receipt codes; orders).
    /// </summary>
    public byte[] ReceiptKey { get; set; }

    public byte[] OrderKey { get; set; }

    /// <summary>
    /// Set by a settings cryptogram of i.EKA naming this stick's cash register; cleared when the stick's key changes.
    /// </summary>
    public bool Registered { get; set; }

    public uint CryptogramProvisionDate { get; set; }

    public uint OfflineDuration { get; set; }

    public uint OfflineFiscalMaxQuantity { get; set; }

    public uint OfflineNonFiscalMaxQuantity { get; set; }

    public uint OfflineZMaxQuantity { get; set; }

    /// <summary>
    /// Documents signed since the last settings cryptogram (not yet confirmed by i.EKA), and the time of the last
    /// document signed before it.
    /// </summary>
    public uint IekaFiscalDocQuantity { get; set; }

    public uint IekaNonFiscalDocQuantity { get; set; }

    public uint IekaZDocQuantity { get; set; }

    public uint IekaLastDocDate { get; set; }

    public uint GeneralDocNr { get; set; }

    public uint LastDocDateTime { get; set; }

    public LastDocument Fiscal { get; set; } = new();

    public LastDocument NonFiscal { get; set; } = new();

    public LastDocument Z { get; set; } = new();

    /// <summary>
    /// The current fiscal day's totals (the Z report moves them to Z and resets them) and the grand totals.
    /// </summary>
    public uint DaySalesAmount { get; set; }

    public uint DaySalesTaxAmount { get; set; }

    public uint DayPayoutAmount { get; set; }

    public ulong GtSalesAmount { get; set; }

    public ulong GtSalesTaxAmount { get; set; }

    public ulong GtPayoutAmount { get; set; }

    private static readonly JsonSerializerOptions _options = new() { WriteIndented = true };

    /// <summary>
    /// The stick kept in the file, or a new blank one (with a serial number of its own) when there is none.
    /// </summary>
    public static StickState Load(string path)
    {
        if (File.Exists(path))
        {
            return JsonSerializer.Deserialize<StickState>(File.ReadAllText(path), _options);
        }

        return new StickState { SerialNumber = "LTSM" + RandomNumberGenerator.GetInt32(10000000, 99999999) };
    }

    public void Save(string path)
    {
        var temporary = path + ".tmp";
        File.WriteAllText(temporary, JsonSerializer.Serialize(this, _options));
        File.Move(temporary, path, true);
    }

    /// <summary>
    /// The reset (init parameter "delete all"): a blank stick with the same serial number and custom memory.
    /// </summary>
    public StickState Blank() => new() { SerialNumber = SerialNumber, CustomMemory = CustomMemory };
}
