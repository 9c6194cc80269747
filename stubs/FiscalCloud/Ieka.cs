// Stands in for the Lithuanian tax authority's i.EKA web services that the module's connectors call at their demo host
// ieka-cr-ws-demo.vmi.lt (SOAP 1.1), reached through the CONNECT proxy of this stand-in (Program.cs --proxy):
//   /services/v1/cashRegisterDataManagementSMWs  RegisterSecurityModuleCertificate, UpdateSecurityModuleCertificate,
//                                                GetSettingsCryptogram
//   /services/v1/uploaderWs                      SubmitFiscalDay, SubmitDocuments, CheckState
// It works on the i.EKA registrations this cloud relays (Lithuania.cs), with the keys of the authority's certificates
// the cloud hands out (CertificateAuthority.DataSigning): a security module certificate is taken when the cloud issued
// it for that cash register, the module's values (symmetric keys, its settings; RSA-OAEP SHA-256 for the data signing
// key) verify with it (RSA SHA-256 PKCS#1 over the encrypted bytes) and its settings name that cash register; i.EKA
// gives it a certificate id and answers a settings cryptogram: DER SEQUENCE { UTF8String cashRegisterRegistrationNo,
// INTEGER offlineDuration, INTEGER offlineFiscalMaxQuantity, INTEGER offlineNonFiscalMaxQuantity,
// INTEGER offlineZMaxQuantity } (the registration's), encrypted with the module's key and signed with the data signing
// key; an upload's answer carries a new one. Uploaded documents are kept: each is checked (registered cash register
// and certificate id; the module's signature over its info block, whose hash, number and cash register are the
// document's; a receipt's code, HMAC-SHA256 with the receipt key over the info block; its number not taken by another
// document; its previous-document hash the hash of the last document of its kind) and CheckState answers the request's
// state and each document's state from what was stored. Ids and tracking numbers are running numbers.
using System.Formats.Asn1;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace FiscalCloud;

/// <summary>
/// A security module certificate i.EKA registered for a cash register, with what the module sent along.
/// </summary>
public class IekaCertificate
{
    public string CertificateId { get; set; }

    public X509Certificate2 Certificate { get; set; }

    public byte[] ReceiptKey { get; set; }

    public DateTime LastUpdate { get; set; }
}

/// <summary>
/// A document i.EKA received: its number, kind (receipt, fiscalDay, non-fiscal), hashes and state.
/// </summary>
public class IekaDocument
{
    public int DocumentNumber { get; set; }

    public string Kind { get; set; }

    public byte[] Hash { get; set; }

    public string State { get; set; }

    public List<(string Code, string Lt, string En)> Errors { get; } = new();
}

/// <summary>
/// An upload request (SubmitFiscalDay, SubmitDocuments) by its request number.
/// </summary>
public class IekaRequest
{
    public string CashRegisterRegistrationNo { get; set; }

    public string TrackingNumber { get; set; }

    public string ContentHash { get; set; }

    public DateTime StateDate { get; set; }

    public string State { get; set; }

    public List<(string Code, string Lt, string En)> StateErrors { get; } = new();

    public List<IekaDocument> Documents { get; } = new();
}

public static class Ieka
{
    private const string SmNamespace = "http://cash-register-data-management-sm.ieka.vmi.lt";
    private const string UploaderNamespace = "http://uploader.ieka.vmi.lt";
    private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";

    /// <summary>
    /// The demo host the module's connectors call.
    /// </summary>
    public static readonly string[] Hosts = { "ieka-cr-ws-demo.vmi.lt" };

    private static int _lastCertificateId;
    private static int _lastTrackingNumber;

    /// <summary>
    /// The CONNECT proxy that ends the TLS of the i.EKA hosts with a certificate of this stand-in (written as PEM to
    /// exportCertificate for the service's trust, SSL_CERT_FILE) and hands the requests to the cloud's HTTP port.
    /// </summary>
    public static void StartProxy(int proxyPort, int cloudPort, string exportCertificate)
    {
        var certificate = AuthoritiesSpainCroatia.ConnectProxy.CreateServerCertificate("CN=i.EKA stand-in", exportCertificate, Hosts);
        AuthoritiesSpainCroatia.ConnectProxy.Start(proxyPort, cloudPort, certificate);
    }

