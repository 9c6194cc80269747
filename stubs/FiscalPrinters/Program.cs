// Stand-in for the fiscal printers of Hungary and Italy (they can't be had here): one server on 127.0.0.1 that
// answers the Adele box's SOAP service on /AdeleService (the Adele client's default address
// http://127.0.0.1:4789/AdeleService) and the Epson fiscal printer's ePOS-Print service on /cgi-bin/fpmate.cgi
// (the Italian client parameter "ipaddress" = 127.0.0.1:4789). Usage: FiscalPrinters [port], default 4789.
using System.Text;
using FiscalPrinters;

var port = args.Length > 0 ? int.Parse(args[0]) : 4789;
var builder = WebApplication.CreateSlimBuilder();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

var adele = new AdeleBox();
var epson = new EpsonFiscalPrinter();

app.MapPost("/AdeleService", async (HttpRequest request) => Answer(await new StreamReader(request.Body).ReadToEndAsync(), adele.Handle));
app.MapPost("/cgi-bin/fpmate.cgi", async (HttpRequest request) => Answer(await new StreamReader(request.Body).ReadToEndAsync(), epson.Handle));
Console.WriteLine($"fiscal printer stand-ins listening on http://127.0.0.1:{port} (/AdeleService, /cgi-bin/fpmate.cgi)");
app.Run();

static IResult Answer(string body, Func<string, (int Status, string Xml)> handler)
{
    // One request at a time, like the devices themselves.
    lock (handler.Target)
    {
        var (status, xml) = handler(body);
        return Results.Text(xml, "text/xml; charset=utf-8", Encoding.UTF8, status);
    }
}
