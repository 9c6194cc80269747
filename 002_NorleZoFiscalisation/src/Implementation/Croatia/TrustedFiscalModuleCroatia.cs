/*
 * Fiscalises Croatian receipts. A client counts as initialized only while a certificate exists in
 * the certificate store. InitializeClient downloads that certificate, and StoreDocument refuses to
 * run before then. For each fiscal document type, StoreDocument computes a protective mark and
 * builds a typed invoice request. It serializes and signs that request, sends it over HTTPS
 * authenticated with the same certificate, and turns the returned Jir into a response with tax
 * positions and a QR payload. FiscalClient.TestClient chooses the "test" certificate key and the
 * test endpoint throughout; otherwise the null key and the production endpoint are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.Shared;
using NorleZo.Cloud.Shared.DebugInfoWriter;
using NorleZo.Common;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Croatia.Service;
using NorleZo.Fiscalisation.Implementation.Croatia.Service.Production;
using NorleZo.Fiscalisation.Implementation.Shared.Adria;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Signing.Xml;
using NorleZo.Fiscalisation.SoapExtensions;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Croatia
{
    public sealed class TrustedFiscalModuleCroatia : TrustedFiscalModuleAdriaBase<ClientConfigurationCroatia, CroatianFiscalisationRequiredAttribute, CroatiaFiscalProperties>
    {
        /// <summary>
        /// _SendData uses this endpoint when FiscalClient.TestClient is set and the next one
        /// otherwise.
        /// </summary>
        private readonly string URL_WEBSERVICE_TEST = "https://cistest.apis-it.hr:8449/FiskalizacijaServiceTest";
        private readonly string URL_WEBSERVICE_PROD = "https://cis.porezna-uprava.hr:8449/FiskalizacijaService";

        /// <summary>
        /// The fixed module name is passed to the base class; the cloud and IoT arguments are
        /// optional and forwarded unchanged.
        /// </summary>
        public TrustedFiscalModuleCroatia(FiscalClient client,
                                          ILogger logger,
                                          Action<IFiscalImplementationConfiguration> storeConfiguration,
                                          FiscalDataStorageProvider storageProvider,
                                          CloudService cloudService = null,
                                          string cloudApiKey = "",
                                          string cloudApiSecret = "",
                                          IotService iotService = null) : base(client,
                                                                               logger,
                                                                               "TrustedFiscalModuleCroatia",
                                                                               storeConfiguration,
                                                                               storageProvider,
                                                                               cloudService,
                                                                               cloudApiKey,
                                                                               cloudApiSecret,
                                                                               iotService)
        {
        }

        /// <summary>
        ///     Fiscal client status
        /// </summary>
        /// <returns>Fiscal client status</returns>
        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                // All fields except State come from the base class; State is recomputed on every
                // read, so each access queries the certificate store.
                var fiscalClientStatus = GetCountryUnspecificFiscalClientStatus();
                // Test clients look up the certificate under the "test" key and other clients
                // under a null key, the same keys InitializeClient and StoreDocument use.
                if(CertificateStore.CertificateExists(FiscalClient.TestClient ? "test" : null))
                {
                    fiscalClientStatus.State = FiscalClientState.Initialized;
                }
                else
                {
                    fiscalClientStatus.State = FiscalClientState.NotInitialized;
                }

                return fiscalClientStatus;
            }
        }

        protected override string TestClientCompanyTaxNumber { get => "19147587778"; }

        public override FiscalResponse InitializeClient(Document startDocument)
        {
            // Downloads the certificate under the key FiscalClientStatus checks, replacing any
            // existing one; startDocument is not used and nothing is sent to the service here.
            DownloadExternalCertificate(FiscalClient.TestClient ? "test" : null, overWrite: true);
            return GetEmptyFiscalResponse();
        }

        /// <summary>
        /// Sends each fiscal document (invoice request, signed XML) to the CIS and answers with its JIR, the
        /// protective mark (ZKI) and the QR code; other document types get the empty response.
        /// </summary>
        public override FiscalResponse StoreDocument(Document document)
        {
            // Reading the property triggers the certificate lookup, so a missing certificate stops
            // the call before any network traffic.
            if(FiscalClientStatus.State != FiscalClientState.Initialized)
            {
                throw new InvalidOperationException("System must be initialized first.");
            }

            // Document types outside the country's fiscal list return an empty response without
            // signing or sending anything.
            if(!document.DocumentType.In(CountryProperties.FiscalDocumentTypes.ToArray()))
            {
                return GetEmptyFiscalResponse();
            }

            var certificate = GetExternalCertificate(FiscalClient.TestClient ? "test" : null);
            var companyTaxNumber = _GetClientCompanyTaxNumber();
            var issued = document.BookDate.DateTime;
            var totalAmount = document.GetTotalGrossAmount();
            // The protective mark is computed locally from the tax number, book date, document
            // number, store, terminal, gross total and the certificate, and is also embedded in
            // the request as ZastKod.
            var protectiveMark = GetProtectedMark(companyTaxNumber, issued, document.DocumentNumber, Client.StoreNumber, Client.TerminalNumber, totalAmount, certificate);

            // The positions are computed once and split into three groups: VAT, additional tax and
            // other taxes. Each group becomes one list in the request.
            var vatPositions = CroatiaValidation.GetAllVatPositions(document);
            // The header timestamp uses the current time when the request is built, while
            // DatVrijeme uses the document's book date. Both are formatted as dd.MM.yyyy, a
            // literal T, then HH:mm:ss. An empty tax group becomes null through _OrNull, so no
            // element is emitted for it.
            var invoiceRequest = new RacunZahtjev
            {
                Zaglavlje = new ZaglavljeType { IdPoruke = document.DocumentGuid.ToString(), DatumVrijeme = DateTime.Now.ToString("dd.MM.yyyy'T'HH:mm:ss") },
                Racun = new RacunType
                {
                    Oib = companyTaxNumber,
                    USustPdv = true,
                    DatVrijeme = issued.ToString("dd.MM.yyyy'T'HH:mm:ss"),
                    OznSlijed = OznakaSlijednostiType.N,
                    BrRac = new BrojRacunaType { BrOznRac = document.DocumentNumber, OznPosPr = Client.StoreNumber, OznNapUr = Client.TerminalNumber },
                    Pdv = _OrNull(CroatiaValidation.GetVATTaxes(vatPositions).Select(t => new PorezType { Stopa = _Amount(t.VatPercent), Osnovica = _Amount(t.NetAmount), Iznos = _Amount(t.VatAmount) })),
                    Pnp = _OrNull(CroatiaValidation.GetAdditionalTaxes(vatPositions).Select(t => new PorezType { Stopa = _Amount(t.VatPercent), Osnovica = _Amount(t.NetAmount), Iznos = _Amount(t.VatAmount) })),
                    OstaliPor = _OrNull(CroatiaValidation.GetOtherAdditionalTaxes(vatPositions).Select(t => new PorezOstaloType { Naziv = t.AdditionalTaxTypeIdentification, Stopa = _Amount(t.VatPercent), Osnovica = _Amount(t.NetAmount), Iznos = _Amount(t.VatAmount) })),
                    IznosUkupno = _Amount(totalAmount),
                    NacinPlac = _GetPaymentType(document),
                    OibOper = document.User?.TaxNumber,
                    ZastKod = protectiveMark,
                    NakDost = false
                }
            };

            // Mapping the namespace to an empty prefix makes the serialized elements unprefixed,
            // in the default namespace that the root attribute also declares.
            var xmlns = new XmlSerializerNamespaces();
            xmlns.Add("", "http://www.apis-it.hr/fin/2012/types/f73");
            var invoiceRequestXml = _AddSignature(invoiceRequest, certificate, new XmlRootAttribute(nameof(RacunZahtjev)) { Namespace = "http://www.apis-it.hr/fin/2012/types/f73" }, xmlns);
            // The typed object only gives the WCF call its shape; the inspector replaces its body
            // with invoiceRequestXml, so what is sent is exactly what was signed.
            var invoiceResponse = _SendData(invoiceRequest, invoiceRequestXml, certificate, document);

            // QR code of the receipt: verification URL with JIR, issue time and the total in cents.
            var qrCode = $"https://porezna.gov.hr/rn?jir={invoiceResponse.Jir}&datv={issued:yyyyMMdd_HHmm}&izn={(long)Math.Round(totalAmount * 100)}";

            // The Jir travels in the signature slot of the response; printing fields are not
            // supplied.
            return GetFiscalResponse(invoiceResponse.Jir, protectiveMark, GetTaxPositions(document), qrCode, null);
        }

        /// <summary>
        /// Validation is delegated entirely to CroatiaValidation; the reprint parameters are
        /// ignored.
        /// </summary>
        protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            return CroatiaValidation.ValidateDocument(document);
        }

        /// <summary>
        /// Turns an empty sequence into null so that an XmlSerializer array property produces no
        /// element instead of an empty one; a non-empty sequence is returned as an array.
        /// </summary>
        private static T[] _OrNull<T>(IEnumerable<T> items)
        {
            var array = items.ToArray();
            return array.Length == 0 ? null : array;
        }

        /// <summary>
        /// Two decimals with a dot regardless of the thread culture: 25 gives "25.00" and 3.456
        /// gives "3.46".
        /// </summary>
        private static string _Amount(decimal value)
        {
            return value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One payment kind for the invoice: G cash, K cards, C cheque, T bank transfer, O anything else or mixed.
        /// </summary>
        private static NacinPlacanjaType _GetPaymentType(Document document)
        {
            // A null payment list is treated as empty, which leaves zero distinct kinds and
            // results in O. Credit and EC cards both map to K, so a card-only document stays K
            // after Distinct.
            var paymentTypes = (document.Payments ?? new List<DocumentPayment>()).Select(p => p.PaymentType switch
            {
                PaymentType.Cash => NacinPlacanjaType.G,
                PaymentType.CreditCard or PaymentType.EcCard => NacinPlacanjaType.K,
                PaymentType.Cheque => NacinPlacanjaType.C,
                PaymentType.BankAccount => NacinPlacanjaType.T,
                _ => NacinPlacanjaType.O
            }).Distinct().ToList();

            // Example: two cash payments collapse to {G} and give G; cash plus card gives {G, K}
            // and falls back to O.
            return paymentTypes.Count == 1 ? paymentTypes[0] : NacinPlacanjaType.O;
        }

        /// <summary>
        /// Get empty response
        /// </summary>
        /// <returns>EmptyFiscalResponse</returns>
        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            // Carries no tax positions and empty strings for the text fields, but still includes
            // the cash register id.
            return FiscalResponseCroatia.GetFiscalResponseCroatia(0, null, 0, ",", GetUniqueCashRegisterId(), string.Empty, string.Empty, string.Empty, string.Empty);
        }

        protected override FiscalResponse GetFiscalResponse(string signature,
                                                            string protectiveMark,
                                                            List<DocumentTaxPosition> taxPositions,
                                                            string qrCode,
                                                            Dictionary<string, string> printingFields)
        {
            // printingFields is ignored; the signature argument receives the Jir from
            // StoreDocument.
            return FiscalResponseCroatia.GetFiscalResponseCroatia(0, taxPositions, 0, signature, GetUniqueCashRegisterId(), string.Empty, string.Empty, protectiveMark, qrCode);
        }

        private string _AddSignature(RacunZahtjev invoiceRequest, X509Certificate2 signatureCertificate, XmlRootAttribute xmlRootAttribute, XmlSerializerNamespaces xmlns)
        {
            // This Id must match the reference Uri "#RacunZahtjev" below; if either is changed
            // alone, the reference no longer resolves and signing fails.
            invoiceRequest.Id = "RacunZahtjev";
            // The Signature property is still null here, so the serialized document contains only
            // the header and the invoice, which is what gets digested.
            var xmlDoc = XmlDocumentHelper.GetXmlDocumentFromObject(invoiceRequest, false, xmlns, xmlRootAttribute);

            var signedXml = new System.Security.Cryptography.Xml.SignedXml(xmlDoc);
            // Signs with the certificate's private key, so the downloaded certificate must include
            // one.
            signedXml.SigningKey = signatureCertificate.PrivateKey;
            // RSA with SHA-256 for the signature, and exclusive canonicalization for SignedInfo.
            signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            signedXml.SignedInfo.CanonicalizationMethod = System.Security.Cryptography.Xml.SignedXml.XmlDsigExcC14NTransformUrl;

            var reference = new System.Security.Cryptography.Xml.Reference();
            reference.Uri = "#RacunZahtjev";
            reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
            reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigExcC14NTransform());
            // The enveloped-signature transform removes the Signature element from the digest
            // input. This is required because the signature is later inserted inside the very
            // element it signs.
            reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform());

            signedXml.AddReference(reference);
            var keyInfoData = new System.Security.Cryptography.Xml.KeyInfoX509Data(signatureCertificate);
            // KeyInfo carries both the certificate itself and its issuer name with serial number.
            keyInfoData.AddIssuerSerial(signatureCertificate.IssuerName.Name, signatureCertificate.SerialNumber);

            signedXml.KeyInfo.AddClause(keyInfoData);
            signedXml.ComputeSignature();
            XmlElement signature = signedXml.GetXml();

            // The second argument limits the check to the signature value, so certificate chain
            // validity is not examined here.
            bool valid = signedXml.CheckSignature(signatureCertificate, true); // Verify signature is valid

            if(!valid)
            {
                throw new InvalidOperationException("Signature was not created correctly.");
            }

            // The signature is appended as the last child of the root, after Zaglavlje and Racun,
            // matching Order 2 of the Signature property.
            xmlDoc.GetElementsByTagName(typeof(RacunZahtjev).Name)[0].AppendChild(xmlDoc.ImportNode(signature, true));

            // The body writer inserts this string raw inside the SOAP body, where an XML
            // declaration is not allowed. Only this exact declaration text is removed.
            var outerXml = xmlDoc.OuterXml.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "");

            return outerXml;
        }

        /// <summary>
        /// Returns a response whose Jir is non-empty; any other outcome throws after logging.
        /// </summary>
        private RacunOdgovor _SendData(RacunZahtjev invoiceRequest, string invoiceRequestXml, X509Certificate2 signatureCertificate, Document document)
        {
            if(invoiceRequest == null)
            {
                throw new ArgumentNullException("invoiceRequest");
            }

            var endpointAddress = new EndpointAddress(FiscalClient.TestClient ? URL_WEBSERVICE_TEST : URL_WEBSERVICE_PROD);

            // Transport security with the signing certificate as the TLS client certificate, so
            // one certificate both authenticates the connection and signs the content.
            var wsBinding = new BasicHttpsBinding(BasicHttpsSecurityMode.Transport);
            var fiscal = new FiskalizacijaPortTypeClient(wsBinding, endpointAddress);
            fiscal.ClientCredentials.ClientCertificate.Certificate = signatureCertificate;

            // The delegate returns the already signed string, so every write of the body emits
            // identical text.
            var soapMessageInspector = new CroatiaSoapMessageInspector(new CroatiaBodyWriter(() => invoiceRequestXml));
            fiscal.Endpoint.EndpointBehaviors.Add(new SoapInspectorBehavior(soapMessageInspector));

            RacunOdgovor invoiceResponse = null;
            try
            {
                // WCF serializes invoiceRequest first, and then the inspector swaps that body for
                // the signed XML before sending.
                invoiceResponse = fiscal.racuni(invoiceRequest);

                // An empty Jir means the service rejected the invoice. Each returned error code
                // and message is logged, and then the call throws; the catch below logs that
                // exception again and rethrows it.
                if(string.IsNullOrEmpty(invoiceResponse.Jir))
                {
                    invoiceResponse.Greske?.ToList().ForEach((x) => _logger.LogError($"Error '{x.SifraGreske}:{x.PorukaGreske}' for document with guid '{document.DocumentGuid}'."));
                    _logger.LogError($"Error getting JIR from authorities for document with guid '{document.DocumentGuid}'.");
                    throw new InvalidOperationException($"Error getting JIR from authorities for document with guid '{document.DocumentGuid}'.");
                }
            }
            catch(System.Exception ex)
            {
                _logger.LogError(ex, "Error communicating with web service");
                // A bare rethrow keeps the original exception and stack trace for the caller.
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the exchanged XML is recorded even when
                // the call throws.
                DebugInfoWriter.WriteDebugInfo(document.DocumentGuid.ToString(), soapMessageInspector.LastRequestXml, DebugInfoTypes.DataSentToCountryAuthority);
                DebugInfoWriter.WriteDebugInfo(document.DocumentGuid.ToString(), soapMessageInspector.LastResponseXml, DebugInfoTypes.DataReceivedFromCountryAuthority);
                DebugInfoWriter.ClearDebugInfo(15);
            }

            return invoiceResponse;
        }

        /// <summary>
        /// Rebuilds the positions from the document instead of reusing the ones sent. Entries are
        /// concatenated in the order VAT, additional tax, other taxes, and a missing
        /// VatIdentification becomes 0.
        /// </summary>
        private static List<DocumentTaxPosition> GetTaxPositions(Document document)
        {
            var toValidate = CroatiaValidation.GetAllVatPositions(document);

            var taxPositions = CroatiaValidation.GetVATTaxes(toValidate).Select(t => new DocumentTaxPosition
                                                                                     {
                                                                                         GrossAmount = t.GrossAmount,
                                                                                         NetAmount = t.NetAmount,
                                                                                         VatAmount = t.VatAmount,
                                                                                         VatIdentification = t.VatIdentification ?? 0,
                                                                                         VatLabel = t.VatLabel,
                                                                                         VatPercent1 = t.VatPercent
                                                                                     }).ToList();
            taxPositions.AddRange(CroatiaValidation.GetAdditionalTaxes(toValidate).Select(t => new DocumentTaxPosition
                                                                                                {
                                                                                                    GrossAmount = t.GrossAmount,
                                                                                                    NetAmount = t.NetAmount,
                                                                                                    VatAmount = t.VatAmount,
                                                                                                    VatIdentification = t.VatIdentification ?? 0,
                                                                                                    VatLabel = t.VatLabel,
                                                                                                    VatPercent1 = t.VatPercent
                                                                                                }));
            taxPositions.AddRange(CroatiaValidation.GetOtherAdditionalTaxes(toValidate).Select(t => new DocumentTaxPosition
                                                                                                    {
                                                                                                        GrossAmount = t.GrossAmount,
                                                                                                        NetAmount = t.NetAmount,
                                                                                                        VatAmount = t.VatAmount,
                                                                                                        VatIdentification = t.VatIdentification ?? 0,
                                                                                                        VatLabel = t.VatLabel,
                                                                                                        VatPercent1 = t.VatPercent
                                                                                                    }));

            return taxPositions;
        }
    }
}