    public static void Map(WebApplication app, CloudState state)
    {
        app.MapPost("/services/v1/cashRegisterDataManagementSMWs", async (HttpRequest request) =>
            _Envelope(await _Request(request), SmNamespace, body => body.LocalName switch
            {
                "RegisterSecurityModuleCertificateRequest" => _RegisterCertificate(state, body, false),
                "UpdateSecurityModuleCertificateRequest" => _RegisterCertificate(state, body, true),
                "GetSettingsCryptogramRequest" => _GetSettingsCryptogram(state, body),
                _ => null
            }));

        app.MapPost("/services/v1/uploaderWs", async (HttpRequest request) =>
            _Envelope(await _Request(request), UploaderNamespace, body => body.LocalName switch
            {
                "SubmitFiscalDayRequest" => _Submit(state, body, "SubmitFiscalDayResponse", "fiscalDayDocument"),
                "SubmitDocumentsRequest" => _Submit(state, body, "SubmitDocumentsResponse", "packageDocuments"),
                "CheckStateRequest" => _CheckState(state, body),
                _ => null
            }));
    }

    private static async Task<XmlElement> _Request(HttpRequest request)
    {
        var document = new XmlDocument();
        document.LoadXml(await new StreamReader(request.Body).ReadToEndAsync());
        return document.GetElementsByTagName("Body", Soap).OfType<XmlElement>().FirstOrDefault()?.ChildNodes.OfType<XmlElement>().FirstOrDefault();
    }

    private static IResult _Envelope(XmlElement body, string serviceNamespace, Func<XmlElement, string> handle)
    {
        var answer = body == null || body.NamespaceURI != serviceNamespace ? null : handle(body);
        var status = answer == null ? 500 : 200;
        answer ??= $"<s:Fault><faultcode>s:Client</faultcode><faultstring>Operation '{body?.LocalName}' not offered.</faultstring></s:Fault>";
        return Results.Text($"<s:Envelope xmlns:s=\"{Soap}\"><s:Body>{answer}</s:Body></s:Envelope>", "text/xml; charset=utf-8", Encoding.UTF8, status);
    }

    #region Cash register data management (security module)

    private static string _RegisterCertificate(CloudState state, XmlElement request, bool update)
    {
        var element = update ? "UpdateSecurityModuleCertificateResponse" : "RegisterSecurityModuleCertificateResponse";
        return _WithCashRegister(state, request, element, registration =>
        {
            if (update != registration.IekaCertificates.Count > 0)
            {
                return _SmError(element, update ? "SM_NOT_REGISTERED" : "SM_ALREADY_REGISTERED",
                    update ? "Saugos modulio sertifikatas neužregistruotas." : "Saugos modulio sertifikatas jau užregistruotas.",
                    update ? "No security module certificate is registered; register it first." : "A security module certificate is registered already; update it.");
            }

            X509Certificate2 certificate;
            try
            {
                var text = _Bytes(request, "securityModuleCertificate");
                certificate = Encoding.ASCII.GetString(text).Contains("-----BEGIN") ? X509Certificate2.CreateFromPem(Encoding.ASCII.GetString(text)) : X509CertificateLoader.LoadCertificate(text);
            }
            catch (Exception e) when (e is CryptographicException or FormatException or ArgumentException)
            {
                return _SmError(element, "SM_CERT_INVALID", "Netinkamas saugos modulio sertifikatas.", $"The security module certificate cannot be read: {e.Message}");
            }

            if (!registration.SecurityModuleCertificates.Contains(certificate.SerialNumber))
            {
                return _SmError(element, "SM_CERT_UNKNOWN", "Sertifikatas neišduotas šiam kasos aparatui.", $"Certificate {certificate.SerialNumber} was not issued for cash register {registration.CashRegisterRegistrationNo}.");
            }

            var settings = _Child(request, "securityModuleSettings");
            var values = new List<byte[]>();
            foreach (var (value, signature) in new[] { ("symmetricKeyReceiptDocuments", "symmetricKeyReceiptDocumentsSignature"), ("symmetricKeyFiscalPreOrderDocument", "symmetricKeyFiscalPreOrderDocumentSignature") }
                         .Select(p => (_Bytes(request, p.Item1), _Bytes(request, p.Item2))).Append((_Bytes(settings, "settings"), _Bytes(settings, "settingsSignature"))))
            {
                if (!_Verifies(certificate, value, signature))
                {
                    return _SmError(element, "SM_SIGNATURE_INVALID", "Saugos modulio parašas netinkamas.", "A value the security module sent does not verify with its certificate.");
                }

                try
                {
                    using var key = state.CertificateAuthority.DataSigning.GetRSAPrivateKey();
                    values.Add(key.Decrypt(value, RSAEncryptionPadding.OaepSHA256));
                }
                catch (CryptographicException)
                {
                    return _SmError(element, "SM_DATA_INVALID", "Saugos modulio duomenys neiššifruojami.", "A value the security module sent is not encrypted for i.EKA.");
                }
            }

            // the module's settings: identification, registration and serial number, then the cash register's number and id
            string cashRegisterNo, cashRegisterId;
            try
            {
                var reader = new AsnReader(values[2], AsnEncodingRules.DER).ReadSequence();
                reader.ReadCharacterString(UniversalTagNumber.UTF8String);
                reader.ReadInteger();
                reader.ReadCharacterString(UniversalTagNumber.UTF8String);
                (cashRegisterNo, cashRegisterId) = (reader.ReadCharacterString(UniversalTagNumber.UTF8String), reader.ReadCharacterString(UniversalTagNumber.UTF8String));
            }
            catch (AsnContentException)
            {
                return _SmError(element, "SM_DATA_INVALID", "Saugos modulio nustatymai netinkami.", "The security module's settings cannot be read.");
            }

            if (cashRegisterNo != registration.CashRegisterRegistrationNo || cashRegisterId != registration.CashRegisterRegistrationID)
            {
                return _SmError(element, "SM_SETTINGS_INVALID", "Saugos modulis nustatytas kitam kasos aparatui.", $"The security module is set for cash register {cashRegisterNo} (id {cashRegisterId}).");
            }

            var registered = new IekaCertificate
            {
                CertificateId = Interlocked.Increment(ref _lastCertificateId).ToString("D6"), Certificate = certificate, ReceiptKey = values[0], LastUpdate = DateTime.Now
            };
            registration.IekaCertificates.Add(registered);
            return $"<{element} xmlns=\"{SmNamespace}\"><status>OK</status><certID>{registered.CertificateId}</certID>{_Cryptogram(state, registration, registered)}</{element}>";
        });
    }

