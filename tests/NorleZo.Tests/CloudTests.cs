/*
 * Runs the service's cloud features end to end against an in-process fiscal cloud server, then
 * checks the upload queue, the blob storage helpers and the country registrations.
 * FiscalCloudStandIn starts the server on a free port and points the static NorleZoCloudUrl
 * addresses at it, so cloud calls the service makes afterwards reach it. CloudTests gets that
 * server as a class fixture and shares one ServiceHost with the "service" collection. Most tests
 * register a client with CreateWithCloud, call Connect, drive a route, and compare the answer with
 * the server's CloudState. The last three tests skip the service: BlobContainers and MetaDataRows
 * answer interface calls in memory through DispatchProxy, and BlobRequests records the Azure blob
 * client's HTTP requests.
 */
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using FiscalCloud;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Austria;
using NorleZo.Fiscalisation.Implementation.Austria.Model;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.ClientStatus;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Signing;
using Xunit;
using IdentificationType = NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType;

namespace NorleZo.Tests;

/// <summary>
/// The fiscal cloud stand-in (stubs/FiscalCloud, its IoT hub included) in-process on a free port; the service's cloud
/// addresses (NorleZoCloudUrl) point at it.
/// </summary>
public sealed class FiscalCloudStandIn : IDisposable
{
    /// <summary>
    /// The only credential pair the server accepts, as passed to FiscalCloudServer.Create in Start;
    /// tests put the key in query strings and the secret in request bodies.
    /// </summary>
    public const string Key = "cloud-key";
    public const string Secret = "cloud-secret";

    /// <summary>
    /// One port is taken before Start and used in all three URLs, so the service and the tests
    /// reach the same server.
    /// </summary>
    public readonly int Port = TestClients.FreePort();
    public readonly WebApplication App;
    /// <summary>
    /// The server's in-memory record of terminals, uploaded files, certificates and registrations,
    /// which the tests read to see what arrived.
    /// </summary>
    public readonly CloudState State;

    public FiscalCloudStandIn()
    {
        App = Start(Port);
        State = App.Services.GetRequiredService<CloudState>();
        // NorleZoCloudUrl is static and process-wide, so these assignments redirect the service's
        // cloud calls; QueuedFileIsKeptWhileTheCloudIsUnreachableAndSentOnRetry changes
        // FiscalCloudServiceUrl for a while and restores it.
        NorleZoCloudUrl.FiscalCloudServiceUrl = $"http://127.0.0.1:{Port}/api/v1/";
        NorleZoCloudUrl.PresignedFunctionUrl = $"http://127.0.0.1:{Port}/api/v1/functions/";
        NorleZoCloudUrl.IotHost = $"127.0.0.1:{Port}";
    }

