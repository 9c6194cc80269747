// Stand-in for fiskaly SIGN DE v2 (https://kassensichv-middleware.fiskaly.com/api/v2): the calls FiskalyCloud makes.
// API keys are remembered with their first secret; a TSS goes CREATED -> UNINITIALIZED -> INITIALIZED (admin PIN set
// with the PUK it handed out, admin login needed for initializing, clients and deregistering); transactions are
// started under a uuid and finished or cancelled under their number with the next revision.
using System.Text.Json.Nodes;

namespace TseClouds
{
    internal sealed class Fiskaly
    {
        private readonly Dictionary<string, string> _apiKeys = new();
        private readonly HashSet<string> _tokens = new();
        private readonly Dictionary<string, Tse> _tss = new();
        private readonly Dictionary<string, byte[]> _exports = new();
        private readonly Dictionary<string, (string Serial, string State, long Created)> _clients = new();

        public IResult Handle(string method, string path, IQueryCollection query, string authorization, JsonNode body)
        {
            var parts = path.Trim('/').Split('/');
            if (parts[0] == "auth" && method == "POST")
            {
                return Authenticate(body);
            }

            // Refresh tokens go into the same set as access tokens, so they pass as bearer tokens
            // too; the real service keeps the two kinds apart.
            if (!authorization.StartsWith("Bearer ") || !_tokens.Contains(authorization.Substring(7)))
            {
                return Error(401, "E_UNAUTHORIZED", "You have to authenticate to the service first.");
            }

            if (parts[0] != "tss")
            {
                return Error(404, "E_NOT_FOUND", "Unknown resource.");
            }

            if (parts.Length == 1)
            {
                // Every TSS held in the process is listed, whatever API key was used, whereas the
                // real service lists only those of the caller's organization.
                return Results.Json(new JsonObject { ["data"] = new JsonArray(_tss.Values.Select(Tss).ToArray()), ["count"] = _tss.Count });
            }

            var tssId = parts[1];
            if (parts.Length == 2 && method == "PUT")
            {
                var created = new Tse(tssId) { Metadata = Metadata(body?["metadata"]) };
                _tss[tssId] = created;
                return Results.Json(Tss(created));
            }

            if (!_tss.TryGetValue(tssId, out var tss))
            {
                return Error(404, "E_TSS_NOT_FOUND", $"TSS '{tssId}' not found.");
            }

            switch (parts.Length > 2 ? parts[2] : "")
            {
                case "" when method == "GET":
                    return Results.Json(Tss(tss));
                case "" when method == "PATCH":
                    return ChangeState(tss, (string)body?["state"]);
                case "admin" when parts.Length == 3 && method == "PATCH":
                    if ((string)body?["admin_puk"] != tss.AdminPuk)
                    {
                        return Error(401, "E_ADMIN_PUK", "Wrong admin PUK.");
                    }

                    tss.AdminPin = (string)body?["new_admin_pin"];
                    return Results.Json(new JsonObject());
                case "admin" when parts.Length == 4 && parts[3] == "auth":
                    tss.AdminLoggedIn = tss.AdminPin != null && (string)body?["admin_pin"] == tss.AdminPin;
                    return tss.AdminLoggedIn ? Results.Json(new JsonObject()) : Error(401, "E_ADMIN_PIN", "Wrong admin PIN.");
                case "admin" when parts.Length == 4 && parts[3] == "logout":
                    tss.AdminLoggedIn = false;
                    return Results.Json(new JsonObject());
                case "metadata" when method == "PATCH":
                    tss.Metadata = Metadata(body);
                    return Results.Json(Tss(tss));
                case "client":
                    return Client(method, parts, tss, body);
                case "tx" when parts.Length == 4 && method == "PUT":
                    return PutTransaction(tss, parts[3], query, body);
                // Only a transaction number is looked up here, so a uuid gives 404; the real
                // service also accepts the transaction's uuid on this path.
                case "tx" when parts.Length == 4 && method == "GET":
                    return long.TryParse(parts[3], out var number) && tss.Transactions.TryGetValue(number, out var found)
                        ? Results.Json(Tx(tss, found))
                        : Error(404, "E_TX_NOT_FOUND", "Transaction not found.");
                case "export":
                    return Export(method, parts, tss, query);
            }

            return Error(404, "E_NOT_FOUND", "Unknown resource.");
        }