    private static string _GetSettingsCryptogram(CloudState state, XmlElement request) => _WithCashRegister(state, request, "GetSettingsCryptogramResponse", registration =>
    {
        var current = registration.IekaCertificates.LastOrDefault();
        return current == null
            ? _SmError("GetSettingsCryptogramResponse", "SM_NOT_REGISTERED", "Saugos modulio sertifikatas neužregistruotas.", "No security module certificate is registered.")
            : $"<GetSettingsCryptogramResponse xmlns=\"{SmNamespace}\"><status>OK</status>{_Cryptogram(state, registration, current)}</GetSettingsCryptogramResponse>";
    });

    /// <summary>
    /// The settings cryptogram of the cash register management service (with the time of the certificate's
    /// registration as its last update).
    /// </summary>
    private static string _Cryptogram(CloudState state, LithuaniaRegistration registration, IekaCertificate certificate)
    {
        var (cryptogram, signature) = _SettingsCryptogram(state, registration, certificate);
        return $"<settingsCryptogram><lastUpdate>{certificate.LastUpdate.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture)}</lastUpdate>" +
               $"<settingsCryptogram>{cryptogram}</settingsCryptogram><settingsCryptogramSignature>{signature}</settingsCryptogramSignature></settingsCryptogram>";
    }

    /// <summary>
    /// i.EKA's settings for the module (DER), encrypted with the module's certified key (RSA-OAEP SHA-256) and signed with
    /// the data signing key (RSA SHA-256 PKCS#1 over the cryptogram); both base64.
    /// </summary>
    private static (string Cryptogram, string Signature) _SettingsCryptogram(CloudState state, LithuaniaRegistration registration, IekaCertificate certificate)
    {
        var writer = new AsnWriter(AsnEncodingRules.DER);
        using (writer.PushSequence())
        {
            writer.WriteCharacterString(UniversalTagNumber.UTF8String, registration.CashRegisterRegistrationNo);
            writer.WriteInteger(registration.OfflineDuration);
            writer.WriteInteger(registration.OfflineFiscalMaxQuantity);
            writer.WriteInteger(registration.OfflineNonFiscalMaxQuantity);
            writer.WriteInteger(registration.OfflineZMaxQuantity);
        }

        byte[] cryptogram;
        using (var key = certificate.Certificate.GetRSAPublicKey())
        {
            cryptogram = key.Encrypt(writer.Encode(), RSAEncryptionPadding.OaepSHA256);
        }

        using var signer = state.CertificateAuthority.DataSigning.GetRSAPrivateKey();
        return (Convert.ToBase64String(cryptogram), Convert.ToBase64String(signer.SignData(cryptogram, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)));
    }

