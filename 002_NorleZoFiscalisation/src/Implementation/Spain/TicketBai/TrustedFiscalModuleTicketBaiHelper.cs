/*
 * Fiscalises Spanish documents under TicketBAI. The constructor builds the authority communication
 * and migrates existing storage into it. StoreDocument then runs in a fixed order: check the
 * client state, skip non-fiscal types, build the invoice chained to the last receipt-trail record,
 * sign it with the default certificate and enqueue it. Only after a non-empty result does it push
 * the new record to the trail, so the next invoice chains to this one.
 * ValidateDocumentImplementation rejects documents that CreateTicketBai could not turn into a
 * valid file. The QR URL and the amount format come from the private helpers at the end.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Implementation.Spain.Common;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Spain.TicketBai
{
    /// <summary>
    /// Spain TicketBAI helper (Araba, Bizkaia, Gipuzkoa). It builds each invoice as a signed TicketBAI file chained
    /// to the previous one, submits it through the authority communication queue and returns a response carrying the
    /// TicketBAI identifier and the QR verification URL.
    /// </summary>
    internal class TrustedFiscalModuleTicketBaiHelper : TrustedModuleRegionHelperBase
    {
        /// <summary>
        /// Subpath name handed to MigrateStorage in the constructor.
        /// </summary>
        protected override string LocalSubpathName => "ticketbai";

        public TrustedFiscalModuleTicketBaiHelper(SpainFiscalProperties spainFiscalProperties, FiscalClient client, ILogger logger, CloudService cloudService, FiscalDataStorageProvider storageProvider, string cloudApiKey, string cloudApiSecret, string clientStoragePath, string uniqueCashRegisterId, Func<string, X509Certificate2> getExternalCertificate)
            : base(spainFiscalProperties, client, logger, cloudService, cloudApiKey, cloudApiSecret, uniqueCashRegisterId, getExternalCertificate, storageProvider, clientStoragePath)
        {
            // Assigned only inside the callback below; MigrateStorage receives whatever it holds
            // once CreateAuthorityCommunication returns, so null if the callback has not run by
            // then.
            IAuthorityCommunicationStorage comStorage = null;
            AuthorityCommunication = AuthorityCommunicationCreator.CreateAuthorityCommunication<SpainAuthorityCommunicationResponse>(
                logger: logger, client: Client, storageProvider: storageProvider, clientStoragePath: clientStoragePath,
                cloudApiKey: CloudApiKey, cloudApiSecret: CloudApiSecret, cloudService: CloudService,
                countryImplementationAction: (communicationStorage) =>
                {
                    comStorage = communicationStorage;
                    // The proxy configuration is null when no cloud service is given.
                    AcCountrySpecificImplementation = new AuthorityCommunicationTicketBaiImplementation(spainFiscalProperties, client, cloudService?.ProxyConfiguration, communicationStorage, getExternalCertificate, logger);
                    return AcCountrySpecificImplementation;
                });
            MigrateStorage(storageProvider.FiscalModuleEnvironment, comStorage, clientStoragePath, LocalSubpathName);
        }

        public override FiscalResponse GetFiscalResponse()
        {
            // Empty response for documents that are not fiscal: no signature, QR code, tax
            // positions or error text.
            return FiscalResponseSpain.GetFiscalResponseSpain(0, null, 0, "", UniqueCashRegisterId, string.Empty, null, string.Empty, string.Empty);
        }

        public override FiscalResponse GetFiscalResponse(string signature, string qrCode, List<DocumentTaxPosition> taxPositions, string errorDescription)
        {
            // In StoreDocument the signature argument carries the TicketBAI identifier returned by
            // the authority.
            return FiscalResponseSpain.GetFiscalResponseSpain(0, taxPositions, 0, signature, UniqueCashRegisterId, string.Empty, null, errorDescription, qrCode);
        }

        public override FiscalResponse StoreDocument(Document document, FiscalClientStatus fiscalClientStatus)
        {
            // Any state other than Initialized aborts before the certificate, the trail or the
            // queue is touched.
            if (fiscalClientStatus.State != FiscalClientState.Initialized)
            {
                throw new InvalidOperationException("System must be initialized first.");
            }

            // Non-fiscal document types are neither sent nor added to the chain.
            if (!document.DocumentType.In(CountryProperties.FiscalDocumentTypes.ToArray()))
            {
                return GetFiscalResponse();
            }

            var certificate = GetExternalCertificate(null) ?? throw new InvalidOperationException("No valid certificate found (default).");

            // FetchLast gives null for the first invoice, which leaves out the chaining block.
            var ticketBai = CreateTicketBai(document, ReceiptTrail.FetchLast());
            // The signature value later pushed to the trail is read from this exact XML string, so
            // the next invoice chains to what was actually sent.
            var ticketBaiXml = SignTicketBai(ticketBai, certificate);
            // Transport problems come back through error rather than as an exception; their text
            // is only passed into the final response.
            var authorityResponse = AuthorityCommunication.EnqueueDocument(document.DocumentGuid, new AuthorityCommunicationTransferData(ticketBaiXml), out CommunicationsErrorResponse? error);

            // An error reported in the response throws before the trail is advanced, so the next
            // invoice still chains to the previous one.
            if (!string.IsNullOrEmpty(authorityResponse?.Error))
            {
                throw new System.Data.DataException(authorityResponse.Error);
            }

            // The result is used as the TicketBAI identifier; it is not recomputed here.
            var ticketBaiIdentifier = authorityResponse?.Result;
            if (string.IsNullOrEmpty(ticketBaiIdentifier))
            {
                throw new InvalidOperationException("No answer from TicketBai system.");
            }

            // The next invoice chains to this one through its number, date and signature value.
            ReceiptTrail.Push(new ChainingTrailRecord()
            {
                BookDate = document.BookDate.DateTime,
                DocumentNumber = document.DocumentNumber,
                DocumentNumberSeries = document.DocumentNumberSeries,
                Signature = TicketBaiHelpers.ExtractXmlSignatureValue(ticketBaiXml)
            });

            // The QR code reuses the series, number and total strings of the unsigned object, so
            // they match the signed file.
            return GetFiscalResponse(ticketBaiIdentifier, GetQrCode(ticketBaiIdentifier, ticketBai), document.TaxPositions, error?.Error ?? string.Empty);
        }

        public override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            var validationErrors = new List<DocumentValidationError>();

            if (document.DocumentType.In(CountryProperties.FiscalDocumentTypes.ToArray()))
            {
                // Number is required and limited to 20 characters: a 21-character number is
                // rejected.
                if (string.IsNullOrEmpty(document.DocumentNumber) || document.DocumentNumber.Length > 20)
                {
                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Header, "Property 'DocumentNumber' must be set and must not exceed 20 characters."));
                }

                // Series is optional; null or empty passes and is then sent as is.
                if (!string.IsNullOrEmpty(document.DocumentNumberSeries) && document.DocumentNumberSeries.Length > 20)
                {
                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Header, "Document series must not exceed 20 characters."));
                }

                // The positions feed both the description and the VAT breakdown; without any, the
                // breakdown would hold no DetalleIVA.
                if (!document.GetItemAndBookingPositions().Any())
                {
                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "At least one item or booking position must be sent."));
                }

                // Test clients are exempt because CreateTicketBai uses the region's test NIF for
                // them; for others, First on the VAT number would throw without this check.
                if (!Client.TestClient && !Client.CompanyIdentification.Any(f => f.Type == CompanyIdentification.IdentificationType.VatNumber))
                {
                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Header, "Fiscal client company VAT number (NIF) has to be set."));
                }

                // The caption becomes the recipient name in GetRecipient.
                if (document.Partner != null && string.IsNullOrEmpty(document.Partner.Caption))
                {
                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Header, "Partner.Caption must be set."));
                }
            }

            return validationErrors;
        }

        private TicketBai CreateTicketBai(Document document, ChainingTrailRecord? lastRecord)
        {
            // Region settings are looked up by the client's fiscal region, for the test identity
            // and, in GetQrCode, the QR base URL.
            var regionProperties = ((SpainFiscalProperties)CountryProperties).FiscalRegionTicketBaiProperties[Client.FiscalRegion];
            // The cast gives null for another configuration type; the license and developer NIF
            // then stay null and are omitted.
            var configuration = Client.FiscalModulImplementationConfiguration as ClientConfigurationSpain;
            // Materialised once, because the list is read twice: for the description and for the
            // VAT groups.
            var positions = document.GetItemAndBookingPositions().ToList();

            // Issue date and time both come from BookDate in the invariant culture, for example
            // "05-03-2024" and "14:07:09". The description is the comma-joined position captions
            // passed through SubstringChecked(0, 250), and the total is the gross amount via
            // Amount.
            var ticketBai = new TicketBai()
            {
                Cabecera = new CabeceraType() { IDVersionTBAI = "1.2" },
                Sujetos = new SujetosType()
                {
                    Emisor = new EmisorType()
                    {
                        // Test clients send the identity the authority's test system knows.
                        NIF = Client.TestClient ? regionProperties.EmisorNIFTestClient : Client.CompanyIdentification.First(f => f.Type == CompanyIdentification.IdentificationType.VatNumber).Identification,
                        ApellidosNombreRazonSocial = Client.TestClient ? regionProperties.RazonSocialTestClient : Client.CompanyName
                    },
                    Destinatarios = document.Partner == null ? null : new[] { GetRecipient(document.Partner) }
                },
                Factura = new FacturaType()
                {
                    CabeceraFactura = new CabeceraFacturaType()
                    {
                        SerieFactura = document.DocumentNumberSeries,
                        NumFactura = document.DocumentNumber,
                        FechaExpedicionFactura = document.BookDate.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture),
                        HoraExpedicionFactura = document.BookDate.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
                        // Without a customer the invoice is a simplified one.
                        FacturaSimplificada = document.Partner == null ? "S" : "N"
                    },
                    DatosFactura = new DatosFacturaType()
                    {
                        DescripcionFactura = string.Join(",", positions.Select(p => p.GetCaption())).SubstringChecked(0, 250),
                        ImporteTotalFactura = Amount(document.GetTotalGrossAmount()),
                        Claves = new[] { new IDClaveType() { ClaveRegimenIvaOpTrascendencia = "01" } }
                    },
                    TipoDesglose = new TipoDesgloseType()
                    {
                        DesgloseFactura = new DesgloseFacturaType()
                        {
                            Sujeta = new SujetaType()
                            {
                                NoExenta = new[]
                                {
                                    new DetalleNoExentaType()
                                    {
                                        // Every position is reported as subject and not exempt
                                        // (S1), grouped by VAT percent. For example, positions
                                        // (21%, net 10, tax 2.10), (21%, net 5, tax 1.05) and
                                        // (10%, net 4, tax 0.40) give two entries in rate order:
                                        // 10.00 with base 4.00 and quota 0.40, then 21.00 with
                                        // base 15.00 and quota 3.15.
                                        TipoNoExenta = "S1",
                                        DesgloseIVA = positions.GroupBy(p => p.VatPercent).OrderBy(g => g.Key).Select(g => new DetalleIVAType()
                                        {
                                            BaseImponible = Amount(g.Sum(p => p.NetValue)),
                                            TipoImpositivo = Amount(g.Key),
                                            CuotaImpuesto = Amount(g.Sum(p => p.TaxValue))
                                        }).ToArray()
                                    }
                                }
                            }
                        }
                    }
                },
                HuellaTBAI = new HuellaTBAIType()
                {
                    // The first invoice of the trail has no predecessor.
                    EncadenamientoFacturaAnterior = lastRecord == null ? null : new EncadenamientoFacturaAnteriorType()
                    {
                        SerieFacturaAnterior = lastRecord.DocumentNumberSeries,
                        NumFacturaAnterior = lastRecord.DocumentNumber,
                        FechaExpedicionFacturaAnterior = lastRecord.BookDate.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture),
                        SignatureValueFirmaFacturaAnterior = lastRecord.Signature.SubstringChecked(0, 100)
                    },
                    Software = new SoftwareFacturacionType()
                    {
                        LicenciaTBAI = configuration?.TicketBaiDevLicense,
                        EntidadDesarrolladora = new EntidadDesarrolladoraType() { NIF = configuration?.SoftwareCompanyNifCode },
                        Nombre = Client.CashRegister.Software.Brand,
                        Version = Client.CashRegister.Software.Version
                    }
                }
            };

            // Returned unsigned; SignTicketBai serializes and signs it afterwards.
            return ticketBai;
        }

        private static IDDestinatarioType GetRecipient(Partner partner)
        {
            var recipient = new IDDestinatarioType() { ApellidosNombreRazonSocial = partner.Caption };
            if (!string.IsNullOrEmpty(partner.TaxNumber))
            {
                // A tax number wins over every other identification and is written as a NIF
                // element.
                recipient.Item = partner.TaxNumber;
            }
            else
            {
                // A customer without a Spanish NIF is named by country and VAT number or other identification.
                var country = SpainValidationAdditional.GetCountryType2FromIsoAlphaCode3(partner.CountryCode);
                // Unknown country codes leave CodigoPaisSpecified false, so no CodigoPais element
                // is written. IDType "02" goes with the VAT number; without one, "06" goes with
                // PartnerIdentification.
                recipient.Item = new IDOtroType()
                {
                    CodigoPais = country ?? default,
                    CodigoPaisSpecified = country.HasValue,
                    IDType = string.IsNullOrEmpty(partner.VatNumber) ? "06" : "02",
                    ID = string.IsNullOrEmpty(partner.VatNumber) ? partner.PartnerIdentification : partner.VatNumber
                };
            }

            return recipient;
        }

        /// <summary>
        /// Serializes the file and adds an enveloped XML signature with the client's certificate.
        /// </summary>
        private static string SignTicketBai(TicketBai ticketBai, X509Certificate2 certificate)
        {
            // Whitespace is kept so that the document that is signed is the one whose text is
            // returned.
            var xmlDocument = new XmlDocument { PreserveWhitespace = true };
            using (var stream = new MemoryStream())
            {
                // Serialized into memory and reloaded as a DOM, since SignedXml works on an
                // XmlDocument.
                new XmlSerializer(typeof(TicketBai)).Serialize(stream, ticketBai);
                stream.Position = 0;
                xmlDocument.Load(stream);
            }

            var signedXml = new SignedXml(xmlDocument) { SigningKey = certificate.GetRSAPrivateKey() };
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
            // An empty URI references the whole document. The enveloped transform drops the
            // signature element from the digest, so appending it afterwards does not invalidate
            // the digest.
            var reference = new Reference { Uri = "", DigestMethod = SignedXml.XmlDsigSHA256Url };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            var keyInfo = new KeyInfo();
            // Embeds the certificate, so the receiver can check the signature without a separate
            // key.
            keyInfo.AddClause(new KeyInfoX509Data(certificate));
            signedXml.KeyInfo = keyInfo;
            signedXml.ComputeSignature();

            // The signature element belongs to another owner document and must be imported before
            // it can be appended as the last child of the TicketBai root.
            xmlDocument.DocumentElement.AppendChild(xmlDocument.ImportNode(signedXml.GetXml(), true));
            // ExtractXmlSignatureValue later reads the SignatureValue from this string for the
            // trail record.
            return xmlDocument.OuterXml;
        }

        /// <summary>
        /// QR URL of the region: id, series, number and total, closed by the CRC-8 of the URL itself.
        /// </summary>
        private string GetQrCode(string ticketBaiIdentifier, TicketBai ticketBai)
        {
            // The base URL depends on the region and on whether the client is a test client.
            var regionProperties = ((SpainFiscalProperties)CountryProperties).FiscalRegionTicketBaiProperties[Client.FiscalRegion];
            // Each value is URL-encoded, so a series like "A B" is sent as "A+B".
            var url = $"{regionProperties.QrCodeUrl.GetUrl(Client.TestClient)}?id={WebUtility.UrlEncode(ticketBaiIdentifier)}" +
                      $"&s={WebUtility.UrlEncode(ticketBai.Factura.CabeceraFactura.SerieFactura)}" +
                      $"&nf={WebUtility.UrlEncode(ticketBai.Factura.CabeceraFactura.NumFactura)}" +
                      $"&i={WebUtility.UrlEncode(ticketBai.Factura.DatosFactura.ImporteTotalFactura)}";
            // The check code covers the whole URL up to, but not including, "&cr=". Crc8 pads it
            // to three digits, so a CRC of 7 becomes "007".
            return url + "&cr=" + TicketBaiHelpers.Crc8(url);
        }

        private static string Amount(decimal value)
        {
            // Two decimals, a point separator and no group separator: 12.1 gives "12.10" and
            // 1234.5 gives "1234.50".
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