        private IResult Authenticate(JsonNode body)
        {
            var key = (string)body?["api_key"];
            var secret = (string)body?["api_secret"];
            var refresh = (string)body?["refresh_token"];
            // Any non-empty API key is accepted on first use and bound to the secret given with
            // it, unlike the real service, which knows only keys created for an organization
            // beforehand.
            if (refresh != null ? !_tokens.Contains(refresh) : string.IsNullOrEmpty(key) || string.IsNullOrEmpty(secret) || (_apiKeys.TryGetValue(key, out var known) && known != secret))
            {
                return Error(401, "E_UNAUTHORIZED", "Invalid credentials.");
            }

            if (key != null)
            {
                _apiKeys[key] = secret;
            }

            var token = Guid.NewGuid().ToString("N");
            var refreshToken = Guid.NewGuid().ToString("N");
            _tokens.Add(token);
            _tokens.Add(refreshToken);
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // The expiry times are only reported: tokens stay valid for the life of the process,
            // while the real service lets them lapse.
            return Results.Json(new JsonObject
            {
                ["access_token"] = token,
                ["access_token_expires_at"] = now + 3600,
                ["refresh_token"] = refreshToken,
                ["refresh_token_expires_at"] = now + 86400
            });
        }

        private IResult ChangeState(Tse tss, string state)
        {
            switch (state)
            {
                case "UNINITIALIZED" when tss.State == "CREATED":
                    break;
                case "INITIALIZED" when tss.State == "UNINITIALIZED" && tss.AdminLoggedIn:
                    tss.TimeInit = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    break;
                case "DISABLED":
                case "UNINITIALIZED" when tss.State == "INITIALIZED" && tss.AdminLoggedIn && !_clients.Any(c => c.Key.StartsWith(tss.Id + "/") && c.Value.State == "REGISTERED"):
                    break;
                default:
                    return Error(400, "E_TSS_STATE", $"State change from {tss.State} to {state} not allowed.");
            }

            tss.State = state;
            return Results.Json(Tss(tss));
        }

        private IResult Client(string method, string[] parts, Tse tss, JsonNode body)
        {
            if (parts.Length == 3 && method == "GET")
            {
                var clients = _clients.Where(c => c.Key.StartsWith(tss.Id + "/") && c.Value.State == "REGISTERED")
                    .Select(c => Client(tss, c.Key.Substring(tss.Id.Length + 1))).ToArray();
                return Results.Json(new JsonObject { ["data"] = new JsonArray(clients), ["count"] = clients.Length });
            }

            var key = tss.Id + "/" + parts[3];
            if (parts.Length == 4 && method == "PUT")
            {
                if (!tss.AdminLoggedIn || tss.State != "INITIALIZED")
                {
                    return Error(401, "E_ADMIN_AUTH", "Admin login and an initialized TSS needed.");
                }

                _clients[key] = ((string)body?["serial_number"], "REGISTERED", DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                return Results.Json(Client(tss, parts[3]));
            }

            if (parts.Length == 4 && method == "PATCH")
            {
                if (!tss.AdminLoggedIn || !_clients.TryGetValue(key, out var client))
                {
                    return Error(401, "E_ADMIN_AUTH", "Admin login needed or client unknown.");
                }

                _clients[key] = (client.Serial, (string)body?["state"], client.Created);
                return Results.Json(Client(tss, parts[3]));
            }

            if (parts.Length == 5 && parts[4] == "tx" && method == "GET")
            {
                var transactions = tss.Transactions.Values.Where(t => t.ClientId == parts[3] && t.State == "ACTIVE").Select(t => Tx(tss, t)).ToArray();
                return Results.Json(new JsonObject { ["data"] = new JsonArray(transactions), ["count"] = transactions.Length });
            }

            return Error(404, "E_NOT_FOUND", "Unknown resource.");
        }

        /// <summary>
        /// Start under a new uuid (revision 1); finish (state 2) or cancel (state 1) under the number with the next revision.
        /// </summary>
        private IResult PutTransaction(Tse tss, string id, IQueryCollection query, JsonNode body)
        {
            if (tss.State != "INITIALIZED")
            {
                return Error(400, "E_TSS_NOT_INITIALIZED", "TSS is not initialized.");
            }

            var stateNode = body?["state"];
            // Any state other than cancelled, ACTIVE included, finishes the transaction below; the
            // real service keeps a transaction active on such an update and only raises its
            // revision.
            var cancel = stateNode is JsonValue value && (value.TryGetValue<int>(out var number) ? number == 1 : (string)value == "CANCELLED");
            var clientId = (string)body?["client_id"];
            var raw = body?["schema"]?["raw"];
            var processType = (string)raw?["process_type"];
            var processData = raw?["process_data"] is JsonNode data ? System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)data)) : null;
            if (!_clients.TryGetValue(tss.Id + "/" + clientId, out var client) || client.State != "REGISTERED")
            {
                return Error(400, "E_CLIENT_NOT_REGISTERED", $"Client '{clientId}' is not registered.");
            }

