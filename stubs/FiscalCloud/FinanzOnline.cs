// Stands in for the vendor's fiscal cloud: its relay to the Austrian FinanzOnline cash register web service
// (configuration/at/fon/{clientId}/...), which Austrian clients use to register their cash registers and the
// signature certificates of their signature devices and to have receipts checked. Open to registered Austrian
// terminals; what they register is kept per terminal and the state answers come from it. Answers as the service
// reads them: BoolResponse {Activated, Message} and ResultResponse {Result, Message} (success = no Message).
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace FiscalCloud;

/// <summary>
/// What a terminal registered with FinanzOnline.
/// </summary>
public class FinanzOnlineAccount
{
    /// <summary>
    /// Signature certificates by their serial number (decimal).
    /// </summary>
    public Dictionary<string, FinanzOnlineRegistration> Certificates { get; } = new();

    /// <summary>
    /// Cash registers by their cash register id.
    /// </summary>
    public Dictionary<string, FinanzOnlineRegistration> CashRegisters { get; } = new();

    /// <summary>
    /// The relay's FinanzOnline session of the terminal: opened when it asks for access, closed when it clears the cache.
    /// </summary>
    public bool SessionOpen { get; set; }
}

public class FinanzOnlineRegistration
{
    /// <summary>
    /// The serial (hex) or cash register id as registered.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Certificate: its type and issuer as sent; cash register: none.
    /// </summary>
    public string Type { get; set; }

    public string Issuer { get; set; }

    /// <summary>
    /// Cash register: the AES key of its turnover counter (base64).
    /// </summary>
    public string AesKey { get; set; }

    public DateTime Registered { get; set; }

    public DateTime? Recommissioned { get; set; }

    /// <summary>
    /// Out of operation from this time, for this reason (null while in operation).
    /// </summary>
    public DateTime? DropoutFrom { get; set; }

    public string DropoutReason { get; set; }

    /// <summary>
    /// Registered by a test client.
    /// </summary>
    public bool Test { get; set; }

    public bool ActiveAt(DateTime time) => DropoutFrom == null || time < DropoutFrom;
}

public static class FinanzOnline
{
    private static readonly string SignatureDeviceFailed = Base64Url(Encoding.UTF8.GetBytes("Sicherheitseinrichtung ausgefallen"));

    public static void Map(RouteGroupBuilder api, CloudState state)
    {
        const string fon = "configuration/at/fon/{id:guid}";

        api.MapGet(fon, (Guid id) =>
        {
            var refusal = _Refusal(state, id, out var terminal);
            if (refusal == null)
            {
                lock (terminal)
                {
                    terminal.FinanzOnline.SessionOpen = true;
                }
            }

            return _Bool(refusal == null, refusal);
        });

        api.MapDelete(fon + "/cache", (Guid id) => _Bool(state, id, account =>
        {
            var open = account.SessionOpen;
            account.SessionOpen = false;
            return (open, open ? null : "Keine FinanzOnline-Sitzung offen.");
        }));

        // signature certificates: registered by their hex serial, dropped out by the decimal one
        api.MapGet(fon + "/certificate", (Guid id, HttpContext context) => _Bool(state, id, account =>
        {
            var registration = _Find(account.Certificates, _Serial(_Query(context, "securityCertificate")));
            return (registration != null && registration.ActiveAt(DateTime.Now), null);
        }));

        api.MapPost(fon + "/certificate", (Guid id, HttpContext context) => _Result(state, id, "RegisterSecurityCertificate", account =>
        {
            var serialHex = _Query(context, "securityCertificate");
            var serial = _Serial(serialHex);
            if (serial == null)
            {
                return $"Seriennummer '{serialHex}' des Signaturzertifikats ist ungültig.";
            }

            if (account.Certificates.TryGetValue(serial, out var registered) && registered.ActiveAt(DateTime.Now))
            {
                return $"Signaturzertifikat {serialHex} ist bereits angemeldet.";
            }

            account.Certificates[serial] = new FinanzOnlineRegistration
            {
                Id = serialHex, Type = _Query(context, "certificateType"), Issuer = _Query(context, "issuer"),
                Registered = _Date(context, "requestDateTime") ?? DateTime.Now, Test = _IsTest(context)
            };
            return null;
        }));

        api.MapPut(fon + "/certificate", (Guid id, HttpContext context) => _Result(state, id, "SetSecurityCertificateState", account =>
            _Recommission(_Find(account.Certificates, _Serial(_Query(context, "securityCertificate"))), "Signaturzertifikat", context)));

        api.MapDelete(fon + "/certificate", (Guid id, HttpContext context) => _Result(state, id, "UnregisterSecurityCertificate", account =>
            _Dropout(_Find(account.Certificates, _Serial(_Query(context, "securityCertificate"), NumberStyles.Integer)), "Signaturzertifikat", context)));

        // cash registers: registered with the AES key of their turnover counter
        api.MapGet(fon + "/cashregister", (Guid id, HttpContext context) => _Bool(state, id, account =>
        {
            var registration = _Find(account.CashRegisters, _Query(context, "cashRegisterId"));
            return (registration != null && registration.ActiveAt(DateTime.Now), null);
        }));

        api.MapPost(fon + "/cashregister", async (Guid id, HttpContext context) =>
        {
            string aesKey;
            try
            {
                aesKey = JsonSerializer.Deserialize<string>(await new StreamReader(context.Request.Body).ReadToEndAsync());
            }
            catch (JsonException)
            {
                aesKey = null;
            }

            return _Result(state, id, "RegisterCashRegister", account =>
            {
                var cashRegisterId = _Query(context, "cashRegisterId");
                if (string.IsNullOrEmpty(cashRegisterId))
                {
                    return "Kassenidentifikationsnummer fehlt.";
                }

                if (!_IsAesKey(aesKey))
                {
                    return "AES-Schlüssel ist kein AES-256-Schlüssel (base64).";
                }

                if (account.CashRegisters.TryGetValue(cashRegisterId, out var registered) && registered.ActiveAt(DateTime.Now))
                {
                    return $"Registrierkasse {cashRegisterId} ist bereits angemeldet.";
                }

                account.CashRegisters[cashRegisterId] = new FinanzOnlineRegistration
                {
                    Id = cashRegisterId, AesKey = aesKey, Registered = _Date(context, "requestDateTime") ?? DateTime.Now, Test = _IsTest(context)
                };
                return null;
            });
        });

        api.MapPut(fon + "/cashregister", (Guid id, HttpContext context) => _Result(state, id, "SetCashRegisterState", account =>
            _Recommission(_Find(account.CashRegisters, _Query(context, "cashRegisterId")), "Registrierkasse", context)));

        api.MapDelete(fon + "/cashregister", (Guid id, HttpContext context) => _Result(state, id, "UnregisterCashRegister", account =>
            _Dropout(_Find(account.CashRegisters, _Query(context, "cashRegisterId")), "Registrierkasse", context)));

        // receipt check (as FinanzOnline's Belegcheck): an RKSV receipt of a registered cash register in operation,
        // signed with a registered certificate in operation, its turnover counter readable with the registered AES key
        // (zero on the start receipt)
        api.MapGet(fon + "/document/validate", (Guid id, HttpContext context) => _Bool(state, id, account =>
        {
            var message = _CheckReceipt(account, _Query(context, "depDocument"));
            return (message == null, message);
        }));
    }

