// Stands in for the vendor's fiscal cloud: the REST API (base /api/v1/) the service's CloudConnector, CloudClient
// and CloudService call — authentication, terminal master data, licensing, client configuration, the clients'
// signing certificates, client storage, move to cloud fiscalisation, cloud sync, Austria's FinanzOnline relay
// (FinanzOnline.cs), Lithuania's i.EKA registration (Lithuania.cs) — and the cloud functions without authentication (/api/v1/functions/);
// besides, i.EKA's web services (Ieka.cs, /services/v1/) on the registrations the cloud relays.
// Every answer comes from what the cloud was sent before (CloudState). The licence server issues no licence token.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using NorleZo.Common.Security;

namespace FiscalCloud;

public static class FiscalCloudServer
{
    /// <summary>
    /// The IoT access key and the passwords of the issued certificates are encrypted with the secret the service
    /// decrypts them with (TrustedFiscalModule.GetExternalCertificateKeySecHelper).
    /// </summary>
    public static string ExternalCertificateKeySecret(Guid clientId) => $"!${clientId}EXTERNAL_CERTIFICATE_SECRET_PLACEHOLDER";

    /// <summary>
    /// How often a client reports its status over IoT (cloud configuration).
    /// </summary>
    public const double StatusReportMinimumIntervalInMinutes = 15;

    public static WebApplication Create(int port, IDictionary<string, string> accounts)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var state = new CloudState(accounts);
        builder.Services.AddSingleton(state);
        var app = builder.Build();