            if (Guid.TryParse(id, out var guid))
            {
                var existing = tss.Transactions.Values.FirstOrDefault(t => t.Guid == guid);
                if (existing == null)
                {
                    var started = tss.Start(clientId, processType, processData);
                    started.Guid = guid;
                    return Results.Json(Tx(tss, started));
                }

                id = existing.Number.ToString();
            }

            if (!long.TryParse(id, out var txNumber) || !tss.Transactions.TryGetValue(txNumber, out var transaction))
            {
                return Error(400, "E_TX_UPSERT", "Transaction `tx_number` does not yet exist.");
            }

            if (transaction.State != "ACTIVE" || query["tx_revision"].ToString() != (transaction.Revision + 1).ToString())
            {
                return Error(409, "E_TX_REVISION", $"Transaction {txNumber} is {transaction.State} at revision {transaction.Revision}.");
            }

            return Results.Json(Tx(tss, tss.Finish(transaction, cancel ? "CANCELLED" : "FINISHED", processType, processData)));
        }

        private IResult Export(string method, string[] parts, Tse tss, IQueryCollection query)
        {
            if (parts.Length < 4)
            {
                return Error(404, "E_NOT_FOUND", "Unknown resource.");
            }

            var key = tss.Id + "/" + parts[3];
            if (parts.Length == 4 && method == "PUT")
            {
                long? from = long.TryParse(query["start_date"], out var f) ? f : null;
                long? till = long.TryParse(query["end_date"], out var t) ? t : null;
                _exports[key] = tss.Export(from, till);
            }

            if (!_exports.TryGetValue(key, out var tar))
            {
                return Error(404, "E_EXPORT_NOT_FOUND", "Export not found.");
            }

            // An export is complete as soon as it is requested, whereas the real service builds it
            // in the background and reports pending and working states first.
            return parts.Length == 5 && parts[4] == "file"
                ? Results.Bytes(tar, "application/x-tar")
                : Results.Json(new JsonObject { ["_id"] = parts[3], ["tss_id"] = tss.Id, ["state"] = "COMPLETED" });
        }

        private JsonObject Client(Tse tss, string clientId)
        {
            var client = _clients[tss.Id + "/" + clientId];
            return new JsonObject
            {
                ["_id"] = clientId, ["serial_number"] = client.Serial, ["state"] = client.State, ["tss_id"] = tss.Id,
                ["time_creation"] = client.Created, ["time_update"] = client.Created, ["metadata"] = new JsonObject()
            };
        }

        private static JsonObject Tss(Tse tss) => new()
        {
            ["_id"] = tss.Id, ["state"] = tss.State, ["description"] = "TSS stand-in", ["time_creation"] = tss.Created, ["time_init"] = tss.TimeInit,
            ["certificate"] = tss.CertificatePem, ["serial_number"] = tss.Serial, ["public_key"] = tss.PublicKey,
            ["signature_counter"] = tss.SignatureCounter, ["signature_algorithm"] = Tse.Algorithm, ["signature_timestamp_format"] = Tse.TimeFormat,
            ["transaction_counter"] = tss.TransactionCounter, ["transaction_data_encoding"] = "UTF-8",
            ["admin_puk"] = tss.State == "CREATED" ? tss.AdminPuk : null,
            ["metadata"] = new JsonObject(tss.Metadata.Select(m => KeyValuePair.Create(m.Key, (JsonNode)m.Value)))
        };

        private static JsonObject Tx(Tse tss, Transaction transaction) => new()
        {
            ["_id"] = transaction.Guid.ToString(), ["number"] = transaction.Number, ["latest_revision"] = transaction.Revision,
            ["time_start"] = transaction.TimeStart, ["time_end"] = transaction.TimeEnd, ["state"] = transaction.State, ["client_id"] = transaction.ClientId,
            ["signature"] = new JsonObject { ["value"] = transaction.Signature, ["algorithm"] = Tse.Algorithm, ["counter"] = transaction.SignatureCounter, ["public_key"] = tss.PublicKey },
            ["qr_code_data"] = null
        };

        private static Dictionary<string, string> Metadata(JsonNode node) =>
            node is JsonObject metadata ? metadata.ToDictionary(m => m.Key, m => (string)m.Value) : new Dictionary<string, string>();

        private static IResult Error(int status, string code, string message) =>
            Results.Json(new JsonObject { ["status_code"] = status, ["code"] = code, ["message"] = message, ["error"] = code }, statusCode: status);
    }
}
