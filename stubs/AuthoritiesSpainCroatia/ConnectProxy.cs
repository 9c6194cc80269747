// Part of the stand-in for the tax authority services of Spain and Croatia (see Program.cs).
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;

namespace AuthoritiesSpainCroatia
{
    /// <summary>
    /// HTTP proxy port (CONNECT only) for clients whose authority URLs are fixed: with HTTPS_PROXY pointing here, the
    /// TLS connection to e.g. prewww1.aeat.es:443 ends at this stand-in (its certificate names the authority hosts and
    /// asks for the client certificate), and the HTTP inside is handed to the stand-in's own HTTP port.
    /// </summary>
    internal static class ConnectProxy
    {
        internal static void Start(int proxyPort, int httpPort, X509Certificate2 certificate)
        {
            var listener = new TcpListener(IPAddress.Loopback, proxyPort);
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client, httpPort, certificate));
                }
            });
        }

        /// <summary>
        /// The stand-in's ports on 127.0.0.1: plain HTTP, and HTTPS with its certificate. The modules authenticate with
        /// their certificate; any is taken (the stand-in has no census of them).
        /// </summary>
        internal static void Listen(KestrelServerOptions kestrel, int httpPort, IEnumerable<int> httpsPorts, X509Certificate2 certificate)
        {
            kestrel.Listen(IPAddress.Loopback, httpPort);
            foreach (var port in httpsPorts)
            {
                kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(new HttpsConnectionAdapterOptions
                {
                    ServerCertificate = certificate,
                    ClientCertificateMode = ClientCertificateMode.AllowCertificate,
                    ClientCertificateValidation = (_, _, _) => true
                }));
            }
        }

        /// <summary>
        /// The stand-in's self-signed certificate for its host names (and localhost, 127.0.0.1), with which the proxy and
        /// any HTTPS port end the TLS; written as PEM to exportPath when one is given (for the clients' trust).
        /// </summary>
        internal static X509Certificate2 CreateServerCertificate(string subject, string exportPath, params string[] hosts)
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            foreach (var host in hosts.Prepend("localhost"))
            {
                names.AddDnsName(host);
            }

            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            using var created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(2));
            var certificate = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null);
            if (exportPath != null)
            {
                File.WriteAllText(exportPath, certificate.ExportCertificatePem());
            }

            return certificate;
        }

        private static async Task Serve(TcpClient client, int httpPort, X509Certificate2 certificate)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var request = await ReadHead(stream);
                    if (!request.StartsWith("CONNECT ", StringComparison.OrdinalIgnoreCase))
                    {
                        await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 405 Method Not Allowed\r\nContent-Length: 0\r\n\r\n"));
                        return;
                    }

                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                    using var tls = new SslStream(stream, false, (_, _, _, _) => true);
                    await tls.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
                    {
                        ServerCertificate = certificate,
                        ClientCertificateRequired = true,
                        EnabledSslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13
                    });

                    using var inner = new TcpClient();
                    await inner.ConnectAsync(IPAddress.Loopback, httpPort);
                    var innerStream = inner.GetStream();
                    await Task.WhenAny(tls.CopyToAsync(innerStream), innerStream.CopyToAsync(tls));
                }
                catch (Exception e) when (e is IOException or AuthenticationException or SocketException)
                {
                    // The client gave up or the handshake failed: the connection just ends.
                }
            }
        }

        private static async Task<string> ReadHead(NetworkStream stream)
        {
            var head = new StringBuilder();
            var buffer = new byte[1];
            while (!head.ToString().EndsWith("\r\n\r\n") && await stream.ReadAsync(buffer) == 1)
            {
                head.Append((char)buffer[0]);
            }

            return head.ToString();
        }
    }
}