    private static string _WithCashRegister(CloudState state, XmlElement request, string element, Func<LithuaniaRegistration, string> action)
    {
        string number = _Text(request, "cashRegisterRegistrationNo"), id = _Text(request, "cashRegisterRegistrationID");
        var terminal = state.Terminals.Values.FirstOrDefault(t => t.Lithuania?.CashRegisterRegistrationNo == number);
        if (terminal == null || terminal.Lithuania.CashRegisterRegistrationID != id)
        {
            return _SmError(element, "CR_NOT_FOUND", "Kasos aparatas nerastas.", $"Cash register {number} (id {id}) is not registered.");
        }

        lock (terminal)
        {
            return action(terminal.Lithuania);
        }
    }

    private static string _SmError(string element, string code, string lt, string en) =>
        $"<{element} xmlns=\"{SmNamespace}\"><status>ERROR</status><error><errorCode>{code}</errorCode><descriptions>" +
        $"<description><locale>LT</locale><errorMessage>{_Escape(lt)}</errorMessage></description><description><locale>EN</locale><errorMessage>{_Escape(en)}</errorMessage></description>" +
        $"</descriptions></error></{element}>";

    #endregion

    #region Uploader

    private static string _Submit(CloudState state, XmlElement request, string element, string documentElement)
    {
        var requestNumber = _Text(request, "requestNumber");
        byte[] content = _Bytes(request, documentElement);
        if (string.IsNullOrEmpty(requestNumber) || content == null)
        {
            return _UploaderAnswer(element, "ERROR", $"<errors>{_Error("REQUEST_INVALID", "ERROR", "Trūksta užklausos numerio arba dokumento.", "The request number or the document is missing.")}</errors>");
        }

        var contentHash = Convert.ToHexString(SHA256.HashData(content));
        var known = state.IekaRequests.GetOrAdd(requestNumber, _ => new IekaRequest { ContentHash = contentHash });
        lock (known)
        {
            if (known.ContentHash != contentHash)
            {
                return _UploaderAnswer(element, "ERROR", $"<errors>{_Error("REQUEST_NUMBER_USED", "ERROR", "Užklausos numeris jau panaudotas.", $"Request number {requestNumber} was used for another upload.")}</errors>");
            }

            // a request sent again is answered as the first time
            if (known.TrackingNumber == null)
            {
                known.TrackingNumber = Interlocked.Increment(ref _lastTrackingNumber).ToString("D10");
                _Process(state, known, content);
            }

            // the cash register reached i.EKA: its module gets the current settings (which renew its offline allowance)
            var registration = state.Terminals.Values.FirstOrDefault(t => t.Lithuania?.CashRegisterRegistrationNo == known.CashRegisterRegistrationNo)?.Lithuania;
            var current = registration?.IekaCertificates.LastOrDefault();
            var cryptogram = "";
            if (current != null)
            {
                var (value, signature) = _SettingsCryptogram(state, registration, current);
                cryptogram = $"<settingsCryptogram><settingsCryptogram>{value}</settingsCryptogram><settingsCryptogramSignature>{signature}</settingsCryptogramSignature></settingsCryptogram>";
            }

            return _UploaderAnswer(element, "OK", $"<trackingNumber>{known.TrackingNumber}</trackingNumber><requestNumber>{_Escape(requestNumber)}</requestNumber>{cryptogram}");
        }
    }

