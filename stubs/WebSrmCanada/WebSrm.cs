// Part of the stand-in for Revenu Québec's WEB-SRM (see Program.cs): what WEB-SRM keeps (enrolled devices, their
// certificates, users, transactions, reports) and the answers it computes from the requests.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace WebSrmCanada
{
    /// <summary>
    /// Keeps every device, certificate, user, transaction and report only in memory, under one
    /// lock, and signs with a CA key and a WEB-SRM key that each instance creates anew. Nothing
    /// therefore outlives the object, and no certificate issued here chains to Revenu Québec's own
    /// certification authority, unlike the real WEB-SRM.
    /// </summary>
    internal class WebSrm
    {
        private const string JsonVersion = "1.0";

        // return codes: those ending in 0, 1 or 5 ask the SEV to send again; the others refuse for good
        private const string CodeHeader = "90";
        private const string CodeUnknownDevice = "92";
        private const string CodeTaxNumber = "93";
        private const string CodeNumberReused = "94";
        private const string CodeSignature = "96";
        private const string CodeField = "97";
        private const string CodeRevoked = "98";
        private const string CodeNotFound = "99";

        private static readonly string[] CommonHeaders = { "ENVIRN", "APPRLINIT", "CASESSAI", "IDAPPRL", "IDSEV", "IDVERSI", "CODCERTIF", "IDPARTN", "VERSI", "VERSIPARN" };

        private readonly object _lock = new();
        private readonly Dictionary<string, Device> _devices = new();
        private readonly ECDsa _caKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        private readonly X509Certificate2 _ca;
        private readonly RSA _webSrmKey = RSA.Create(4096);
        private readonly string _webSrmCertificatePem;
        private int _lastDevice;
        private long _lastPsi;
        private long _lastLot;
        private long _lastDocument;

        public WebSrm()
        {
            var caRequest = new CertificateRequest("CN=WEB-SRM stand-in CA, O=Revenu Quebec stand-in, C=CA", _caKey, HashAlgorithmName.SHA256);
            caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            _ca = caRequest.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(10));

            // the WEB-SRM certificate ("certifPSI"): its RSA key (4096 bits: the 329 characters fit PKCS#1 v1.5) encrypts the receipts' QR code data
            var webSrmRequest = new CertificateRequest("CN=MEV-WEB stand-in, O=Revenu Quebec stand-in, C=CA", _webSrmKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var webSrmCertificate = webSrmRequest.Create(_ca.SubjectName, X509SignatureGenerator.CreateForECDsa(_caKey), DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5), Serial());
            _webSrmCertificatePem = webSrmCertificate.ExportCertificatePem();
        }

        /// <summary>
        /// reqCertif {modif: AJO, csr}: a new device; its CSR (P-256, subject CN, O, SN, OU, GN, L = UTC offset, ST = QC, C = CA)
        /// signed into its SEV certificate.
        /// </summary>
        public (int, JsonObject) Enrol(Dictionary<string, string> headers, JsonObject body)
        {
            var request = body?["reqCertif"] as JsonObject;
            var errors = MissingHeaders(headers, CommonHeaders);
            if (errors.Count > 0 || request == null)
            {
                return (400, CertificateAnswer(headers, null, null, errors.Count > 0 ? errors : new JsonArray(Error("reqCertif", "La requête reqCertif est absente.", CodeField))));
            }

            if ((string)request["modif"] != "AJO")
            {
                return (400, CertificateAnswer(headers, null, null, new JsonArray(Error("modif", "L'enrôlement demande modif=AJO.", CodeField))));
            }

            lock (_lock)
            {
                var (certificate, error) = Sign((string)request["csr"]);
                if (error != null)
                {
                    return (400, CertificateAnswer(headers, null, null, new JsonArray(error)));
                }

                var device = new Device { Id = $"{++_lastDevice:000000000000}".Insert(8, "-").Insert(4, "-") };
                device.Certificates.Add(certificate);
                device.CurrentSerial = certificate.SerialNumber;
                _devices[device.Id] = device;
                return (201, CertificateAnswer(headers, device, certificate, new JsonArray()));
            }
        }

        /// <summary>
        /// reqCertif {modif: REM, csr, noSerie} replaces the device's current certificate (noSerie), {modif: SUP, noSerie} removes it.
        /// </summary>
        public (int, JsonObject) Certificates(Dictionary<string, string> headers, JsonObject body)
        {
            var request = body?["reqCertif"] as JsonObject;
            var errors = MissingHeaders(headers, CommonHeaders);
            if (errors.Count > 0 || request == null)
            {
                return (400, CertificateAnswer(headers, null, null, errors.Count > 0 ? errors : new JsonArray(Error("reqCertif", "La requête reqCertif est absente.", CodeField))));
            }

            lock (_lock)
            {
                if (!_devices.TryGetValue(headers["IDAPPRL"], out var device) || device.CurrentSerial == null || !string.Equals(device.CurrentSerial, (string)request["noSerie"], StringComparison.OrdinalIgnoreCase))
                {
                    return (200, CertificateAnswer(headers, null, null, new JsonArray(Error("noSerie", $"Aucun certificat {(string)request["noSerie"]} actif pour l'appareil {headers["IDAPPRL"]}.", CodeUnknownDevice))));
                }

                switch ((string)request["modif"])
                {
                    case "REM":
                        var (certificate, error) = Sign((string)request["csr"]);
                        if (error != null)
                        {
                            return (400, CertificateAnswer(headers, null, null, new JsonArray(error)));
                        }

                        device.Revoked.Add(device.CurrentSerial);
                        device.Certificates.Add(certificate);
                        device.CurrentSerial = certificate.SerialNumber;
                        return (201, CertificateAnswer(headers, device, certificate, new JsonArray()));
                    case "SUP":
                        device.Revoked.Add(device.CurrentSerial);
                        device.CurrentSerial = null;
                        return (200, CertificateAnswer(headers, device, null, new JsonArray()));
                    default:
                        return (400, CertificateAnswer(headers, null, null, new JsonArray(Error("modif", "modif doit être REM ou SUP.", CodeField))));
                }
            }
        }

        /// <summary>
        /// reqUtil {modif: AJO|SUP, nomMandt, noTPS, noTVQ}: the user of the device; the answer tells whether the GST
        /// number (9 digits with their check digit, RT, 4 digits) and the QST number (10 digits, TQ, 4 digits) are valid.
        /// </summary>
        public (int, JsonObject) User(Dictionary<string, string> headers, JsonObject body)
        {
            var request = body?["reqUtil"] as JsonObject;
            var errors = MissingHeaders(headers, CommonHeaders);
            if (errors.Count > 0 || request == null)
            {
                return (400, UserAnswer(headers, null, null, errors.Count > 0 ? errors : new JsonArray(Error("reqUtil", "La requête reqUtil est absente.", CodeField))));
            }

            string gst = (string)request["noTPS"], qst = (string)request["noTVQ"];
            var validity = (IsGstNumber(gst) ? "VALIDE" : "INVALIDE", IsQstNumber(qst) ? "VALIDE" : "INVALIDE");
            lock (_lock)
            {
                if (!_devices.TryGetValue(headers["IDAPPRL"], out var device) || device.CurrentSerial == null)
                {
                    return (200, UserAnswer(headers, null, null, new JsonArray(Error("IDAPPRL", $"L'appareil {headers["IDAPPRL"]} n'est pas enrôlé.", CodeUnknownDevice))));
                }

                var key = gst + "/" + qst;
                switch ((string)request["modif"])
                {
                    case "AJO" when string.IsNullOrWhiteSpace((string)request["nomMandt"]):
                        return (200, UserAnswer(headers, null, null, new JsonArray(Error("nomMandt", "Le nom du mandataire est absent.", CodeField))));
                    case "AJO":
                        device.Users[key] = (string)request["nomMandt"];
                        return (200, UserAnswer(headers, validity.Item1, validity.Item2, new JsonArray()));
                    case "SUP" when device.Users.Remove(key):
                        return (200, UserAnswer(headers, validity.Item1, validity.Item2, new JsonArray()));
                    case "SUP":
                        return (200, UserAnswer(headers, null, null, new JsonArray(Error("noTax", $"Aucun utilisateur {key} pour l'appareil.", CodeNotFound))));
                    default:
                        return (400, UserAnswer(headers, null, null, new JsonArray(Error("modif", "modif doit être AJO ou SUP.", CodeField))));
                }
            }
        }

        /// <summary>
        /// reqTrans {transActu, transLot}: each transaction is checked (its certificate is the device's and not revoked,
        /// its signature over noTrans, datTrans, TPS, TVQ, apresTax, noTPS, noTVQ, modImpr, modTrans and the previous
        /// signature verifies, its GST/QST numbers are those of a user of the device and valid) and kept with a PSI
        /// number; a transaction sent again (same number and signature) keeps its PSI number.
        /// </summary>
        public (int, JsonObject) Transactions(Dictionary<string, string> headers, JsonObject body)
        {
            var request = body?["reqTrans"] as JsonObject;
            var errors = MissingHeaders(headers, CommonHeaders.Concat(new[] { "NOTPS", "NOTVQ", "SIGNATRANSM", "EMPRCERTIFTRANSM" }).ToArray());
            var current = request?["transActu"] as JsonObject;
            if (errors.Count > 0 || current == null)
            {
                return (400, TransactionAnswer(headers, null, null, errors.Count > 0 ? errors : new JsonArray(Error("transActu", "La transaction actuelle est absente.", CodeField))));
            }

            lock (_lock)
            {
                _devices.TryGetValue(headers["IDAPPRL"], out var device);
                var now = DateTime.Now.ToString("yyyyMMddHHmmss");
                var lot = (request["transLot"] as JsonArray)?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
                var lotErrors = new JsonArray();
                foreach (var transaction in lot)
                {
                    if (Register(device, headers, transaction, now) is JsonObject error)
                    {
                        lotErrors.Add(error);
                    }
                }

                var currentErrors = new JsonArray();
                if (headers["SIGNATRANSM"] != (string)current["signa"]?["actu"] || !string.Equals(headers["EMPRCERTIFTRANSM"], (string)current["emprCertifSEV"], StringComparison.OrdinalIgnoreCase))
                {
                    currentErrors.Add(Error("SIGNATRANSM", "Les entêtes SIGNATRANSM/EMPRCERTIFTRANSM ne sont pas ceux de la transaction actuelle.", CodeSignature, (string)current["noTrans"]));
                }
                else if (Register(device, headers, current, now) is JsonObject error)
                {
                    currentErrors.Add(error);
                }

                var stored = currentErrors.Count == 0 ? device.Transactions[(string)current["noTrans"]] : null;
                var currentAnswer = new JsonObject { ["noTrans"] = (string)current["noTrans"], ["psiNoTrans"] = stored?.PsiNoTrans, ["psiDatTrans"] = stored?.PsiDatTrans, ["listErr"] = currentErrors };
                var lotAnswer = lot.Count == 0 ? null : new JsonObject { ["noLot"] = $"{++_lastLot:0000000000}", ["datLot"] = now, ["listErr"] = lotErrors };
                return (200, TransactionAnswer(headers, currentAnswer, lotAnswer, null));
            }
        }

        /// <summary>
        /// reqDoc {typDoc: RUT, doc: "RT=..;TQ=..;..."}: the user report, signed (SI) by the device's SEV certificate (EM
        /// its thumbprint) over RT TQ UT NO MT DF AN SN SV SS SF SP ST IA IS VR DC DR; its GST/QST numbers are the headers'.
        /// </summary>
        public (int, JsonObject) Document(Dictionary<string, string> headers, JsonObject body)
        {
            var request = body?["reqDoc"] as JsonObject;
            var errors = MissingHeaders(headers, CommonHeaders.Concat(new[] { "NOTPS", "NOTVQ" }).ToArray());
            if (errors.Count > 0 || request == null || (string)request["typDoc"] != "RUT" || request["doc"] == null)
            {
                return (400, DocumentAnswer(headers, null, errors.Count > 0 ? errors : new JsonArray(Error("reqDoc", "La requête reqDoc (typDoc RUT, doc) est absente.", CodeField))));
            }

            var fields = ((string)request["doc"]).Split(';').Select(f => f.Split('=', 2)).Where(f => f.Length == 2).ToDictionary(f => f[0], f => f[1]);
            string Field(string name) => fields.GetValueOrDefault(name, "");
            lock (_lock)
            {
                if (!_devices.TryGetValue(headers["IDAPPRL"], out var device) || device.CurrentSerial == null)
                {
                    return (200, DocumentAnswer(headers, null, new JsonArray(Error("IDAPPRL", $"L'appareil {headers["IDAPPRL"]} n'est pas enrôlé.", CodeUnknownDevice))));
                }

                if (Field("RT") != headers["NOTPS"] || Field("TQ") != headers["NOTVQ"])
                {
                    return (200, DocumentAnswer(headers, null, new JsonArray(Error("RT/TQ", "Les numéros de taxe du rapport ne sont pas ceux des entêtes.", CodeTaxNumber))));
                }

                var certificate = device.Certificates.First(c => c.SerialNumber == device.CurrentSerial);
                var signed = string.Concat(new[] { "RT", "TQ", "UT", "NO", "MT", "DF", "AN", "SN", "SV", "SS", "SF", "SP", "ST", "IA", "IS", "VR", "DC", "DR" }.Select(Field));
                if (!string.Equals(Field("EM"), certificate.Thumbprint, StringComparison.OrdinalIgnoreCase) || !Verifies(certificate, signed, Field("SI")))
                {
                    return (200, DocumentAnswer(headers, null, new JsonArray(Error("SI", "La signature du rapport ne se vérifie pas avec le certificat de l'appareil.", CodeSignature))));
                }

                var number = $"{++_lastDocument:0000000000}";
                device.Reports[number] = (string)request["doc"];
                return (200, DocumentAnswer(headers, number, new JsonArray()));
            }
        }

        /// <summary>
        /// The QR code of a receipt: its data (encrypted with the WEB-SRM certificate's key) names the SEV certificate
        /// (thumbprint, first 40 characters) and the transaction number (last 10, '=' padded); the transaction WEB-SRM keeps.
        /// </summary>
        public (int, JsonObject) QrCode(string data)
        {
            string text;
            try
            {
                text = Encoding.UTF8.GetString(_webSrmKey.Decrypt(Convert.FromBase64String(data ?? ""), RSAEncryptionPadding.Pkcs1));
            }
            catch (Exception e) when (e is FormatException or CryptographicException)
            {
                return (400, new JsonObject { ["erreur"] = "Les données du code QR ne se déchiffrent pas." });
            }

            string thumbprint = text.Substring(0, Math.Min(40, text.Length)).Trim(), number = text.Length >= 10 ? text[^10..].TrimStart('=') : "";
            lock (_lock)
            {
                var found = _devices.Values.SelectMany(d => d.Transactions.Values)
                    .FirstOrDefault(t => t.NoTrans == number && string.Equals(t.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase));
                return found == null
                    ? (404, new JsonObject { ["donnees"] = text, ["erreur"] = "Transaction inconnue." })
                    : (200, new JsonObject { ["donnees"] = text, ["idApprl"] = found.Device, ["noTrans"] = found.NoTrans, ["psiNoTrans"] = found.PsiNoTrans, ["psiDatTrans"] = found.PsiDatTrans, ["transaction"] = JsonNode.Parse(found.Json) });
            }
        }

        private JsonObject Register(Device device, Dictionary<string, string> headers, JsonObject transaction, string now)
        {
            string number = (string)transaction["noTrans"], signature = (string)transaction["signa"]?["actu"], thumbprint = (string)transaction["emprCertifSEV"];
            string gst = (string)transaction["noTax"]?["noTPS"], qst = (string)transaction["noTax"]?["noTVQ"];
            if (device == null)
            {
                return Error("IDAPPRL", $"L'appareil {headers["IDAPPRL"]} n'est pas enrôlé.", CodeUnknownDevice, number);
            }

            var missing = new[] { "noTrans", "datTrans", "modTrans", "typTrans", "modImpr", "emprCertifSEV" }.Where(f => string.IsNullOrEmpty((string)transaction[f]))
                .Concat(signature == null ? new[] { "signa.actu" } : Array.Empty<string>()).Concat(transaction["mont"]?["apresTax"] == null ? new[] { "mont.apresTax" } : Array.Empty<string>()).ToList();
            if (missing.Count > 0 || !Regex.IsMatch((string)transaction["datTrans"], @"^\d{14}$"))
            {
                return Error(missing.FirstOrDefault() ?? "datTrans", "Champ absent ou invalide : " + (missing.Count > 0 ? string.Join(", ", missing) : "datTrans"), CodeField, number);
            }

            var certificate = device.Certificates.FirstOrDefault(c => string.Equals(c.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase));
            if (certificate == null)
            {
                return Error("emprCertifSEV", $"Le certificat {thumbprint} n'a pas été délivré à l'appareil {device.Id}.", CodeUnknownDevice, number);
            }

            if (device.Revoked.Contains(certificate.SerialNumber))
            {
                return Error("emprCertifSEV", $"Le certificat {thumbprint} est révoqué.", CodeRevoked, number);
            }

            string Text(string path) => (string)path.Split('.').Aggregate((JsonNode)transaction, (node, name) => node?[name]) ?? "";
            var signed = string.Concat(new[] { "noTrans", "datTrans", "mont.TPS", "mont.TVQ", "mont.apresTax", "noTax.noTPS", "noTax.noTVQ", "modImpr", "modTrans", "signa.preced" }.Select(Text));
            if (!Verifies(certificate, signed, signature))
            {
                return Error("signa.actu", "La signature de la transaction ne se vérifie pas avec le certificat SEV.", CodeSignature, number);
            }

            if (!device.Users.ContainsKey(gst + "/" + qst) || !IsGstNumber(gst) || !IsQstNumber(qst) || gst != headers["NOTPS"] || qst != headers["NOTVQ"])
            {
                return Error("noTax", $"Les numéros de TPS {gst} et de TVQ {qst} ne sont pas ceux d'un utilisateur valide de l'appareil.", CodeTaxNumber, number);
            }

            if (device.Transactions.TryGetValue(number, out var known))
            {
                return known.Signature == signature ? null : Error("noTrans", $"La transaction {number} a déjà été reçue avec une autre signature.", CodeNumberReused, number);
            }

            device.Transactions[number] = new StoredTransaction
            {
                Device = device.Id, NoTrans = number, Signature = signature, Thumbprint = thumbprint, Json = transaction.ToJsonString(),
                PsiNoTrans = $"{DateTime.Now:yyyyMMdd}{++_lastPsi:00000000}", PsiDatTrans = now
            };
            return null;
        }

        /// <summary>
        /// Signs a CSR (PEM, P-256, its own signature checked) into a SEV certificate of the stand-in CA.
        /// </summary>
        private (X509Certificate2, JsonObject) Sign(string csr)
        {
            CertificateRequest request;
            try
            {
                request = CertificateRequest.LoadSigningRequestPem(csr ?? "", HashAlgorithmName.SHA256);
            }
            catch (Exception e) when (e is CryptographicException or ArgumentException)
            {
                return (null, Error("csr", "La demande de certificat est illisible ou sa signature ne se vérifie pas.", CodeField));
            }

            var subject = request.SubjectName.EnumerateRelativeDistinguishedNames().Select(n => (Oid: n.GetSingleElementType().Value, Value: n.GetSingleElementValue()))
                .GroupBy(n => n.Oid).ToDictionary(g => g.Key, g => g.First().Value);
            // CN operator number, O sector-authorisation code, SN, OU, GN billing file number, L UTC offset, ST province, C country
            var required = new Dictionary<string, string> { ["2.5.4.3"] = "CN", ["2.5.4.10"] = "O", ["2.5.4.4"] = "SN", ["2.5.4.11"] = "OU", ["2.5.4.42"] = "GN", ["2.5.4.7"] = "L", ["2.5.4.8"] = "ST", ["2.5.4.6"] = "C" };
            var missing = required.Where(r => string.IsNullOrWhiteSpace(subject.GetValueOrDefault(r.Key))).Select(r => r.Value).ToList();
            if (missing.Count > 0 || subject["2.5.4.6"] != "CA" || subject["2.5.4.8"] != "QC" || !Regex.IsMatch(subject["2.5.4.7"], @"^-0[45]:00$")
                || request.PublicKey.Oid.Value != "1.2.840.10045.2.1")
            {
                return (null, Error("csr", "Le sujet de la demande doit contenir CN, O, SN, OU, GN, L (-04:00/-05:00), ST=QC, C=CA et une clé ECDSA P-256. Manquant : " + string.Join(", ", missing), CodeField));
            }

            request.CertificateExtensions.Clear();
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation, true));
            return (request.Create(_ca.SubjectName, X509SignatureGenerator.CreateForECDsa(_caKey), DateTimeOffset.Now.AddMinutes(-5), DateTimeOffset.Now.AddYears(2), Serial()), null);
        }

        private static bool Verifies(X509Certificate2 certificate, string data, string signature)
        {
            try
            {
                using var key = certificate.GetECDsaPublicKey();
                return key != null && key.VerifyData(Encoding.UTF8.GetBytes(data), Convert.FromBase64String(signature ?? ""), HashAlgorithmName.SHA256);
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// GST/HST account: the business number (9 digits, the last a Luhn check digit), "RT" and the 4-digit account number.
        /// </summary>
        private static bool IsGstNumber(string number)
        {
            if (number == null || !Regex.IsMatch(number, @"^\d{9}RT\d{4}$"))
            {
                return false;
            }

            var sum = 0;
            for (var i = 0; i < 9; i++)
            {
                var digit = (number[8 - i] - '0') * (i % 2 == 1 ? 2 : 1);
                sum += digit > 9 ? digit - 9 : digit;
            }

            return sum % 10 == 0;
        }

        /// <summary>
        /// QST file: 10 digits, "TQ" and the 4-digit file number.
        /// </summary>
        private static bool IsQstNumber(string number) => number != null && Regex.IsMatch(number, @"^\d{10}TQ\d{4}$");

        private static JsonArray MissingHeaders(Dictionary<string, string> headers, string[] names) =>
            new(names.Where(n => string.IsNullOrWhiteSpace(headers.GetValueOrDefault(n))).Select(n => (JsonNode)Error(n, $"L'entête {n} est absent.", CodeHeader)).ToArray());

        private static JsonObject Error(string id, string message, string code, string number = null)
        {
            var error = new JsonObject { ["id"] = id, ["mess"] = message, ["codRetour"] = code };
            if (number != null)
            {
                error["noTrans"] = number;
            }

            return error;
        }

        private JsonObject CertificateAnswer(Dictionary<string, string> headers, Device device, X509Certificate2 certificate, JsonArray errors) => new()
        {
            ["retourCertif"] = new JsonObject
            {
                ["casEssai"] = headers.GetValueOrDefault("CASESSAI"), ["jsonVersi"] = JsonVersion, ["idApprl"] = device?.Id,
                ["certif"] = certificate?.ExportCertificatePem(), ["certifPSI"] = certificate == null ? null : _webSrmCertificatePem, ["listErr"] = errors
            }
        };

        private static JsonObject UserAnswer(Dictionary<string, string> headers, string gstValidity, string qstValidity, JsonArray errors) => new()
        {
            ["retourUtil"] = new JsonObject { ["casEssai"] = headers.GetValueOrDefault("CASESSAI"), ["jsonVersi"] = JsonVersion, ["noTPS"] = gstValidity, ["noTVQ"] = qstValidity, ["listErr"] = errors }
        };

        private static JsonObject TransactionAnswer(Dictionary<string, string> headers, JsonObject current, JsonObject lot, JsonArray errors) => new()
        {
            ["retourTrans"] = new JsonObject
            {
                ["casEssai"] = headers.GetValueOrDefault("CASESSAI"), ["jsonVersi"] = JsonVersion,
                ["retourTransActu"] = current ?? new JsonObject { ["listErr"] = errors }, ["retourTransLot"] = lot
            }
        };

        private static JsonObject DocumentAnswer(Dictionary<string, string> headers, string number, JsonArray errors) => new()
        {
            ["retourDoc"] = new JsonObject { ["casEssai"] = headers.GetValueOrDefault("CASESSAI"), ["jsonVersi"] = JsonVersion, ["noDoc"] = number, ["listErr"] = errors }
        };

        private static byte[] Serial() => RandomNumberGenerator.GetBytes(16).Select((b, i) => i == 0 ? (byte)(b & 0x7F | 0x01) : b).ToArray();

        private class Device
        {
            public string Id { get; set; }
            public List<X509Certificate2> Certificates { get; } = new();
            public string CurrentSerial { get; set; }
            public HashSet<string> Revoked { get; } = new();
            public Dictionary<string, string> Users { get; } = new();
            public Dictionary<string, StoredTransaction> Transactions { get; } = new();
            public Dictionary<string, string> Reports { get; } = new();
        }

        private class StoredTransaction
        {
            public string Device { get; set; }
            public string NoTrans { get; set; }
            public string Signature { get; set; }
            public string Thumbprint { get; set; }
            public string Json { get; set; }
            public string PsiNoTrans { get; set; }
            public string PsiDatTrans { get; set; }
        }
    }
}
