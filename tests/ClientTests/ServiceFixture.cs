using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.NoFiscalisation;
using NorleZo.Fiscalisation.ServiceClient;

namespace NorleZo.ClientTests
{
    /// <summary>
    /// The fiscal service the client library talks to: the one at FISCAL_SERVICE_URL (default the client's
    /// http://localhost:7678/api/v1/) if it answers there, else the built service (001's output, started with
    /// --console and stopped at the end). One client without fiscalisation is created and initialized through
    /// the library for the tests.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        private readonly Process _service;

        public FiscalServiceClient Client { get; }
        public Uri Url { get; }
        public Guid ClientId { get; } = Guid.NewGuid();
        public const string StoreNumber = "7";
        public const string TerminalNumber = "1";

        public ServiceFixture()
        {
            var url = Url = new Uri(Environment.GetEnvironmentVariable("FISCAL_SERVICE_URL") ?? "http://localhost:7678/api/v1/");
            Client = new FiscalServiceClient(url.ToString());
            if (!Answers(url))
            {
                _service = StartService();
                for (var i = 0; i < 120 && !Answers(url); i++)
                {
                    if (_service.HasExited)
                        throw new InvalidOperationException("The fiscal service stopped at its start (exit code " + _service.ExitCode + ").");
                    Thread.Sleep(500);
                }
            }

            Client.CreateClient(new FiscalClient
            {
                UniqueClientId = ClientId,
                LicenseConsumerId = Guid.NewGuid(),
                FiscalCountry = FiscalCountry.NoFiscalisation,
                CompanyName = "Client tests",
                CompanyIdentification = new[] { new CompanyIdentification { Type = CompanyIdentification.IdentificationType.VatNumber, Identification = "ATU12345678" } },
                StoreNumber = StoreNumber,
                TerminalNumber = TerminalNumber,
                CashRegister = new CashRegister { CurrencyIsoCode = "EUR" },
                FiscalModulImplementationConfiguration = new ClientConfigurationNoFiscalisation()
            });
            Client.InitializeClient(Client.GetStartDocument(ClientId));
        }

        private static bool Answers(Uri url)
        {
            try
            {
                using (var tcp = new TcpClient())
                {
                    tcp.Connect(url.Host, url.Port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static Process StartService([CallerFilePath] string thisFile = "")
        {
#if DEBUG
            const string configuration = "Debug";
#else
            const string configuration = "Release";
#endif
            var folder = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", "001_NorleZoFiscalService", "bin", configuration, "net10.0"));
            var start = new ProcessStartInfo("dotnet", "NorleZo.FiscalService.dll --console")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            var process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        public void Dispose()
        {
            if (_service == null)
                return;
            if (!_service.HasExited)
                _service.Kill();
            _service.WaitForExit();
            _service.Dispose();
        }
    }
}