    /// <summary>
    /// Checks the package (or fiscal day document) and each of its documents and keeps them with their states.
    /// </summary>
    private static void _Process(CloudState state, IekaRequest request, byte[] content)
    {
        request.StateDate = DateTime.Now;
        var package = new XmlDocument();
        try
        {
            package.LoadXml(Encoding.UTF8.GetString(content).TrimStart('\uFEFF'));
        }
        catch (XmlException e)
        {
            _Reject(request, "XML_INVALID", "Netinkamas XML.", $"The document is not XML: {e.Message}");
            return;
        }

        var root = package.DocumentElement;
        var header = _Child(root, "packageHeader");
        string number = _Text(header, "cashRegisterRegistrationNo"), certificateId = _Text(header, "certID");
        request.CashRegisterRegistrationNo = number;
        var terminal = state.Terminals.Values.FirstOrDefault(t => t.Lithuania?.CashRegisterRegistrationNo == number);
        if (terminal == null)
        {
            _Reject(request, "CR_NOT_FOUND", "Kasos aparatas nerastas.", $"Cash register {number} is not registered.");
            return;
        }

        lock (terminal)
        {
            var registration = terminal.Lithuania;
            var certificate = registration.IekaCertificates.FirstOrDefault(c => c.CertificateId == certificateId);
            if (certificate == null || _Text(header, "securityModuleRegistrationNo") != registration.SecurityModuleRegistrationNo)
            {
                _Reject(request, "SM_NOT_REGISTERED", "Saugos modulis arba sertifikatas neužregistruotas.", $"Certificate id {certificateId} and security module {_Text(header, "securityModuleRegistrationNo")} are not registered for cash register {number}.");
                return;
            }

            // a fiscal day document holds one document: its header and fiscalDay
            var documents = root.LocalName == "fiscalDayDocument" ? new List<XmlElement> { root } : _Child(root, "documents")?.ChildNodes.OfType<XmlElement>().ToList() ?? new List<XmlElement>();
            foreach (var element in documents)
            {
                request.Documents.Add(_Check(registration, certificate, element));
            }

            var accepted = request.Documents.Count(d => d.State == "OK");
            request.State = accepted == request.Documents.Count && accepted > 0 ? "ACCEPTED" : accepted > 0 ? "PARTIALLY_ACCEPTED" : "REJECTED";
            if (request.State == "REJECTED")
            {
                request.StateErrors.Add(("DOCUMENTS_DECLINED", "Nė vienas dokumentas nepriimtas.", "No document of the request was accepted."));
                request.StateErrors.AddRange(request.Documents.SelectMany(d => d.Errors));
            }
        }
    }

    private static IekaDocument _Check(LithuaniaRegistration registration, IekaCertificate certificate, XmlElement element)
    {
        var header = _Child(element, "documentHeader");
        var kind = element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName != "documentHeader" && e.LocalName != "packageHeader")?.LocalName;
        var document = new IekaDocument
        {
            DocumentNumber = int.TryParse(_Text(header, "documentNumber"), out var documentNumber) ? documentNumber : 0,
            // the chains the module keeps: receipts, fiscal days, non-fiscal documents
            Kind = kind is "receipt" or "fiscalDay" ? kind : "nonFiscal",
            Hash = _Bytes(header, "documentHash")
        };
        var previousHash = _Bytes(header, "previousDocumentHash");
        if (kind == null || document.Hash == null || previousHash == null)
        {
            document.Errors.Add(("DOCUMENT_INVALID", "Trūksta dokumento duomenų.", "The document header, its hashes or its content are missing."));
        }
        else if (!_VerifiesDocument(registration, certificate, header, kind, document))
        {
            document.Errors.Add(("SIGNATURE_INVALID", "Dokumento parašas netinkamas.", $"The signature or code of document {document.DocumentNumber} does not verify with certificate {certificate.CertificateId}."));
        }
        else if (registration.IekaDocuments.TryGetValue(document.DocumentNumber, out var taken) && !taken.Hash.SequenceEqual(document.Hash))
        {
            document.Errors.Add(("DOCUMENT_NUMBER_USED", "Dokumento numeris jau panaudotas.", $"Document number {document.DocumentNumber} was received with another hash."));
        }
        else
        {
            var last = registration.IekaDocuments.Values.Where(d => d.Kind == document.Kind && d.State == "OK" && d.DocumentNumber < document.DocumentNumber).MaxBy(d => d.DocumentNumber);
            // the first document of its kind names its own hash as the previous one
            if (last == null ? !previousHash.SequenceEqual(document.Hash) : !previousHash.SequenceEqual(last.Hash))
            {
                document.Errors.Add(("PREVIOUS_HASH_INVALID", "Netinkama ankstesnio dokumento santrauka.", $"The previous document hash of document {document.DocumentNumber} is not the hash of the last {document.Kind} document."));
            }
        }

        document.State = document.Errors.Count == 0 ? "OK" : "HAD_ERRORS";
        if (document.State == "OK")
        {
            registration.IekaDocuments[document.DocumentNumber] = document;
        }

