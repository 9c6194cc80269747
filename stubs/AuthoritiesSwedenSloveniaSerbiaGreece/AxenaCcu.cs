// Stand-in for the Axena cloud control unit (Sweden, s.srv4pos.com / a.srv4pos.com): registers each receipt of a cash
// register and answers with the control code it computes over the receipt data and the serial of the organisation's
// control unit (assigned on first use and kept).
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace AuthoritiesSwedenSloveniaSerbiaGreece
{
    internal sealed class AxenaCcu
    {
        private sealed class Register
        {
            public int LastNumber;
            public readonly Dictionary<int, string> Codes = new();
        }

        private readonly byte[] _unitSecret = RandomNumberGenerator.GetBytes(32);
        private readonly Dictionary<string, string> _serials = new();
        private readonly Dictionary<string, Register> _registers = new();

        /// <summary>The API key sent as "Basic base64(ISO-8859-1 key)"; null when missing.</summary>
        internal static string ApiKey(string authorization)
        {
            if (string.IsNullOrEmpty(authorization) || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            try
            {
                var key = Encoding.Latin1.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                return key.Length == 0 ? null : key;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        internal (int Status, object Body) Handshake(string authorization)
        {
            return ApiKey(authorization) == null ? (401, new { message = "Missing or invalid api key." }) : (200, new { status = "OK", time = DateTimeOffset.Now });
        }

        internal (int Status, object Body) RegisterReceipt(string authorization, string organizationId, string cashRegisterId, JsonNode body)
        {
            if (ApiKey(authorization) == null) return (401, new { message = "Missing or invalid api key." });
            if (string.IsNullOrEmpty(organizationId) || !organizationId.StartsWith("se") || organizationId.Length < 3)
                return (400, new { message = $"Organisation id '{organizationId}' is not valid (se + organisation number)." });
            if (body == null) return (400, new { message = "No receipt data." });

            var type = body.Str("Type");
            var number = (int)body.Long("DocNum");
            if (type is not ("Normal" or "Copy" or "Proforma")) return (400, new { message = $"Receipt type '{type}' is not valid." });
            if (number <= 0) return (400, new { message = "DocNum must be positive." });

            var registerKey = organizationId + "/" + cashRegisterId;
            if (!_registers.TryGetValue(registerKey, out var register)) _registers[registerKey] = register = new Register();
            if (type == "Copy" && !register.Codes.ContainsKey(number))
                return (409, new { message = $"Copy of receipt {number}, which is not registered for cash register '{cashRegisterId}'." });
            if (type != "Copy" && number <= register.LastNumber)
                return (409, new { message = $"Receipt number {number} is not above the last registered number {register.LastNumber}." });

            if (!_serials.TryGetValue(organizationId, out var serial))
                _serials[organizationId] = serial = $"NZCCU{_serials.Count + 1:D7}";

            // The control code: HMAC-SHA256 with the unit's key over the registered data, first 20 bytes as hex.
            var vat = string.Join(";", body.Get("AdditionalParameters") is JsonObject p ? p.Select(kv => kv.Key + "=" + kv.Value) : Array.Empty<string>());
            var data = string.Join("|", serial, organizationId, cashRegisterId, number, body.Str("BookDate"), type, body.Long("Amount"), body.Bool("Retur"), vat);
            using var hmac = new HMACSHA256(_unitSecret.Concat(Encoding.UTF8.GetBytes(serial)).ToArray());
            var code = Json.Hex(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)).Take(20).ToArray());

            if (type != "Copy")
            {
                register.LastNumber = number;
                register.Codes[number] = code;
            }
            return (200, new { response = code, controlUnitSerial = serial });
        }
    }
}
