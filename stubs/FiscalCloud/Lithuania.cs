// Stands in for the vendor's fiscal cloud: its relay to the Lithuanian tax authority's i.EKA registration
// (configuration/lt/terminal/{clientId}/...). A terminal registers its security module (by series number) and gets its
// cash register and security module registration numbers and a transport certificate (the TLS client certificate
// towards i.EKA); the security module's signing request is certified; the authority's public certificates are handed
// out. The numbers are running numbers of this cloud, the certificates come from its certificate authority.
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using NorleZo.Common.Security;

namespace FiscalCloud;

/// <summary>
/// A terminal's i.EKA registration.
/// </summary>
public class LithuaniaRegistration
{
    public string SecurityModuleSeriesNo { get; set; }

    public string CashRegisterRegistrationNo { get; set; }

    public string CashRegisterRegistrationID { get; set; }

    public string SecurityModuleRegistrationNo { get; set; }

    /// <summary>
    /// Serial number of the transport certificate last issued (the earlier ones are replaced).
    /// </summary>
    public string TransportCertificateSerialNumber { get; set; }

    /// <summary>
    /// Serial numbers of the security module certificates issued.
    /// </summary>
    public List<string> SecurityModuleCertificates { get; } = new();

    /// <summary>
    /// The security module certificates registered with i.EKA (Ieka.cs), the current one last.
    /// </summary>
    public List<IekaCertificate> IekaCertificates { get; } = new();

    /// <summary>
    /// The documents i.EKA accepted from the cash register, by their document number.
    /// </summary>
    public Dictionary<int, IekaDocument> IekaDocuments { get; } = new();

    /// <summary>
    /// i.EKA's settings for the cash register's security module (sent in its settings cryptograms): how long (seconds)
    /// and how many receipts, non-fiscal documents and Z reports it may sign without reaching i.EKA (0: no limit).
    /// </summary>
    public uint OfflineDuration { get; set; } = 72 * 3600;

    public uint OfflineFiscalMaxQuantity { get; set; }

    public uint OfflineNonFiscalMaxQuantity { get; set; }

    public uint OfflineZMaxQuantity { get; set; }
}

public static class Lithuania
{
    private static int _lastRegistration;

    public static void Map(RouteGroupBuilder api, CloudState state)
    {
        const string terminalRoute = "configuration/lt/terminal/{id:guid}";

        api.MapPost(terminalRoute + "/register", async (Guid id, HttpContext context) =>
        {
            var seriesNo = (string)JsonNode.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync())?["SecurityModuleSeriesNo"];
            if (string.IsNullOrEmpty(seriesNo))
            {
                return Results.BadRequest("SecurityModuleSeriesNo missing.");
            }

            return _WithTerminal(state, id, terminal =>
            {
                if (terminal.Lithuania != null && terminal.Lithuania.SecurityModuleSeriesNo != seriesNo)
                {
                    return Results.Conflict($"Terminal {id} is registered with security module {terminal.Lithuania.SecurityModuleSeriesNo}.");
                }

                // registered once; registering again hands out a new transport certificate
                if (terminal.Lithuania == null)
                {
                    var number = Interlocked.Increment(ref _lastRegistration);
                    terminal.Lithuania = new LithuaniaRegistration
                    {
                        SecurityModuleSeriesNo = seriesNo, CashRegisterRegistrationNo = $"{number:D8}", CashRegisterRegistrationID = $"{100000 + number}",
                        SecurityModuleRegistrationNo = $"SM-{number}"
                    };
                }

                return _Registration(state, terminal);
            });
        });

        api.MapPost(terminalRoute + "/update-transport-certificate", (Guid id) => _WithRegistration(state, id, terminal => _Registration(state, terminal)));

        // the security module's signing request names its cash register ("<registration number> SM CERT")
        api.MapPost(terminalRoute + "/generate-sm-certificate", async (Guid id, HttpContext context) =>
        {
            var body = JsonNode.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            var signingRequest = (string)body?["CertificateRequest"];
            return _WithRegistration(state, id, terminal =>
            {
                if (string.IsNullOrEmpty(signingRequest))
                {
                    return Results.BadRequest("CertificateRequest missing.");
                }

                string pem;
                try
                {
                    pem = state.CertificateAuthority.IssueSecurityModule(Convert.FromBase64String(signingRequest));
                }
                catch (Exception exception) when (exception is FormatException or System.Security.Cryptography.CryptographicException)
                {
                    return Results.BadRequest($"Certificate request is invalid: {exception.Message}");
                }

                var certificate = X509Certificate2.CreateFromPem(pem);
                if (!certificate.Subject.Contains($"CN={terminal.Lithuania.CashRegisterRegistrationNo} SM CERT"))
                {
                    return Results.BadRequest($"Certificate request does not name cash register {terminal.Lithuania.CashRegisterRegistrationNo}.");
                }

                terminal.Lithuania.SecurityModuleCertificates.Add(certificate.SerialNumber);
                return Results.Json(new { SecurityModuleCertificatePem = pem });
            });
        });

        api.MapGet(terminalRoute + "/public-security-module-certificates", (Guid id) => _WithTerminal(state, id, _ => Results.Json(new
        {
            IekaSmRootCertificatePem = state.CertificateAuthority.Certificate.ExportCertificatePem(),
            IekaDataRootCertificatePem = state.CertificateAuthority.Certificate.ExportCertificatePem(),
            IekaDataSignCertificatePem = state.CertificateAuthority.DataSigning.ExportCertificatePem(),
            IntermediateSmCertificatePem = state.CertificateAuthority.SecurityModuleAuthority.ExportCertificatePem()
        })));

        // test clients: the terminal's Lithuanian data is dropped
        api.MapDelete(terminalRoute + "/reset-lt-db", (Guid id) => _WithTerminal(state, id, terminal =>
        {
            terminal.Lithuania = null;
            return Results.Ok();
        }));
    }

    /// <summary>
    /// The registration with a new transport certificate (PFX, its password encrypted as the service decrypts it).
    /// </summary>
    private static IResult _Registration(CloudState state, Terminal terminal)
    {
        var transport = state.CertificateAuthority.Issue(terminal, "Transport " + terminal.Lithuania.CashRegisterRegistrationNo);
        terminal.Lithuania.TransportCertificateSerialNumber = transport.SerialNumber;
        return Results.Json(new
        {
            TransportModuleCertificatePfx = transport.CertificatePfx,
            TransportModuleCertificatePrivateKeySecretEncrypted = transport.PrivateKeySecretEncrypted,
            terminal.Lithuania.CashRegisterRegistrationNo,
            terminal.Lithuania.CashRegisterRegistrationID,
            terminal.Lithuania.SecurityModuleRegistrationNo
        });
    }

    private static IResult _WithTerminal(CloudState state, Guid id, Func<Terminal, IResult> action)
    {
        if (!state.Terminals.TryGetValue(id, out var terminal))
        {
            return Results.NotFound($"Terminal {id} is not registered.");
        }

        lock (terminal)
        {
            return action(terminal);
        }
    }

    private static IResult _WithRegistration(CloudState state, Guid id, Func<Terminal, IResult> action) =>
        _WithTerminal(state, id, terminal => terminal.Lithuania == null ? Results.NotFound($"Terminal {id} is not registered with i.EKA.") : action(terminal));
}