        return document;
    }

    private static void _Reject(IekaRequest request, string code, string lt, string en)
    {
        request.State = "REJECTED";
        request.StateErrors.Add((code, lt, en));
    }

    private static string _CheckState(CloudState state, XmlElement request)
    {
        var requestNumber = _Text(request, "requestNumber");
        if (requestNumber == null || !state.IekaRequests.TryGetValue(requestNumber, out var known) || known.TrackingNumber == null)
        {
            return _UploaderAnswer("CheckStateResponse", "ERROR", $"<errors>{_Error("REQUEST_NOT_FOUND", "ERROR", "Užklausa nerasta.", $"No request {requestNumber} was received.")}</errors>");
        }

        lock (known)
        {
            var stateErrors = known.StateErrors.Count == 0 ? "" : $"<stateErrors>{string.Concat(known.StateErrors.Select(e => _Error(e.Code, "FATAL", e.Lt, e.En)))}</stateErrors>";
            var statuses = string.Concat(known.Documents.Select(d => $"<documentStatus><documentNumber>{d.DocumentNumber}</documentNumber><documentState>{d.State}</documentState>" +
                                                                     (d.Errors.Count == 0 ? "" : $"<errors>{string.Concat(d.Errors.Select(e => _Error(e.Code, "ERROR", e.Lt, e.En)))}</errors>") + "</documentStatus>"));
            return _UploaderAnswer("CheckStateResponse", "OK", $"<state>{known.State}</state><stateDate>{known.StateDate.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture)}</stateDate>" +
                                                               $"{stateErrors}<documentsStatuses>{statuses}</documentsStatuses>");
        }
    }

    private static string _UploaderAnswer(string element, string status, string content) =>
        $"<{element} xmlns=\"{UploaderNamespace}\"><operationStatus>{status}</operationStatus>{content}</{element}>";

    private static string _Error(string code, string severity, string lt, string en) =>
        $"<error><errorCode>{code}</errorCode><severity>{severity}</severity><detail>{_Escape(en)}</detail><descriptions>" +
        $"<description><description>{_Escape(lt)}</description></description><description><description>{_Escape(en)}</description></description></descriptions></error>";

    #endregion

    /// <summary>
    /// A value the module signed with its key: RSA SHA-256 PKCS#1 over the value.
    /// </summary>
    private static bool _Verifies(X509Certificate2 certificate, byte[] value, byte[] signature)
    {
        using var key = certificate.GetRSAPublicKey();
        return value != null && signature != null && key.VerifyData(value, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    }

    /// <summary>
    /// A document's signature is the module's signature over its info block (DER SEQUENCE: document type, general
    /// number, number, time, cash register registration number, owner VAT id, identification and registration numbers,
    /// document hash, ...), which names the document; a receipt's code is the first 8 bytes of the HMAC-SHA256 with the
    /// receipt key over the info block.
    /// </summary>
    private static bool _VerifiesDocument(LithuaniaRegistration registration, IekaCertificate certificate, XmlElement header, string kind, IekaDocument document)
    {
        var infoBlock = _Bytes(header, "documentInfoBlockCrypto");
        if (infoBlock == null || !_Verifies(certificate.Certificate, infoBlock, _Bytes(header, "documentSignature")))
        {
            return false;
        }

        try
        {
            var reader = new AsnReader(infoBlock, AsnEncodingRules.DER).ReadSequence();
            reader.ReadInteger();
            var generalNumber = (int)reader.ReadInteger();
            reader.ReadInteger();
            reader.ReadInteger();
            var cashRegisterNo = reader.ReadCharacterString(UniversalTagNumber.UTF8String);
            reader.ReadInteger();
            reader.ReadInteger();
            reader.ReadInteger();
            var hash = reader.ReadOctetString();
            var code = _Bytes(header, "documentCode");
            return generalNumber == document.DocumentNumber && cashRegisterNo == registration.CashRegisterRegistrationNo && hash.SequenceEqual(document.Hash)
                   && (kind != "receipt" || code != null && code.SequenceEqual(HMACSHA256.HashData(certificate.ReceiptKey, infoBlock).Take(8)));
        }
        catch (Exception e) when (e is AsnContentException or InvalidCastException or OverflowException)
        {
            return false;
        }
    }

    private static XmlElement _Child(XmlNode parent, string localName) => parent?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == localName);

    private static string _Text(XmlNode parent, string localName) => _Child(parent, localName)?.InnerText.Trim();

    private static byte[] _Bytes(XmlNode parent, string localName)
    {
        var text = _Text(parent, localName);
        try
        {
            return string.IsNullOrEmpty(text) ? null : Convert.FromBase64String(text);
        }
        catch (FormatException)
        {
            return null;
        }
    }

    private static string _Escape(string text) => System.Security.SecurityElement.Escape(text ?? "");
}