    /// <summary>
    /// Static so that a second server can be started later on another port; the start is blocked on
    /// because a constructor cannot await, and the method returns only once the server listens.
    /// </summary>
    public static WebApplication Start(int port)
    {
        var app = FiscalCloudServer.Create(port, new Dictionary<string, string> { [Key] = Secret });
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    /// <summary>
    /// Only stops the server; the NorleZoCloudUrl values keep pointing at its port.
    /// </summary>
    public void Dispose() => App.DisposeAsync().AsTask().Wait();
}

/// <summary>
/// Classes in the "service" collection share one ServiceHost instance and xUnit runs them one after
/// another, not in parallel.
/// </summary>
[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<ServiceHost>
{
}

/// <summary>
/// The cloud jobs of the service from its routes, against the fiscal cloud stand-in; then the error paths of the upload
/// queue. No licence token is issued: licensed features refuse. Country calls: the signing certificate fetched at
/// initialisation, Austria's FinanzOnline registrations (signature devices from their stand-in).
/// </summary>
[Collection("service")]
public class CloudTests : IClassFixture<FiscalCloudStandIn>, IClassFixture<SignatureDevicesAustriaStandIn>
{
    /// <summary>
    /// The query-string part of the cloud credentials; routes that take them also expect the secret
    /// as the body.
    /// </summary>
    private const string Credentials = "cloudApiKey=" + FiscalCloudStandIn.Key;

    private readonly ServiceHost _host;
    private readonly FiscalCloudStandIn _cloud;
    private readonly SignatureDevicesAustriaStandIn _signatureDevices;

    public CloudTests(ServiceHost host, FiscalCloudStandIn cloud, SignatureDevicesAustriaStandIn signatureDevices)
    {
        _host = host;
        _cloud = cloud;
        _signatureDevices = signatureDevices;
    }

    /// <summary>A client registered in the cloud with its licences and created locally (POST management/clients/withCloud).</summary>
    private async Task<FiscalClient> CreateWithCloud(FiscalClient client = null)
    {
        // Without an argument the host's default client is registered.
        client ??= ServiceHost.NewClient();
        // A fresh terminal number per call keeps repeated registrations apart: 8 hex characters of
        // a GUID without fiscalisation, otherwise a number from 1 to 999.
        client.TerminalNumber = client.FiscalCountry == FiscalCountry.NoFiscalisation ? Guid.NewGuid().ToString("N").Substring(0, 8) : Random.Shared.Next(1, 1000).ToString();
        // Clients without fiscalisation also get a random identification, "ATU" plus 8 digits, so
        // lookups by company, store and terminal find only this client; country clients keep
        // theirs.
        client.CompanyIdentification[0].Identification = client.FiscalCountry == FiscalCountry.NoFiscalisation ? "ATU" + Random.Shared.Next(10000000, 99999999) : client.CompanyIdentification[0].Identification;
        // The route answers with the client id; the three licences, key and secret travel in the
        // body and are registered at the cloud terminal.
        Assert.Equal(client.UniqueClientId, await _host.Get<Guid>(HttpMethod.Post, "management/clients/withCloud", new
        {
            FiscalClient = client, Licenses = new[] { "CloudBackup", "CloudArchiveDE", "DigitalReceiptStore" }, CloudApiKey = FiscalCloudStandIn.Key, CloudApiSecret = FiscalCloudStandIn.Secret
        }));
        // Recorded in the host's Clients list along with the other clients the host knows of.
        _host.Clients.Add(client.UniqueClientId);
        return client;
    }

    /// <summary>Cloud connect, then the client's start document (GET transactions/document/{id}/start) initialises it.</summary>
    private async Task<FiscalResponse> ConnectAndInitialize(Guid clientId, User user)
    {
        // Connect has to come first: the start document and the initialisation use the cloud
        // connection.
        await Connect(clientId);
        var start = await _host.Get<Document>(HttpMethod.Get, $"transactions/document/{clientId}/start");
        // The caller's user is used only when the start document carries none.
        start.User ??= user;
        return await _host.Get<FiscalResponse>(HttpMethod.Post, "management/clients/initialize", start);
    }

    private async Task Connect(Guid clientId)
    {
        // The secret is the body; the wrong-secret case in
        // CloudConnectsButTheLicenceServerRefusesTheLicence gets 403 here.
        var response = await _host.Send(HttpMethod.Post, $"management/cloud/connect?clientId={clientId}&{Credentials}", FiscalCloudStandIn.Secret);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
    }

    [Fact]
    public async Task ClientCreatedWithCloudIsRegisteredThereWithoutLicenceToken()
    {
        var client = await CreateWithCloud();

        // The cloud keys terminals by the client's unique id and stores the licences and licence
        // consumer id sent at creation.
        var terminal = _cloud.State.Terminals[client.UniqueClientId];
        Assert.Equal(new[] { "CloudBackup", "CloudArchiveDE", "DigitalReceiptStore" }, terminal.Licenses);
        Assert.Equal(client.LicenseConsumerId, terminal.LicenseConsumerId);
        // The cloud issues no licence token, so the local client has no LicenseKey.
        Assert.Null((await _host.Get<FiscalClient>(HttpMethod.Get, $"management/clients/{client.UniqueClientId}")).LicenseKey);
    }

    [Fact]
    public async Task ClientIsCreatedByCloudUpdatedAndRestored()
    {
        var client = await CreateWithCloud();
        var identification = client.CompanyIdentification[0];
        // Only the local client is deleted; the cloud still holds it, which lets the byCloud
        // routes below create it again from cloud data.
        await _host.Send(HttpMethod.Delete, $"management/clients/{client.UniqueClientId}");

        // The two lookups of a cloud terminal: by company identification type and value, or by
        // licence consumer id; both add store 1 and the terminal number.
        var byCompany = $"Type={identification.Type}&Identification={identification.Identification}&storeNumber=1&terminalNumber={client.TerminalNumber}&{Credentials}";
        var byId = $"licenseConsumerId={client.LicenseConsumerId}&storeNumber=1&terminalNumber={client.TerminalNumber}&{Credentials}";
        // Created again by company lookup with the same id, and the company name comes back as
        // registered.
        Assert.Equal(client.UniqueClientId, await _host.Get<Guid>(HttpMethod.Put, "management/clients/byCloud?" + byCompany, FiscalCloudStandIn.Secret));
        Assert.Equal("Test company", (await _host.Get<FiscalClient>(HttpMethod.Get, $"management/clients/{client.UniqueClientId}")).CompanyName);
        // Creating by consumer id while the client exists locally again is answered 422.
        Assert.Equal(HttpStatusCode.UnprocessableEntity, (await _host.Send(HttpMethod.Put, "management/clients/byCloud/id?" + byId, FiscalCloudStandIn.Secret)).StatusCode);

        // Updating the existing client from its cloud record by id succeeds.
        Assert.Equal(HttpStatusCode.OK, (await _host.Send(HttpMethod.Put, $"management/clients/byCloud/{client.UniqueClientId}?{Credentials}", FiscalCloudStandIn.Secret)).StatusCode);
        // Both restore forms give back the same client id.
        Assert.Equal(client.UniqueClientId, await _host.Get<Guid>(HttpMethod.Post, "management/clients/recovery/restoreByCloud/id?" + byId, FiscalCloudStandIn.Secret));
        Assert.Equal(client.UniqueClientId, await _host.Get<Guid>(HttpMethod.Post, "management/clients/recovery/restoreByCloud?" + byCompany, FiscalCloudStandIn.Secret));

        // Terminal number "none" matches no cloud terminal, so the lookup answers 404.
        var unknown = await _host.Send(HttpMethod.Put, $"management/clients/byCloud/id?licenseConsumerId={client.LicenseConsumerId}&storeNumber=1&terminalNumber=none&{Credentials}", FiscalCloudStandIn.Secret);
        Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
    }

    [Fact]
    public async Task CloudConnectsButTheLicenceServerRefusesTheLicence()
    {
        var client = await CreateWithCloud();
        await Connect(client.UniqueClientId);
        // After connect, the client status reports that a cloud connection is possible.
        Assert.True((await _host.Get<FiscalClientStatus>(HttpMethod.Get, $"information/client/{client.UniqueClientId}/status")).CloudConnectionPossible);

        // The licence update fails with 400 because the cloud hands out no key, and the
        // CloudBackup licence stays inactive.
        var update = await _host.Send(HttpMethod.Post, $"management/cloud/updateLicense?clientId={client.UniqueClientId}&{Credentials}", FiscalCloudStandIn.Secret);
        Assert.Equal(HttpStatusCode.BadRequest, update.StatusCode);
        Assert.Contains("Error getting license key from cloud.", await update.Content.ReadAsStringAsync());
        Assert.False(await _host.Get<bool>(HttpMethod.Get, $"management/clients/{client.UniqueClientId}/licenses/license?licenseId=CloudBackup"));

        // The same connect with a secret the cloud does not know is refused with 403.
        var wrongSecret = await _host.Send(HttpMethod.Post, $"management/cloud/connect?clientId={client.UniqueClientId}&{Credentials}", "wrong");
        Assert.Equal(HttpStatusCode.Forbidden, wrongSecret.StatusCode);
    }

    [Fact]
    public async Task MessageQueueStopKeepsFilesAndStartSendsThem()
    {
        var client = await CreateWithCloud();
        var cloudService = _host.Server.Services.GetRequiredService<CloudService>();
        // The file is written straight into the client's temporary upload folder with a "U_1_"
        // name, and that path is handed to AddNewFile.
        var file = Path.Combine(cloudService.GetLocalClientTempUploadDirectory(client.UniqueClientId), "U_1_queued.json");
        File.WriteAllText(file, "{\"queued\":true}");
        try
        {
            // While processing is stopped, AddNewFile leaves the file on disk and the cloud
            // receives nothing.
            Assert.Equal(HttpStatusCode.OK, (await _host.Send(HttpMethod.Head, "management/cloud/queue?command=stop")).StatusCode);
            await cloudService.AddNewFile(client.UniqueClientId, FiscalCloudStandIn.Key, FiscalCloudStandIn.Secret, "CloudArchiveDE", file);
            Assert.True(File.Exists(file));
            Assert.Empty(_cloud.State.FilesOf(client.UniqueClientId, null, null));

            Assert.Equal(HttpStatusCode.OK, (await _host.Send(HttpMethod.Head, "management/cloud/queue?command=start")).StatusCode);
            // Polls up to 100 times at 100 ms, about 10 s, until the queue deletes the file after
            // a successful upload.
            for (var i = 0; i < 100 && File.Exists(file); i++)
                await Task.Delay(100);

            Assert.False(File.Exists(file));
            // The upload is filed under the licence name CloudArchiveDE with "" as the last filter
            // value, and its bytes are the file's text.
            var stored = Assert.Single(_cloud.State.FilesOf(client.UniqueClientId, "CloudArchiveDE", ""));
            Assert.Equal("{\"queued\":true}", Encoding.UTF8.GetString(stored.Content));
            // "pause" is no queue command, so the route answers 422.
            Assert.Equal(HttpStatusCode.UnprocessableEntity, (await _host.Send(HttpMethod.Head, "management/cloud/queue?command=pause")).StatusCode);
        }
        finally
        {
            // The host's CloudService is shared, so this resets the stop flag even if an assertion
            // failed between stop and start.
            cloudService.StopQueueProcessing = false;
        }
    }

    [Fact]
    public async Task ClientMovesToTheCloud()
    {
        var client = await CreateWithCloud();
        await Connect(client.UniqueClientId);

        // The route returns the cloud's final move state, which matches the terminal's state on
        // the cloud and sets MovedToCloud locally.
        var state = await _host.Get<string>(HttpMethod.Post, $"management/clients/{client.UniqueClientId}/moveToCloud?{Credentials}", FiscalCloudStandIn.Secret);
        Assert.Equal("Finalized", state);
        Assert.Equal("Finalized", _cloud.State.Terminals[client.UniqueClientId].MoveState);
        Assert.True((await _host.Get<FiscalClient>(HttpMethod.Get, $"management/clients/{client.UniqueClientId}")).MovedToCloud);
    }

    [Fact]
    public async Task CloudBackupIsRefusedWithoutLicence()
    {
        var client = await CreateWithCloud();
        await Connect(client.UniqueClientId);
        var backupFile = Path.GetTempFileName();
        try
        {
            // Without a licence token every backup route (upload, delete, list restore, restore
            // into the temp path) answers 402, and nothing reaches the cloud.
            Assert.Equal(HttpStatusCode.PaymentRequired, (await _host.Send(HttpMethod.Post, $"backup/{client.UniqueClientId}", backupFile)).StatusCode);
            Assert.Equal(HttpStatusCode.PaymentRequired, (await _host.Send(HttpMethod.Delete, $"backup/{client.UniqueClientId}")).StatusCode);
            Assert.Equal(HttpStatusCode.PaymentRequired, (await _host.Send(HttpMethod.Get, $"backup/{client.UniqueClientId}/restore")).StatusCode);
            Assert.Equal(HttpStatusCode.PaymentRequired, (await _host.Send(HttpMethod.Post, $"backup/{client.UniqueClientId}/restore", Path.GetTempPath())).StatusCode);
            Assert.Empty(_cloud.State.FilesOf(client.UniqueClientId, null, null));
        }
        finally
        {
            File.Delete(backupFile);
        }
    }

    [Fact]
    public async Task CloudSyncAsksTheCloudThenFindsNoEndOfDayFilesWithoutFiscalisation()
    {
        var client = await CreateWithCloud();
        // Before connect the sync check answers with a message asking for cloudConnect.
        var notConnected = await _host.Send(HttpMethod.Get, $"cloudsync/{client.UniqueClientId}/isSyncRequired");
        Assert.Contains("call cloudConnect first", await notConnected.Content.ReadAsStringAsync());

        await Connect(client.UniqueClientId);
        var required = await _host.Send(HttpMethod.Get, $"cloudsync/{client.UniqueClientId}/isSyncRequired");
        // After connect both sync routes report that a client without fiscalisation has no country
        // support for them.
        Assert.Contains("not supported in this country", await required.Content.ReadAsStringAsync());
        var send = await _host.Send(HttpMethod.Post, $"cloudsync/{client.UniqueClientId}/startSendingToCloud");
        Assert.Contains("not supported in this country", await send.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task GermanCloudArchiveIsUploadedAndDownloadedWithoutTheBackupFolders()
    {
        var client = await CreateWithCloud();
        await Connect(client.UniqueClientId);
        // A temporary folder holds an export folder with one CSV, a backup folder with one file,
        // and an empty download folder for the round trip.
        var folder = Directory.CreateTempSubdirectory("archive-").FullName;
        try
        {
            Directory.CreateDirectory(Path.Combine(folder, "export"));
            Directory.CreateDirectory(Path.Combine(folder, "backup"));
            Directory.CreateDirectory(Path.Combine(folder, "download"));
            File.WriteAllText(Path.Combine(folder, "export", "cashpointclosing.csv"), "Z_KASSE_ID;Z_NR\n1;1\n");
            File.WriteAllText(Path.Combine(folder, "backup", "data.bak"), "backup");

            // Both folders are posted as entities, but the archive zip that arrives has exactly
            // one file entry, so the Backup entity's file is left out.
            Assert.Equal(HttpStatusCode.OK, (await _host.Send(HttpMethod.Post, $"archive/de/{client.UniqueClientId}", new[]
            {
                new { Entity = Path.Combine(folder, "export"), Type = "ExportDirectory", Recursive = true },
                new { Entity = Path.Combine(folder, "backup"), Type = "Backup", Recursive = true }
            })).StatusCode);
            var archive = Assert.Single(_cloud.State.FilesOf(client.UniqueClientId, "CloudArchiveDE", ""));
            using (var zip = new ZipFile(new MemoryStream(archive.Content)))
            {
                Assert.Single(zip.Cast<ZipEntry>(), e => e.IsFile);
            }

            // Downloads the archives dated today into the download folder; the CSV is searched
            // recursively and must match the uploaded text.
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            Assert.Equal(HttpStatusCode.OK, (await _host.Send(HttpMethod.Get,
                $"archive/de/{client.UniqueClientId}?fromDate={today}&tillDate={today}&destinationFolder={Uri.EscapeDataString(Path.Combine(folder, "download"))}")).StatusCode);
            var downloaded = Assert.Single(Directory.GetFiles(Path.Combine(folder, "download"), "*.csv", SearchOption.AllDirectories));
            Assert.Equal("Z_KASSE_ID;Z_NR\n1;1\n", File.ReadAllText(downloaded));
        }
        finally
        {
            // Recursive delete removes the subfolders and the downloaded files too.
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public async Task IotDirectMethodReachesIotServiceThroughTheHub()
    {
        var client = await CreateWithCloud();
        await Connect(client.UniqueClientId);
        // without a licence the service asks for no IoT access: the terminal is no device of the hub
        using var hub = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_cloud.Port}/") };
        hub.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes(FiscalCloudStandIn.Key + ":" + FiscalCloudStandIn.Secret)));
        var call = new { methodName = "PushConfiguration", payload = new { }, responseTimeoutInSeconds = 10 };
        // The direct method call on a terminal that is not a hub device answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await hub.PostAsync($"twins/{client.UniqueClientId}/methods", Json(call))).StatusCode);

        // the IoT access the cloud issues (as CloudConnect asks for it under a CloudArchive licence) makes the terminal a device
        using var connector = new CloudConnector(NullLogger.Instance, nameof(CloudTests));
        connector.Authenticate(FiscalCloudStandIn.Key, FiscalCloudStandIn.Secret);
        // The CloudConnector signs in with the same key and secret, then reads the terminal's IoT
        // access, whose AccessKey the listener below needs.
        var access = connector.Get<IoTModel>($"masterdata/terminals/{client.UniqueClientId}/iotAccess");

        // Completes when the listener's callback runs; TrySetResult lets repeated calls pass
        // without throwing.
        var pushed = new TaskCompletionSource<CommandExecutionParameter>();
        var iotService = _host.Server.Services.GetRequiredService<IotService>();
        iotService.AddPushConfigurationClientListener(client.UniqueClientId, access.AccessKey, FiscalCloudStandIn.Key, FiscalCloudStandIn.Secret,
            (key, secret, parameter) => pushed.TrySetResult(parameter));

        HttpResponseMessage answer = null;
        // Retries up to 50 times at 100 ms while the listener connects; answer is null before the
        // first call, hence the null-conditional check.
        for (var i = 0; i < 50 && answer?.StatusCode != HttpStatusCode.OK; i++)
        {
            await Task.Delay(100);
            answer = await hub.PostAsync($"twins/{client.UniqueClientId}/methods", Json(call));
        }

        // A status of 200 in the hub's answer means the device answered the method; the callback
        // must then arrive within 5 s.
        Assert.Equal(200, (int)JObject.Parse(await answer!.Content.ReadAsStringAsync())["status"]!);
        Assert.Same(pushed.Task, await Task.WhenAny(pushed.Task, Task.Delay(5000)));
        Assert.NotNull(pushed.Task.Result);
    }

    [Fact]
    public async Task QueuedFileIsKeptWhileTheCloudIsUnreachableAndSentOnRetry()
    {
        // A CloudService of its own on a temp folder, with the cloud URL on a free port where
        // nothing listens yet.
        var clientId = Guid.NewGuid();
        var folder = Directory.CreateTempSubdirectory("queue-").FullName;
        var port = TestClients.FreePort();
        var cloudUrl = NorleZoCloudUrl.FiscalCloudServiceUrl;
        // Saved first and restored in finally because the URL is static and shared with the other
        // tests.
        NorleZoCloudUrl.FiscalCloudServiceUrl = $"http://127.0.0.1:{port}/api/v1/";
        using var cloudService = new CloudService(NullLogger.Instance, folder);
        WebApplication laterCloud = null;
        try
        {
            var failures = new List<FileUploadFailureEventArgs>();
            cloudService.FileUploadFailure += (_, e) => failures.Add(e);
            var file = Path.Combine(cloudService.GetLocalClientTempUploadDirectory(clientId), "U_1_later.json");
            File.WriteAllText(file, "later");

            // The upload cannot connect: the file stays, the queue counts 1, one FileUploadFailure
            // names the file, and its exception is recorded under the path.
            await cloudService.AddNewFile(clientId, FiscalCloudStandIn.Key, FiscalCloudStandIn.Secret, "CloudArchiveDE", file);
            Assert.True(File.Exists(file));
            Assert.Equal(1, cloudService.QueuedFiles);
            Assert.Equal(file, Assert.Single(failures).FilenamePath);
            Assert.True(cloudService.LastFileExceptions.ContainsKey(file));

            // A server on the same port makes the saved URL reachable, and StartQueueProcessing
            // retries the queued file.
            laterCloud = FiscalCloudStandIn.Start(port);
            cloudService.StartQueueProcessing();
            for (var i = 0; i < 100 && File.Exists(file); i++)
                await Task.Delay(100);

            Assert.False(File.Exists(file));
            // A successful retry empties the queue count and the recorded exceptions.
            Assert.Equal(0, cloudService.QueuedFiles);
            Assert.Empty(cloudService.LastFileExceptions);
            Assert.Equal("later", Encoding.UTF8.GetString(Assert.Single(laterCloud.Services.GetRequiredService<CloudState>().FilesOf(clientId, "CloudArchiveDE", "")).Content));
        }
        finally
        {
            NorleZoCloudUrl.FiscalCloudServiceUrl = cloudUrl;
            if (laterCloud != null)
                await laterCloud.DisposeAsync();
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public async Task RefusedCredentialsRaiseTheAuthenticationFailureAndKeepTheFile()
    {
        var clientId = Guid.NewGuid();
        var folder = Directory.CreateTempSubdirectory("queue-").FullName;
        // This CloudService uses the current FiscalCloudServiceUrl, the fixture's server, so the
        // refusal comes from real credential checking.
        using var cloudService = new CloudService(NullLogger.Instance, folder);
        try
        {
            AuthenticationFailureEventArgs failure = null;
            cloudService.AuthenticationFailure += (_, e) => failure = e;
            var file = Path.Combine(cloudService.GetLocalClientTempUploadDirectory(clientId), "U_1_refused.json");
            File.WriteAllText(file, "refused");

            // The key is known but the secret is not, which raises AuthenticationFailure with the
            // client id and the secret that was refused.
            await cloudService.AddNewFile(clientId, FiscalCloudStandIn.Key, "wrong secret", "CloudArchiveDE", file);

            Assert.NotNull(failure);
            Assert.Equal(clientId, failure.UniqueClientId);
            Assert.Equal("wrong secret", failure.CloudApiSecret);
            Assert.True(File.Exists(file));
            Assert.Empty(_cloud.State.FilesOf(clientId, null, null));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public async Task SigningCertificateIsIssuedByTheCloudAtInitialisationAndSignsTheReceipts()
    {
        var user = new User("1", "Cashier", "Anna", "Hansen", DateTimeOffset.Now.AddYears(-1));
        var address = new Address { Street = "Vestergade", StreetNumber = "1", PostalCode = "1456", City = "København", CountryCode = "DNK" };
        // A Danish client whose VAT number DK12345678 should reappear as SERIALNUMBER in the
        // issued certificate's subject.
        var client = await CreateWithCloud(new FiscalClient
        {
            UniqueClientId = Guid.NewGuid(), LicenseConsumerId = Guid.NewGuid(), FiscalCountry = FiscalCountry.Denmark, TestClient = true, CompanyName = "Test Denmark",
            CompanyIdentification = new[] { (IdentificationType.VatNumber, "DK12345678"), (IdentificationType.BusinessIdenticationNumber, "12345678"), (IdentificationType.FID, "12345678") }
                .Select(i => new CompanyIdentification { Type = i.Item1, Identification = i.Item2 }).ToArray(),
            StoreNumber = "1", CompanyAddress = address, StoreAddress = address, PlatformType = PlatformType.DotNET, FiscalYearStartMonth = 1,
            CashRegister = new CashRegister { CurrencyIsoCode = "DKK", Software = new Software { Brand = "TestPOS", Version = "1.0", SoftwareCompany = "Test Software" } },
            FiscalModulImplementationConfiguration = new ClientConfigurationDenmark()
        });
        // During initialisation the client obtains its signing certificate from the cloud.
        await ConnectAndInitialize(client.UniqueClientId, user);

        // issued by the stand-in's authority for the client's company, and kept by the client as its default certificate
        var issued = Assert.Single(_cloud.State.Terminals[client.UniqueClientId].Certificates.Values);
        // The helper's per-client secret decrypts PrivateKeySecretEncrypted so that
        // GetCertificate2 can open the PFX with its private key.
        var secret = TrustedFiscalModule.GetExternalCertificateKeySecHelper(client.UniqueClientId);
        using var certificate = new Certificate { CertificatePfx = issued.CertificatePfx, PrivateKeySecretEncrypted = issued.PrivateKeySecretEncrypted }.GetCertificate2(secret);
        // The issuer must be the subject of the cloud's own certificate authority.
        Assert.Equal(_cloud.State.CertificateAuthority.Certificate.Subject, certificate.Issuer);
        Assert.Contains("SERIALNUMBER=DK12345678", certificate.Subject);
        // The client's certificate store under its data path must return the same certificate,
        // compared by thumbprint.
        var stored = new CertificateFileSystemStore(Path.Combine(TrustedFiscalModule.GetStaticStandardLocalClientDataPath(client.UniqueClientId), "certificates"), client.UniqueClientId);
        Assert.Equal(certificate.Thumbprint, stored.GetCertificate().Thumbprint);

        // the receipt's signature verifies with the issued certificate
        var receipt = ServiceHost.NewReceipt(client.UniqueClientId);
        receipt.User = user;
        receipt.PositionCount = 1;
        var item = (DocumentPositionItem)receipt.Positions[0];
        (item.VatIdentification, item.VatPercent, item.GrossValue, item.BaseGrossValue, item.NetValue, item.BaseNetValue, item.TaxValue) = (1, 25, 125m, 125m, 100m, 100m, 25m);
        (receipt.Payments[0].Amount, receipt.Payments[0].CurrencyIsoCode) = (125m, "DKK");
        // The document start time comes from the createDocument call and is set before the receipt
        // is stored.
        receipt.FiscalDocumentStartTime = (await _host.Get<FiscalResponse>(HttpMethod.Put, $"transactions/createDocument?uniqueClientId={client.UniqueClientId}&documentType=Receipt")).FiscalDocumentStartTime;
        var response = await _host.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", receipt);
        // RSA with PKCS#1 padding and SHA-1 over SignedData() must verify the returned Base64
        // signature with the issued certificate's public key.
        Assert.True(certificate.GetRSAPublicKey()!.VerifyData(Encoding.UTF8.GetBytes(response.SignedData()), Convert.FromBase64String(response.Signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
    }

    [Fact]
    public async Task AustrianCashRegisterIsRegisteredWithFinanzOnlineThroughTheCloud()
    {
        var client = await CreateWithCloud(new FiscalClient
        {
            UniqueClientId = Guid.NewGuid(), LicenseConsumerId = Guid.NewGuid(), FiscalCountry = FiscalCountry.Austria, TestClient = true, CompanyName = "Test Austria",
            CompanyIdentification = new[] { new CompanyIdentification { Type = IdentificationType.VatNumber, Identification = "ATU12345678" } },
            StoreNumber = "1", CashRegister = new CashRegister { CurrencyIsoCode = "EUR" },
            FiscalModulImplementationConfiguration = _signatureDevices.ATrustHsm()
        });
        // Prefix of the FinanzOnline routes for this client.
        var fon = $"management/austria/{client.UniqueClientId}/fon/";
        // Registering a cash register before initialisation is answered 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await _host.Send(HttpMethod.Post, fon + "cashregister")).StatusCode);
        await ConnectAndInitialize(client.UniqueClientId, new User("1", "Cashier"));

        // The first check is false, registering returns true, registering again returns false
        // since it is already there, and the check then returns true.
        Assert.False(await _host.Get<bool>(HttpMethod.Get, fon + "cashregister?expectedResponse=true"));
        Assert.True(await _host.Get<bool>(HttpMethod.Post, fon + "cashregister"));
        Assert.False(await _host.Get<bool>(HttpMethod.Post, fon + "cashregister"));
        Assert.True(await _host.Get<bool>(HttpMethod.Get, fon + "cashregister?expectedResponse=true"));

        // FinanzOnline holds the cash register with the AES key the client made at initialisation
        var configuration = (await _host.Get<FiscalClient>(HttpMethod.Get, $"management/clients/{client.UniqueClientId}")).FiscalModulImplementationConfiguration as ClientConfigurationAustria;
        // The cloud keeps cash registers keyed "store/terminal", e.g. store "1" and terminal 42
        // give "1/42", with the client's AES key and the test flag of a test client.
        var registered = Assert.Single(_cloud.State.Terminals[client.UniqueClientId].FinanzOnline.CashRegisters);
        Assert.Equal($"1/{client.TerminalNumber}", registered.Key);
        Assert.Equal(configuration!.AesKey, registered.Value.AesKey);
        Assert.True(registered.Value.Test);

        // the start receipt checks out once the signature certificate is registered too; a dropped out cash register's does not
        Assert.False(await _host.Get<bool>(HttpMethod.Get, fon + "document"));
        Assert.True(Assert.Single(await _host.Get<List<SignatureDeviceActivated>>(HttpMethod.Get, fon + "certificate?registerIfNot=true")).Activated);
        Assert.True(await _host.Get<bool>(HttpMethod.Get, fon + "document"));
        // Dropping the register out with reason Stolen makes both checks false; registered is the
        // cloud's own record, so its DropoutReason is read after the change.
        Assert.True(await _host.Get<bool>(HttpMethod.Delete, fon + "cashregister?reason=Stolen"));
        Assert.False(await _host.Get<bool>(HttpMethod.Get, fon + "cashregister?expectedResponse=false"));
        Assert.False(await _host.Get<bool>(HttpMethod.Get, fon + "document"));
        Assert.Equal("Stolen", registered.Value.DropoutReason);
    }

    [Fact]
    public void QueueBlobsOfTheArchivedDocumentsAreDeleted()
    {
        var clientId = Guid.NewGuid();
        // DispatchProxy.Create returns an ICloudServer whose calls run BlobContainers.Invoke; the
        // cast through object reaches the proxy's Archive and Blobs.
        var server = System.Reflection.DispatchProxy.Create<NorleZo.Cloud.AzureBlob.ICloudServer, BlobContainers>();
        var containers = (BlobContainers)(object)server;
        // leaveOpen true keeps Archive usable after the zip is written; the zip holds one entry
        // named by a timestamp.
        using (var zip = new System.IO.Compression.ZipArchive(containers.Archive, System.IO.Compression.ZipArchiveMode.Create, true))
        {
            zip.CreateEntry("20240305102030123_doc.raw");
        }
        // The queue blob of that entry, stored under the client id as container; only these names
        // are ever found by ExistsBlob.
        containers.Blobs.Add(clientId + "|acqueue/20240305102030123_doc.raw.acqueue");

        // Any ICloudServer call other than the three BlobContainers handles throws
        // NotSupportedException, so passing shows the deletion needs only those calls.
        NorleZo.Fiscalisation.Implementation.Shared.Communication.SharedCommuncation.DeleteDocumentFilesFromCloudStorage(server, clientId, "acdata/group.zip", NullLogger.Instance);

        Assert.Empty(containers.Blobs);
    }

    [Fact]
    public void FailedUploadOfAQueuedDocumentLeavesNoMetadataRow()
    {
        // The storage types are not reachable by name from here, so they are found in the assembly
        // by full name and built through reflection.
        const string ns = "NorleZo.Fiscalisation.Implementation.Shared.Communication.CloudStorage.";
        var assembly = typeof(NorleZo.Fiscalisation.Implementation.Shared.Communication.SharedCommuncation).Assembly;
        // MetaDataRows becomes an implementation of the metadata interface found in the assembly.
        var rows = (MetaDataRows)System.Reflection.DispatchProxy.Create(assembly.GetType(ns + "IAuthorityCommunicationStoreDataProvider")!, typeof(MetaDataRows));
        var server = System.Reflection.DispatchProxy.Create<NorleZo.Cloud.AzureBlob.ICloudServer, BlobContainers>();
        // Built with a logger, a new id, the metadata rows and the blob server.
        var storage = Activator.CreateInstance(assembly.GetType(ns + "CloudAuthorityCommunicationStorage")!, NullLogger.Instance, Guid.NewGuid(), rows, server)!;

        // Invoke wraps the thrown exception in TargetInvocationException; BlobContainers handles
        // no upload, so the inner exception is its NotSupportedException.
        var e = Assert.Throws<System.Reflection.TargetInvocationException>(() => storage.GetType().GetMethod("AddDocumentToQueue")!
            .Invoke(storage, new object[] { Guid.NewGuid(), new NorleZo.Fiscalisation.Implementation.Shared.Communication.Model.AuthorityCommunicationTransferData("receipt") }));

        Assert.IsType<NotSupportedException>(e.InnerException);
        // No metadata row exists after the failed upload.
        Assert.Empty(rows.Created);
    }

    [Fact]
    public async Task StreamUploadWithoutBlobNameTakesTheFileName()
    {
        var requests = new List<string>();
        var key = new Azure.Storage.StorageSharedKeyCredential("acct", Convert.ToBase64String(new byte[32]));
        // The transport routes every blob request to BlobRequests, so no network is used and each
        // request is recorded.
        var options = new Azure.Storage.Blobs.BlobClientOptions { Transport = new Azure.Core.Pipeline.HttpClientTransport(new BlobRequests(requests)) };
        var client = new NorleZo.Cloud.AzureBlob.AzureStorageClient(new Azure.Storage.Blobs.BlobServiceClient(new Uri("http://127.0.0.1/acct"), key, options), key);
        // With "cont" as default container, a stream upload without a container goes there.
        var server = new NorleZo.Cloud.AzureBlob.AzureServer(NullLogger.Instance, client, new NorleZo.Cloud.AzureBlob.Server.BlobConfiguration { DefaultContainerName = "cont" });
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".raw");
        File.WriteAllText(path, "receipt");

        using (var stream = File.OpenRead(path))
            await server.UploadAsync(stream);

        // Deleted only after the stream is closed.
        File.Delete(path);
        Assert.Contains("PUT /acct/cont/" + Path.GetFileName(path), requests);
    }

    private static StringContent Json(object value) => new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");
}

/// <summary>The blob calls of ICloudServer on blobs kept as "container|blob": the archive to read, existence and delete.</summary>
public class BlobContainers : System.Reflection.DispatchProxy
{
    /// <summary>
    /// CreateDownloadStream returns a new MemoryStream over a copy of these bytes, so a reader
    /// never moves Archive's position.
    /// </summary>
    public MemoryStream Archive { get; } = new();
    public HashSet<string> Blobs { get; } = new();

    /// <summary>
    /// Dispatch goes by method name alone, so overloads with the same name share a branch.
    /// </summary>
    protected override object Invoke(System.Reflection.MethodInfo method, object[] args) => method.Name switch
    {
        "CreateDownloadStream" => new MemoryStream(Archive.ToArray()),
        "ExistsBlob" => Blobs.Contains(args[0] + "|" + args[1]),
        "DeleteBlob" => Blobs.Remove(args[1] + "|" + args[0]) ? null : null,
        _ => throw new NotSupportedException(method.Name)
    };
}

/// <summary>The metadata rows of the document store: queue dates are free, created rows are kept.</summary>
public class MetaDataRows : System.Reflection.DispatchProxy
{
    /// <summary>
    /// Each row passed to CreateMetaData is kept here; GetMetaData answers with the first one, or
    /// null while none exists.
    /// </summary>
    public List<object> Created { get; } = new();

    /// <summary>
    /// IsUniqueQueueDate always answers true, so any queue date is accepted.
    /// </summary>
    protected override object Invoke(System.Reflection.MethodInfo method, object[] args) => method.Name switch
    {
        "GetMetaData" => Created.FirstOrDefault(),
        "IsUniqueQueueDate" => true,
        "CreateMetaData" => Add(args[0]),
        _ => throw new NotSupportedException(method.Name)
    };

    private object Add(object row)
    {
        Created.Add(row);
        return row;
    }
}

/// <summary>The blob service's side of the requests: each is noted as "METHOD path" and answered as done.</summary>
public class BlobRequests(List<string> requests) : HttpMessageHandler
{
    /// <summary>
    /// The asynchronous path uses the synchronous Send, so both paths record requests the same way.
    /// </summary>
    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) => Task.FromResult(Send(request, cancellationToken));

    protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Records the method and the absolute path without the query, e.g. "PUT /acct/cont/x.raw".
        requests.Add(request.Method + " " + request.RequestUri!.AbsolutePath);
        // PUT gets 201 Created and every other method 200, each with an empty body.
        return new HttpResponseMessage(request.Method == HttpMethod.Put ? HttpStatusCode.Created : HttpStatusCode.OK) { Content = new ByteArrayContent(Array.Empty<byte>()) };
    }
}
