// Stand-in for Swissbit's cloud TSEs:
// - Swissbit Cloud 2.0 (https://web-tse.de/api/v1/tse..., basic auth with TSE serial number and access token): the
//   calls SwissbitCloud2Tse makes. A TSE comes into being with the first call of its serial number and keeps that
//   token; registering a client initializes it.
// - Swissbit Cloud connector v1 (local connector, connectorUrl): the calls SwissbitCloudTse makes. The till id and
//   ERS code of the first token request open a TSE; "admin" with the ERS code lists its clients.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;

namespace TseClouds
{
    internal sealed class SwissbitCloud
    {
        private readonly Dictionary<string, (string Token, Tse Tse)> _cloud2 = new();
        private readonly Dictionary<string, (Tse Tse, long Created)> _exports = new();
        private readonly Dictionary<string, (string ErsCode, Tse Tse)> _connector = new();
        private readonly Dictionary<string, string> _connectorTokens = new();

        public IResult HandleCloud2(string method, string path, string authorization, JsonNode body)
        {
            var (serial, token) = Basic(authorization);
            if (serial == null)
            {
                return Results.Json(new JsonObject { ["message"] = "Authentication failed!" }, statusCode: 401);
            }

            // An unknown serial number creates a TSE bound to the token it came with. The real
            // cloud only knows TSEs it issued.
            if (!_cloud2.TryGetValue(serial, out var entry))
            {
                entry = _cloud2[serial] = (token, new Tse(serial));
            }

            if (entry.Token != token)
            {
                return Results.Json(new JsonObject { ["message"] = "Authentication failed!" }, statusCode: 401);
            }

            var tse = entry.Tse;
            var parts = path.Trim('/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            switch ((method, parts.Length > 0 ? parts[0] : ""))
            {
                case ("GET", ""):
                    return Results.Json(Info(serial, tse));
                case ("GET", "clients"):
                    return Results.Json(new JsonArray(tse.Clients.Keys.Select(c => (JsonNode)c).ToArray()));
                case ("POST", "registerClient"):
                    tse.Clients[(string)body?["clientId"]] = "REGISTERED";
                    tse.State = "INITIALIZED";
                    return Results.Ok();
                case ("POST", "deregisterClient"):
                    return tse.Clients.Remove((string)body?["clientId"] ?? "") ? Results.Ok() : Results.Json(new JsonObject { ["message"] = "Client not registered." }, statusCode: 404);
                case ("POST", "disableSecureElement"):
                    tse.State = "DISABLED";
                    return Results.Ok();
                case ("GET", "transactions"):
                    return Results.Json(new JsonArray(tse.Transactions.Values.Where(t => t.State == "ACTIVE").Select(t => (JsonNode)t.Number).ToArray()));
                case ("POST", "startTransaction"):
                case ("POST", "finishTransaction"):
                    return Transaction(tse, parts[0] == "startTransaction", body);
                case ("POST", "export"):
                    var exportId = Guid.NewGuid().ToString();
                    _exports[exportId] = (tse, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                    return Results.Json(new JsonObject { ["id"] = exportId });
                case ("GET", "export") when parts.Length == 1:
                    return Results.Json(new JsonArray(_exports.Where(e => e.Value.Tse == tse).Select(e => (JsonNode)Export(e.Key)).ToArray()));
                case ("GET", "export") when parts.Length == 2 && _exports.ContainsKey(parts[1]):
                    return Results.Json(Export(parts[1]));
                case ("GET", "export") when parts.Length == 3 && _exports.TryGetValue(parts[1], out var export):
                    return Results.Bytes(export.Tse.Export(), "application/x-tar");
                case ("DELETE", "export") when parts.Length == 2:
                    return _exports.Remove(parts[1]) ? Results.Ok() : Results.NotFound();
            }

            return Results.Json(new JsonObject { ["message"] = "Unknown resource." }, statusCode: 404);
        }

        /// <summary>
        /// Start (empty process data) or finish (process data in base64) of a transaction of a registered client.
        /// </summary>
        private static IResult Transaction(Tse tse, bool start, JsonNode body)
        {
            var clientId = (string)body?["clientId"];
            if (tse.State != "INITIALIZED" || clientId == null || !tse.Clients.ContainsKey(clientId))
            {
                return Results.Json(new JsonObject { ["message"] = $"Client '{clientId}' is not registered." }, statusCode: 400);
            }

            var processData = string.IsNullOrEmpty((string)body?["processData"]) ? "" : Encoding.UTF8.GetString(Convert.FromBase64String((string)body["processData"]));
            Transaction transaction;
            if (start)
            {
                transaction = tse.Start(clientId, (string)body?["processType"], processData);
            }
            else if (!tse.Transactions.TryGetValue((long?)body?["transactionNumber"] ?? 0, out transaction) || transaction.State != "ACTIVE")
            {
                return Results.Json(new JsonObject { ["message"] = "Transaction not started." }, statusCode: 404);
            }
            else
            {
                tse.Finish(transaction, "FINISHED", (string)body?["processType"], processData);
            }

            return Results.Json(new JsonObject
            {
                ["transactionNumber"] = transaction.Number, ["signatureValue"] = transaction.Signature, ["signatureCounter"] = transaction.SignatureCounter,
                ["signatureCreationTime"] = start ? transaction.TimeStart : transaction.TimeEnd
            });
        }

        private static JsonObject Info(string serial, Tse tse) => new()
        {
            ["healthState"] = "started", ["initializationState"] = tse.State == "DISABLED" ? "disabled" : tse.Clients.Count > 0 ? "initialized" : "uninitialized",
            ["createdAt"] = tse.Created, ["certificationId"] = "stand-in", ["publicKey"] = tse.PublicKey,
            ["storageCapacity"] = 1000000, ["storageUsed"] = tse.SignatureCounter, ["timeUntilNextSelfTest"] = 86400,
            ["numStartedTransactions"] = tse.Transactions.Values.Count(t => t.State == "ACTIVE"), ["maxStartedTransactions"] = 512,
            ["createdSignatures"] = tse.SignatureCounter, ["numRegisteredClients"] = tse.Clients.Count, ["maxRegisteredClients"] = 100,
            ["certificateExpirationDate"] = new DateTimeOffset(tse.CertificateExpiration).ToUnixTimeSeconds(), ["maxUpdateDelay"] = 45,
            ["softwareVersion"] = "1.0.0", ["certificateChain"] = tse.CertificatePem, ["serialNumber"] = serial,
            ["logTimeFormat"] = Tse.TimeFormat, ["signatureAlgorithm"] = Tse.Algorithm,
            ["transactionSignaturesPerMonth"] = tse.SignatureCounter, ["productType"] = "stand-in", ["creditClientId"] = "stand-in",
            ["deactivatedAt"] = null, ["metadata"] = "",
            ["productTypeUsage"] = new JsonObject
            {
                ["billingPeriodMonths"] = 1, ["signaturesCurrentMonth"] = tse.SignatureCounter, ["signatureDuration"] = 0, ["signatureLimit"] = 0,
                ["signaturesRemainingUntilNextLimit"] = 0, ["topUpAmount"] = 0, ["topUpsCurrentMonth"] = 0, ["slowdownActive"] = false,
                ["slowdownInactiveSignatureDuration"] = 0, ["slowdownActiveSignatureDuration"] = 0, ["mode"] = "unlimited"
            }
        };

        private JsonObject Export(string id) => new()
        {
            ["id"] = id, ["createdAt"] = _exports[id].Created, ["status"] = "success",
            ["downloadUrl"] = $"api/v1/tse/export/{id}/download", ["filename"] = $"export_{id}.tar"
        };

        public IResult HandleConnector(string method, string path, IQueryCollection query, string authorization, string body)
        {
            var (user, secret) = Basic(authorization);
            if (path == "oauth/token" && method == "POST")
            {
                if (user == null || (_connector.TryGetValue(user, out var known) && known.ErsCode != secret))
                {
                    return Results.Json(new JsonObject { ["error"] = "invalid_client" }, statusCode: 401);
                }

                if (!_connector.ContainsKey(user))
                {
                    _connector[user] = (secret, _connector.Values.FirstOrDefault(c => c.ErsCode == secret).Tse ?? new Tse("connector-" + secret));
                }

                var token = Guid.NewGuid().ToString("N");
                // Tokens stay valid here for good, despite the expires_in in the response.
                _connectorTokens[token] = user;
                return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 3600 });
            }

            if (user == "admin")
            {
                var adminTse = _connector.Values.FirstOrDefault(c => c.ErsCode == secret).Tse;
                return adminTse == null || path != "clients"
                    ? Results.Json(new JsonObject { ["error"] = "unauthorized" }, statusCode: 401)
                    : Results.Json(new JsonArray(adminTse.Clients.Keys.Select(c => (JsonNode)new JsonObject { ["clientId"] = c, ["clientState"] = "REGISTERED" }).ToArray()));
            }

            if (!authorization.StartsWith("Bearer ") || !_connectorTokens.TryGetValue(authorization.Substring(7), out var tillId))
            {
                return Results.Json(new JsonObject { ["error"] = "unauthorized" }, statusCode: 401);
            }

            var tse = _connector[tillId].Tse;
            var parts = path.Trim('/').Split('/');
            switch ((method, parts[0]))
            {
                case ("GET", "tssdetails"):
                    return Results.Json(new JsonObject
                    {
                        ["serialNumberHex"] = tse.Serial, ["algorithm"] = Tse.Algorithm, ["timeFormat"] = Tse.TimeFormat, ["encoding"] = "UTF-8",
                        ["publicKey"] = tse.PublicKey, ["leafCertificate"] = tse.CertificatePem
                    });
                case ("GET", "transactions"):
                    var open = tse.Transactions.Values.Where(t => t.State == "ACTIVE" && t.ClientId == query["clientId"]).ToArray();
                    return open.Length == 0
                        ? Results.NotFound()
                        : Results.Json(new JsonArray(open.Select(t => (JsonNode)new JsonObject { ["transactionNumber"] = t.Number, ["clientId"] = t.ClientId, ["state"] = t.State }).ToArray()));
                case ("POST", "transaction"):
                case ("PUT", "transaction"):
                    return ConnectorTransaction(tse, parts, body);
                case ("GET", "export"):
                    return Results.Text(Convert.ToBase64String(tse.Export(null, _UnixTime(query["endDate"]))), "text/plain");
                case ("POST", "export"):
                    tse.DeleteExported();
                    return Results.Ok();
            }

            return Results.NotFound();
        }