        // every cloud call but the cloud functions and the device side of the hub needs a known key and its secret
        app.Use(async (context, next) =>
        {
            var path = context.Request.Path;
            if ((path.StartsWithSegments("/api/v1") && !path.StartsWithSegments("/api/v1/functions") || path.StartsWithSegments("/twins"))
                && !_IsAccount(context, state))
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                context.Response.Headers.WWWAuthenticate = "Basic realm=\"fiscal cloud\"";
                return;
            }

            await next();
        });

        var api = app.MapGroup("/api/v1");
        api.MapGet("functions/SystemUtcTicks", () => DateTime.UtcNow.Ticks);
        api.MapGet("authentication", () => Results.Ok());

        _MapMasterData(api, state);
        _MapLicensing(api, state);
        _MapConfiguration(api, state);
        FinanzOnline.Map(api, state);
        Lithuania.Map(api, state);
        Ieka.Map(app, state);
        _MapStorage(app, api, state);
        _MapMoveToCloud(api, state);
        IotHub.Map(app, state);
        return app;
    }

    private static void _MapMasterData(RouteGroupBuilder api, CloudState state)
    {
        // a terminal is registered with its client configuration and access licences
        api.MapPost("masterdata/terminals/{id:guid}", async (Guid id, HttpContext context) =>
        {
            var body = JsonNode.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync())?.AsObject();
            if (body?["FiscalClient"] is not JsonObject fiscalClient)
            {
                return Results.BadRequest("FiscalClient missing.");
            }

            var terminal = state.Terminals.GetOrAdd(id, _ => new Terminal { UniqueClientId = id });
            terminal.Account = _Account(context);
            terminal.FiscalClient = fiscalClient.DeepClone().AsObject();
            terminal.Licenses = body["Licenses"]?.AsArray().Select(l => (string)l).ToList() ?? new List<string>();
            return Results.Json(id.ToString());
        });

        api.MapMethods("masterdata/terminals/{id:guid}", new[] { "HEAD" }, (Guid id) => state.Terminals.ContainsKey(id) ? Results.Ok() : Results.NotFound());

        api.MapGet("masterdata/terminals/{id:guid}/iotAccess", (Guid id) =>
        {
            if (!state.Terminals.TryGetValue(id, out var terminal))
            {
                return Results.NotFound();
            }

            lock (terminal)
            {
                terminal.DeviceKey ??= Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            }

            return Results.Json(new
            {
                AccessKey = PasswordEncryption.EncryptString(terminal.DeviceKey, ExternalCertificateKeySecret(id)),
                StatusReportMinimumIntervalInMinutes
            });
        });

        api.MapPost("masterdata/terminals/{id:guid}/globalShortId", (Guid id) => _WithTerminal(state, id, terminal =>
        {
            lock (terminal)
            {
                terminal.GlobalShortId ??= state.NextGlobalShortId();
            }

            return Results.Json(terminal.GlobalShortId);
        }));

        api.MapPost("masterdata/terminals/{id:guid}/initializationDate", (Guid id, string initializationDate) => _WithTerminal(state, id, terminal =>
        {
            terminal.InitializationDate = initializationDate;
            return Results.Ok();
        }));

        api.MapGet("masterdata/terminals/{id:guid}/insights/initialization", (Guid id) => _WithTerminal(state, id, terminal =>
            terminal.InitializationDate == null ? Results.NoContent() : Results.Json(DateTimeOffset.Parse(terminal.InitializationDate))));

        api.MapPost("masterdata/terminals/{id:guid}/decommissionDate", (Guid id, string decommissioningDate) => _WithTerminal(state, id, terminal =>
        {
            terminal.DecommissioningDate = decommissioningDate;
            return Results.Json(decommissioningDate);
        }));

        // messages of the client for its contacts (e.g. Germany's TSE warnings), kept with the terminal
        api.MapPost("information/message/{id:guid}", async (Guid id, string contactType, HttpContext context) =>
        {
            var message = JsonNode.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync())?.AsObject();
            return _WithTerminal(state, id, terminal =>
            {
                if (message?["MessageTypeName"] == null)
                {
                    return Results.BadRequest("MessageTypeName missing.");
                }

                message["contactType"] = contactType;
                lock (terminal)
                {
                    terminal.Messages.Add(message);
                }

                return Results.Json(true);
            });
        });

        api.MapPut("information/{id:guid}/version", (Guid id, string clientVersion, string upgradeTime) => _WithTerminal(state, id, terminal =>
        {
            terminal.ClientVersion = clientVersion;
            terminal.UpgradeTime = upgradeTime;
            return Results.Ok();
        }));
    }

    private static void _MapLicensing(RouteGroupBuilder api, CloudState state)
    {
        // The licence server: no licence token is issued (no key signs one), the answer carries none.
        api.MapGet("licensing/token/{id:guid}", () => Results.NoContent());
        api.MapGet("licensing/token/{id:guid}/{accessLicenseId}", () => Results.NoContent());

        // the licence consumer whose registered terminals carry the company identification (its type is sent by
        // name, kept as the model writes it: "[0] = VatNumber")
        api.MapGet("licensing/licenseConsumerId", (string type, string identification) =>
        {
            var terminal = state.Terminals.Values.FirstOrDefault(t => t.FiscalClient?["CompanyIdentification"] is JsonArray identifications
                && identifications.Any(i => ((string)i?["Type"] == type || ((string)i?["Type"])?.EndsWith("] = " + type) == true) && (string)i?["Identification"] == identification));
            return terminal == null ? Results.NotFound() : Results.Json(terminal.LicenseConsumerId);
        });
    }

    private static void _MapConfiguration(RouteGroupBuilder api, CloudState state)
    {
        // the client configuration registered for the licence consumer's store and terminal, as a JSON text
        api.MapGet("configuration/clients/{licenseConsumerId:guid}", (Guid licenseConsumerId, string storeNumber, string terminalNumber) =>
        {
            var terminal = state.Terminals.Values.FirstOrDefault(t => t.LicenseConsumerId == licenseConsumerId && t.StoreNumber == storeNumber && t.TerminalNumber == terminalNumber);
            return terminal == null ? Results.NoContent() : Results.Json(terminal.FiscalClient.ToJsonString());
        });

        // the terminal's signing certificate (by name; without one its default certificate), issued on the first download
        api.MapGet("configuration/certificate/{id:guid}", (Guid id, string certificateName) => _WithTerminal(state, id, terminal =>
        {
            var certificate = terminal.Certificates.GetOrAdd(certificateName ?? "", name => state.CertificateAuthority.Issue(terminal, name));
            return Results.Json(new { certificate.CertificatePfx, certificate.PrivateKeySecretEncrypted, CertificateFormat = 0, OnlyPublicKey = false });
        }));

        api.MapPost("configuration/{country}/clientConfiguration/{id:guid}", async (string country, Guid id, HttpContext context) =>
        {
            state.CountryConfigurations[$"{country}/{id}"] = await new StreamReader(context.Request.Body).ReadToEndAsync();
            return Results.Json(true);
        });

        api.MapGet("configuration/{country}/clientConfiguration/{id:guid}", (string country, Guid id) =>
            state.CountryConfigurations.TryGetValue($"{country}/{id}", out var json) ? Results.Text(json, "application/json") : Results.NoContent());

        // Germany: the TSE version a client reports (after a firmware update or a TSE change) and the TSE information of a
        // distributor's TSEs (kept by TSE id, else serial number)
        api.MapPost("configuration/de/clientConfiguration/{id:guid}/tseVersion", (Guid id, string tseVersionInformation) =>
        {
            state.CountryConfigurations[$"de/tseVersion/{id}"] = tseVersionInformation;
            return Results.Json(true);
        });

        api.MapPost("implementation/de/{distributorId:guid}/tse/information2", (Guid distributorId, HttpContext context) =>
        {
            var information = new JsonObject(context.Request.Query.Select(q => KeyValuePair.Create(q.Key, (JsonNode)JsonValue.Create(q.Value.ToString()))));
            var tse = (string)information["tseId"] ?? (string)information["serialNumber"];
            if (tse == null)
            {
                return Results.BadRequest("tseId or serialNumber missing.");
            }

            state.CountryConfigurations[$"de/tse/{distributorId}/{tse}"] = information.ToJsonString();
            return Results.Json(true);
        });

        // Canada: the WEB-SRM device identifier of a terminal, kept after its enrolment and removed when it leaves WEB-SRM
        api.MapPost("configuration/ca/terminalInsights/{id:guid}", async (Guid id, HttpContext context) =>
        {
            state.CountryConfigurations[$"ca/terminalInsights/{id}"] = await new StreamReader(context.Request.Body).ReadToEndAsync();
            return Results.Json(true);
        });

        api.MapDelete("configuration/ca/terminalInsights/{id:guid}", (Guid id) => Results.Json(state.CountryConfigurations.TryRemove($"ca/terminalInsights/{id}", out _)));
    }

    private static void _MapStorage(WebApplication app, RouteGroupBuilder api, CloudState state)
    {
        IResult Store(Guid id, string license, string container, string name, HttpContext context)
        {
            using var content = new MemoryStream();
            context.Request.Body.CopyToAsync(content).GetAwaiter().GetResult();
            lock (state.Files)
            {
                // a file stored again under its name replaces the earlier one
                state.Files.RemoveAll(f => f.ClientId == id && f.License == license && f.Container == container && f.Name == name);
                state.Files.Add(new StoredFile
                {
                    Number = state.Files.Count == 0 ? 1 : state.Files.Max(f => f.Number) + 1,
                    ClientId = id, License = license, Container = container, Name = name, Content = content.ToArray(), StoredUtc = DateTime.UtcNow
                });
            }

            return Results.Ok();
        }

        string Url(HttpContext context, StoredFile file) =>
            $"{context.Request.Scheme}://{context.Request.Host}/files/{file.Number}/{Uri.EscapeDataString(file.Name)}?sig={_Signature(state, file)}";

        api.MapPut("storage/{id:guid}/{license}/{name}", (Guid id, string license, string name, HttpContext context) => Store(id, license, "", name, context));
        api.MapPut("storage/{id:guid}/{license}/{container}/{name}", (Guid id, string license, string container, string name, HttpContext context) => Store(id, license, container, name, context));

        // archives are the files stored directly under the licence
        api.MapGet("storage/{id:guid}/{license}/archives/count", (Guid id, string license, DateTime date) =>
            Results.Json(state.FilesOf(id, license, "").Count(f => f.StoredUtc.ToLocalTime().Date == date.Date)));

        api.MapGet("storage/{id:guid}/{license}/archives", (Guid id, string license, DateTime fromDate, DateTime tillDate, HttpContext context) =>
            Results.Json(state.FilesOf(id, license, "").Where(f => f.StoredUtc.ToLocalTime().Date >= fromDate.Date && f.StoredUtc.ToLocalTime().Date <= tillDate.Date)
                .Select(f => Url(context, f)).ToList()));

        // the last receipt id the client sent ("I_..." files)
        api.MapGet("storage/{id:guid}/{license}/uniqueReceiptId", (Guid id, string license) =>
        {
            var file = state.FilesOf(id, null, null).Where(f => f.Name.StartsWith("I_")).OrderBy(f => f.Number).LastOrDefault();
            return file == null ? Results.NoContent() : Results.Json(Encoding.UTF8.GetString(file.Content));
        });

        // backups: deleted by the day they were stored (all without a day); the last one up to the day
        api.MapDelete("storage/{id:guid}/{license}/{container}", (Guid id, string license, string container, DateTime? backupDate) =>
        {
            lock (state.Files)
            {
                state.Files.RemoveAll(f => f.ClientId == id && f.License == license && f.Container == container
                                           && (backupDate == null || f.StoredUtc.ToLocalTime().Date == backupDate.Value.Date));
            }

            return Results.Ok();
        });

        api.MapGet("storage/{id:guid}/{license}/{container}/url", (Guid id, string license, string container, DateTime? backupDate, HttpContext context) =>
        {
            var file = state.FilesOf(id, license, container).Where(f => backupDate == null || f.StoredUtc.ToLocalTime().Date <= backupDate.Value.Date)
                .OrderBy(f => f.Number).LastOrDefault();
            return file == null ? Results.NoContent() : Results.Json(Url(context, file));
        });

        // the signed download address of a stored file
        app.MapGet("/files/{number:int}/{name}", (int number, string name, string sig) =>
        {
            StoredFile file;
            lock (state.Files)
            {
                file = state.Files.FirstOrDefault(f => f.Number == number && f.Name == name);
            }

            if (file == null)
            {
                return Results.NotFound();
            }

            return sig == _Signature(state, file) ? Results.Bytes(file.Content, "application/octet-stream") : Results.StatusCode(StatusCodes.Status403Forbidden);
        });

        // cloud sync: may the client send its data again, and which end-of-day files the cloud holds
        api.MapGet("implementation/{id:guid}/isAllowedToResendDataToCloud", (Guid id) =>
            Results.Json(state.Terminals.TryGetValue(id, out var terminal) && terminal.MoveState != "Moved" && terminal.MoveState != "Finalized"));

        api.MapGet("implementation/{id:guid}/allCloudEndOfDayFileNames", (Guid id) =>
            // a day's document archive "<zip>_<date>_<closing>.zip" is stored as "U_<zip>_<date>_<closing>.zip.doceod"
            Results.Json(state.FilesOf(id, null, "").Where(f => f.Name.StartsWith("U_") && f.Name.EndsWith(".doceod"))
                .Select(f => new { FileType = 2, FileName = f.Name.Substring(2, f.Name.Length - 2 - ".doceod".Length) }).ToList()));
    }

    private static void _MapMoveToCloud(RouteGroupBuilder api, CloudState state)
    {
        api.MapPost("moveToCloud/{id:guid}/start", (Guid id) =>
        {
            if (!state.Terminals.TryGetValue(id, out var terminal))
            {
                return Results.Json(false);
            }

            lock (terminal)
            {
                if (terminal.MoveState != null && !terminal.MoveState.StartsWith("Error"))
                {
                    return Results.Json(false);
                }

                terminal.MoveState = "Preparing";
            }

            return Results.Json(true);
        });

        api.MapGet("moveToCloud/{id:guid}/state", (Guid id) =>
        {
            if (!state.Terminals.TryGetValue(id, out var terminal))
            {
                return Results.Json("Error: terminal not registered in the cloud");
            }

            lock (terminal)
            {
                // the cloud prepares its fiscal service from the client configuration it holds
                if (terminal.MoveState == "Preparing")
                {
                    terminal.MoveState = terminal.FiscalClient != null ? "Finished" : "Error: no client configuration in the cloud";
                }

                return Results.Json(terminal.MoveState ?? "NotStarted");
            }
        });

        // the cloud's fiscal service takes the client over
        api.MapPut("management/clients/byCloud/{id:guid}/move", (Guid id, Guid licenseConsumerId, string storeNumber, string terminalNumber) => _WithTerminal(state, id, terminal =>
        {
            lock (terminal)
            {
                if (terminal.MoveState != "Finished")
                {
                    return Results.Conflict($"Move of terminal {id} is '{terminal.MoveState ?? "NotStarted"}', not 'Finished'.");
                }

                if (terminal.LicenseConsumerId != licenseConsumerId || terminal.StoreNumber != storeNumber || terminal.TerminalNumber != terminalNumber)
                {
                    return Results.BadRequest("Licence consumer, store or terminal differ from the registered client.");
                }

                terminal.MoveState = "Moved";
                return Results.Ok();
            }
        }));

        api.MapPut("moveToCloud/{id:guid}/finalize", (Guid id) => _WithTerminal(state, id, terminal =>
        {
            lock (terminal)
            {
                if (terminal.MoveState != "Moved")
                {
                    return Results.Conflict($"Move of terminal {id} is '{terminal.MoveState ?? "NotStarted"}', not 'Moved'.");
                }

                terminal.MoveState = "Finalized";
                return Results.Ok();
            }
        }));
    }

    private static IResult _WithTerminal(CloudState state, Guid id, Func<Terminal, IResult> action)
    {
        return state.Terminals.TryGetValue(id, out var terminal) ? action(terminal) : Results.NotFound($"Terminal {id} is not registered.");
    }

    private static string _Signature(CloudState state, StoredFile file)
    {
        return Convert.ToHexString(HMACSHA256.HashData(state.UrlKey, Encoding.UTF8.GetBytes($"{file.Number}/{file.Name}")));
    }

    private static (string Key, string Secret)? _BasicCredentials(HttpContext context)
    {
        var header = context.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(':', 2);
        return pair.Length == 2 ? (pair[0], pair[1]) : null;
    }

    private static bool _IsAccount(HttpContext context, CloudState state)
    {
        var credentials = _BasicCredentials(context);
        return credentials != null && state.Accounts.TryGetValue(credentials.Value.Key, out var secret) && secret == credentials.Value.Secret;
    }

    private static string _Account(HttpContext context) => _BasicCredentials(context)?.Key;
}