    private static string _CheckReceipt(FinanzOnlineAccount account, string depDocument)
    {
        var parts = (depDocument ?? "").Split('.');
        string[] fields;
        try
        {
            fields = parts.Length == 3 ? Encoding.UTF8.GetString(FromBase64Url(parts[1])).Split('_') : null;
        }
        catch (FormatException)
        {
            fields = null;
        }

        if (fields == null || fields.Length != 13 || !fields[1].StartsWith("R1-"))
        {
            return "Beleg ist kein RKSV-Beleg (JWS kompakt).";
        }

        var (cashRegisterId, receiptNumber, encryptedTurnover, certificate, chainingValue) = (fields[2], fields[3], fields[10], fields[11], fields[12]);
        if (!account.CashRegisters.TryGetValue(cashRegisterId, out var cashRegister) || !cashRegister.ActiveAt(DateTime.Now))
        {
            return $"Registrierkasse {cashRegisterId} ist nicht angemeldet.";
        }

        var serial = _Serial(certificate);
        if (serial == null || !account.Certificates.TryGetValue(serial, out var registered) || !registered.ActiveAt(DateTime.Now))
        {
            return $"Signaturzertifikat {certificate} ist nicht angemeldet.";
        }

        if (parts[2] == SignatureDeviceFailed)
        {
            return "Beleg wurde bei ausgefallener Sicherheitseinrichtung erstellt (keine Signatur).";
        }

        // training (TRA) and cancellation (STO) receipts carry no counter
        if (encryptedTurnover != "VFJB" && encryptedTurnover != "U1RP")
        {
            var turnover = _DecryptTurnover(encryptedTurnover, cashRegisterId, receiptNumber, cashRegister.AesKey);
            if (turnover == null || turnover < 0)
            {
                return "Umsatzzähler lässt sich mit dem AES-Schlüssel der Registrierkasse nicht entschlüsseln.";
            }

            var startReceipt = chainingValue == Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(cashRegisterId)), 0, 8);
            if (startReceipt && turnover != 0)
            {
                return "Startbeleg: Umsatzzähler ist nicht 0.";
            }
        }

        return null;
    }

    /// <summary>
    /// The turnover counter in cents: AES-256-CTR with the first 16 bytes of SHA-256(cash register id + receipt number)
    /// as counter block, 8 bytes big-endian (RKSV).
    /// </summary>
    private static long? _DecryptTurnover(string encrypted, string cashRegisterId, string receiptNumber, string aesKey)
    {
        byte[] data;
        try
        {
            data = Convert.FromBase64String(encrypted);
        }
        catch (FormatException)
        {
            return null;
        }

        if (data.Length < 5 || data.Length > 8)
        {
            return null;
        }

        using var aes = Aes.Create();
        aes.Key = Convert.FromBase64String(aesKey);
        var keyStream = aes.EncryptEcb(SHA256.HashData(Encoding.UTF8.GetBytes(cashRegisterId + receiptNumber)).Take(16).ToArray(), PaddingMode.None);
        long value = 0;
        for (var i = 0; i < data.Length; i++)
        {
            value = (value << 8) | (byte)(data[i] ^ keyStream[i]);
        }

        // a shorter counter is a signed number of its own length
        return data.Length == 8 ? value : value << (64 - 8 * data.Length) >> (64 - 8 * data.Length);
    }

    private static string _Recommission(FinanzOnlineRegistration registration, string what, HttpContext context)
    {
        if (registration == null)
        {
            return $"{what} ist nicht angemeldet.";
        }

        if (registration.ActiveAt(DateTime.Now))
        {
            return $"{what} {registration.Id} ist in Betrieb.";
        }

        var recommissionDate = _Date(context, "recommissionDate");
        if (recommissionDate == null)
        {
            return "Datum der Wiederinbetriebnahme fehlt.";
        }

        registration.Recommissioned = recommissionDate;
        registration.DropoutFrom = null;
        registration.DropoutReason = null;
        return null;
    }

    private static string _Dropout(FinanzOnlineRegistration registration, string what, HttpContext context)
    {
        if (registration == null)
        {
            return $"{what} ist nicht angemeldet.";
        }

        if (registration.DropoutFrom != null)
        {
            return $"{what} {registration.Id} ist bereits außer Betrieb.";
        }

        var reason = _Query(context, "reason");
        if (string.IsNullOrEmpty(reason))
        {
            return "Grund des Ausfalls fehlt.";
        }

        registration.DropoutReason = reason;
        registration.DropoutFrom = _Date(context, "fromDate") ?? DateTime.Now;
        return null;
    }

    /// <summary>
    /// Why the terminal may not use FinanzOnline, null when it may.
    /// </summary>
    private static string _Refusal(CloudState state, Guid id, out Terminal terminal)
    {
        if (!state.Terminals.TryGetValue(id, out terminal))
        {
            return $"Terminal {id} is not registered.";
        }

        return terminal.FiscalCountry?.EndsWith("Austria") == true || terminal.FiscalCountry == "1" ? null : "FinanzOnline is for Austrian clients only.";
    }

    private static IResult _Bool(bool activated, string message) => Results.Json(new { Activated = activated, Message = message });

    private static IResult _Bool(CloudState state, Guid id, Func<FinanzOnlineAccount, (bool Activated, string Message)> answer)
    {
        var refusal = _Refusal(state, id, out var terminal);
        if (refusal != null)
        {
            return _Bool(false, refusal);
        }

        lock (terminal)
        {
            var (activated, message) = answer(terminal.FinanzOnline);
            return _Bool(activated, message);
        }
    }

    /// <summary>
    /// The request's result; its Message says why it failed (none on success).
    /// </summary>
    private static IResult _Result(CloudState state, Guid id, string requestType, Func<FinanzOnlineAccount, string> request)
    {
        var message = _Refusal(state, id, out var terminal);
        if (message == null)
        {
            lock (terminal)
            {
                message = request(terminal.FinanzOnline);
            }
        }

        return Results.Json(new { Result = message == null ? $"{requestType}: OK" : $"{requestType}: Fehler", Message = message });
    }

    private static FinanzOnlineRegistration _Find(Dictionary<string, FinanzOnlineRegistration> registrations, string key) =>
        key == null ? null : registrations.GetValueOrDefault(key);

    private static string _Query(HttpContext context, string name)
    {
        var value = context.Request.Query[name].ToString();
        return string.IsNullOrEmpty(value) ? null : value;
    }

    private static bool _IsTest(HttpContext context) => bool.TryParse(_Query(context, "isTest"), out var test) && test;

    /// <summary>
    /// Dates as the service's REST client writes them (the date's ToString in its culture, or ISO).
    /// </summary>
    private static DateTime? _Date(HttpContext context, string name)
    {
        var text = _Query(context, name);
        foreach (var culture in new[] { CultureInfo.InvariantCulture, CultureInfo.CurrentCulture, CultureInfo.GetCultureInfo("de-AT") })
        {
            if (text != null && DateTime.TryParse(text, culture, DateTimeStyles.AllowWhiteSpaces, out var date))
            {
                return date;
            }
        }

        return null;
    }

    /// <summary>
    /// A certificate serial (hex, or decimal for the dropout) as its decimal number; null when it is none.
    /// </summary>
    private static string _Serial(string serial, NumberStyles style = NumberStyles.HexNumber)
    {
        return serial != null && BigInteger.TryParse(style == NumberStyles.HexNumber ? "0" + serial : serial, style, CultureInfo.InvariantCulture, out var number)
            ? number.ToString(CultureInfo.InvariantCulture)
            : null;
    }

    private static bool _IsAesKey(string key)
    {
        try
        {
            return key != null && Convert.FromBase64String(key).Length == 32;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static byte[] FromBase64Url(string text)
    {
        var base64 = text.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
    }
}
