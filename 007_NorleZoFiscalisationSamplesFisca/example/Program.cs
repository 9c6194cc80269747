using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.ServiceClient;

namespace NorleZo.Fiscalisation.Samples.FiscalServiceClientSample.Example
{
    /// <summary>
    /// Shows the DocumentForm; on OK/Send stores the pasted document through the service and prints
    /// the fiscal response. The service URL is the first argument (default http://localhost:7678/api/v1/).
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            using (var form = new DocumentForm())
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return 0;

                var serviceClient = args.Length > 0 ? new FiscalServiceClient(args[0]) : new FiscalServiceClient();
                try
                {
                    var response = serviceClient.StoreDocument(form.Document);
                    Console.WriteLine(JsonConvert.SerializeObject(response, Formatting.Indented));
                    return 0;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"Storing the document failed: {ex.Message}");
                    return 1;
                }
            }
        }
    }
}
