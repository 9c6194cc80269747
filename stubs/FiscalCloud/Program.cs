// Stands in for the vendor's fiscal cloud and the Azure IoT Hub its clients connect to (neither can be had):
// listens on 127.0.0.1 (port 7680, --port to change); cloud API keys are given as --account key:secret
// (repeatable; without one the account cloud-key:cloud-secret is served). With --proxy <port> [--export-cert file.pem]
// it also listens as the CONNECT proxy of i.EKA's hosts (Ieka.cs): HTTPS_PROXY=http://127.0.0.1:<port> with the
// exported certificate in SSL_CERT_FILE.
namespace FiscalCloud;

public static class Program
{
    public static void Main(string[] args)
    {
        var port = 7680;
        int? proxyPort = null;
        string exportCertificate = null;
        var accounts = new Dictionary<string, string>();
        for (var i = 0; i + 1 < args.Length; i++)
        {
            switch (args[i])
            {
                case "--port":
                    port = int.Parse(args[++i]);
                    break;
                case "--proxy":
                    proxyPort = int.Parse(args[++i]);
                    break;
                case "--export-cert":
                    exportCertificate = args[++i];
                    break;
                case "--account":
                    var account = args[++i].Split(':', 2);
                    accounts[account[0]] = account[1];
                    break;
            }
        }

        if (accounts.Count == 0)
        {
            accounts["cloud-key"] = "cloud-secret";
        }

        var app = FiscalCloudServer.Create(port, accounts);
        if (proxyPort != null)
        {
            Ieka.StartProxy(proxyPort.Value, port, exportCertificate);
        }

        app.Run();
    }
}