        /// <summary>
        /// POST transaction starts (registering the till on first use), PUT transaction/{n} finishes.
        /// </summary>
        private static IResult ConnectorTransaction(Tse tse, string[] parts, string body)
        {
            // The module sends its JSON already serialized to a string, so the body is a JSON string holding the object.
            var node = JsonNode.Parse(body);
            if (node is JsonValue)
            {
                node = JsonNode.Parse((string)node);
            }

            var clientId = (string)node["clientId"];
            var processType = (string)node["processType"];
            var processData = Encoding.UTF8.GetString(Convert.FromBase64String((string)node["processData"] ?? ""));
            Transaction transaction;
            if (parts.Length == 1)
            {
                tse.Clients[clientId] = "REGISTERED";
                tse.State = "INITIALIZED";
                transaction = tse.Start(clientId, processType, processData);
            }
            else if (!tse.Transactions.TryGetValue(long.Parse(parts[1], CultureInfo.InvariantCulture), out transaction) || transaction.State != "ACTIVE")
            {
                return Results.NotFound();
            }
            else
            {
                tse.Finish(transaction, "FINISHED", processType, processData);
            }

            var time = parts.Length == 1 ? transaction.TimeStart : transaction.TimeEnd;
            return Results.Json(new JsonObject
            {
                ["transactionNumber"] = transaction.Number, ["signatureCounter"] = transaction.SignatureCounter, ["signatureValue"] = transaction.Signature,
                ["logTime"] = DateTimeOffset.FromUnixTimeSeconds(time).ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture)
            });
        }

        private static long? _UnixTime(string value) =>
            DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time) ? time.ToUnixTimeSeconds() : null;

        private static (string User, string Password) Basic(string authorization)
        {
            if (!authorization.StartsWith("Basic "))
            {
                return (null, null);
            }

            var text = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6)));
            var colon = text.IndexOf(':');
            return colon < 0 ? (null, null) : (text.Substring(0, colon), text.Substring(colon + 1));
        }
    }
}
