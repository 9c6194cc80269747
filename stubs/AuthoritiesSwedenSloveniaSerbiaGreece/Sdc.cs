// Stand-in for the Serbian sales data controllers: the V-SDC (vsdc.sandbox.suf.purs.gov.rs/api/v3, authenticated by
// the PAC header) and an E-SDC (its /api/v3 on the client's VdcUrl). It tells its tax rates, signs each invoice, counts
// invoices per type and in total, and answers with the invoice number, counters, tax items and verification URL.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace AuthoritiesSwedenSloveniaSerbiaGreece
{
    internal sealed class Sdc
    {
        // The VAT rates of Serbia (label -> percent).
        private static readonly Dictionary<string, decimal> Rates = new() { ["Ђ"] = 20m, ["Е"] = 10m, ["Г"] = 0m };
        private static readonly string[] TypeLetters = { "П", "Р", "К", "О", "А" }; // normal, proforma, copy, training, advance
        private static readonly string[] TransactionLetters = { "П", "Р" }; // sale, refund

        /// <summary>
        /// Signatures come from an RSA key made with each instance, so they check against no issued
        /// certificate, unlike the real controllers, whose secure element signs.
        /// </summary>
        private readonly RSA _key = RSA.Create(2048);
        private readonly string _signedBy = "NZSD" + Json.Hex(RandomNumberGenerator.GetBytes(2));
        private readonly Dictionary<string, int> _counters = new();
        /// <summary>
        /// Issued numbers and counters live only as long as the instance, so a refund or copy can
        /// name only an invoice issued since the process started.
        /// </summary>
        private readonly HashSet<string> _issued = new();
        private readonly DateTime _validFrom = DateTime.Today.AddYears(-1);

        internal (int Status, object Body) Status() => (200, new
        {
            currentTaxRates = new
            {
                validFrom = _validFrom,
                groupId = 6,
                taxCategories = new[]
                {
                    new { name = "VAT", categoryType = 0, taxRates = Rates.Select(r => new { rate = r.Value, label = r.Key }).ToArray() }
                }
            }
        });

        internal (int Status, object Body) Invoice(string requestedBy, JsonNode body)
        {
            var errors = new List<string>();
            var invoiceType = (int)body.Long("InvoiceType");
            var transactionType = (int)body.Long("TransactionType");
            var items = body.Arr("Items").ToList();
            if (invoiceType is < 0 or > 4) errors.Add($"InvoiceType {invoiceType} is not valid.");
            if (transactionType is < 0 or > 1) errors.Add($"TransactionType {transactionType} is not valid.");
            if (items.Count == 0) errors.Add("An invoice needs at least one item.");
            foreach (var item in items)
            {
                var labels = item.Arr("Labels").Select(l => l.GetValue<string>()).ToList();
                if (string.IsNullOrEmpty(item.Str("Name"))) errors.Add("Item name is required.");
                if (labels.Count == 0 || labels.Any(l => !Rates.ContainsKey(l))) errors.Add($"Item '{item.Str("Name")}': tax labels [{string.Join(",", labels)}] are not valid.");
            }

            // Refunds and copies name an invoice this SDC issued.
            var referent = body.Str("ReferentDocumentNumber");
            if ((transactionType == 1 || invoiceType == 2) && (string.IsNullOrEmpty(referent) || !_issued.Contains(referent)))
                errors.Add($"Referent document '{referent}' is not an invoice of this SDC.");

            var total = items.Sum(i => i.Dec("TotalAmount"));
            var paid = body.Arr("Payment").Sum(p => p.Dec("Amount"));
            if (Math.Abs(Math.Abs(paid) - Math.Abs(total)) > 0.01m) errors.Add($"Payments {Json.Money(paid)} do not cover the invoice total {Json.Money(total)}.");
            if (errors.Count > 0) return (400, new { message = "The request is invalid.", modelState = errors.Select(e => new { property = "invoice", errors = new[] { e } }) });

            // Tax per label from the item totals (an item with several labels shares its total equally).
            var taxItems = items.SelectMany(i =>
                {
                    var labels = i.Arr("Labels").Select(l => l.GetValue<string>()).ToList();
                    return labels.Select(l => (Label: l, Amount: Math.Abs(i.Dec("TotalAmount")) / labels.Count));
                })
                .GroupBy(t => t.Label)
                .Select(g => new { label = g.Key, rate = Rates[g.Key], amount = Math.Round(g.Sum(t => t.Amount) * Rates[g.Key] / (100m + Rates[g.Key]), 4) })
                .ToList();

            var extension = TypeLetters[invoiceType] + TransactionLetters[transactionType];
            var typeCounter = _counters[extension] = _counters.GetValueOrDefault(extension) + 1;
            var totalCounter = _counters["*"] = _counters.GetValueOrDefault("*") + 1;
            // Both ids differ from the real ones, where they are secure element UIDs: requestedBy
            // is a SHA-1 prefix of the PAC, and signedBy is random per instance.
            var invoiceNumber = $"{requestedBy}-{_signedBy}-{totalCounter}";
            var sdcDateTime = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture);
            var signed = string.Join("|", invoiceNumber, sdcDateTime, invoiceType, transactionType, Json.Money(Math.Abs(total)), string.Join(";", taxItems.Select(t => $"{t.label}:{t.amount}")), referent);
            var signature = Convert.ToBase64String(_key.SignData(Encoding.UTF8.GetBytes(signed), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            // The link is URL-safe base64 of the signed text plus the signature's SHA-256 in hex,
            // not the binary verification record the real controllers encode.
            var verification = Convert.ToBase64String(Encoding.UTF8.GetBytes(signed + "|" + Json.Hex(SHA256.HashData(Convert.FromBase64String(signature)))))
                .Replace('+', '-').Replace('/', '_');
            _issued.Add(invoiceNumber);

            return (200, new
            {
                requestedBy,
                signedBy = _signedBy,
                sdcDateTime,
                invoiceCounter = $"{typeCounter}/{totalCounter}{extension}",
                invoiceCounterExtension = extension,
                invoiceNumber,
                taxItems,
                verificationUrl = "https://tap.sandbox.suf.purs.gov.rs/v/?vl=" + verification,
                signature,
                totalCounter,
                transactionTypeCounter = typeCounter,
                totalAmount = Math.Abs(total)
            });
        }

        /// <summary>The 8-character id of the party asking: from the PAC for the V-SDC, fixed for the E-SDC.</summary>
        internal static string RequestedBy(string pac) => Json.Hex(SHA1.HashData(Encoding.UTF8.GetBytes(pac ?? "E-SDC"))).Substring(0, 8);
    }
}
