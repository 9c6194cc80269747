/*
 * Validates, submits and records Spanish VERI*FACTU billing documents for one cash register, and
 * also queries submitted records and checks partner NIFs online. StoreDocument takes the last
 * entry of ReceiptTrail and turns the document into a chained billing record. It serialises that
 * record to XML, sends it through the AuthorityCommunication queue, and then pushes the new
 * record's hash onto ReceiptTrail so the next document chains to it. The constructor must wire
 * AuthorityCommunication and the Verifactu-specific implementation before any call, and
 * StoreDocument also requires an initialized client. SearchVerifactuReceipts and ValidateNif each
 * build their own certificate-authenticated SOAP client per call.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Implementation.Spain;
using NorleZo.Fiscalisation.Implementation.Spain.Common;
using NorleZo.Fiscalisation.Implementation.Spain.Verifactu.NifValidation;
using NorleZo.Fiscalisation.Implementation.Spain.Verifactu.utils;
using NorleZo.Fiscalisation.Implementation.Spain.Verifactu.viewModels;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using ServiceReference1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml.Serialization;
using Verifactu;

namespace NorleZo.Fiscalisation.Implementation.Spain.Verifactu
{
    /// <summary>
    /// Spain-specific fiscal module helper. It relies on the base class for ReceiptTrail,
    /// certificate lookup, client settings and country properties, and adds the Verifactu
    /// submission, validation and query logic.
    /// </summary>
    internal class TrustedFiscalModuleVerifactuHelper : TrustedModuleRegionHelperBase
    {
        /// <summary>
        /// Key passed to GetExternalCertificate so that NIF validation uses its own certificate
        /// rather than the default one looked up with a null key.
        /// </summary>
        private const string nifValidationCertificateKey = "NifValidationCertificate";
        /// <summary>
        /// Compared exactly, case included, with Partner.PartnerClassification to decide whether
        /// the reseller surcharge checks in ValidateDocumentImplementation apply.
        /// </summary>
        private const string resellerClassification = "RESELLER";

        /// <summary>
        /// Storage subfolder name; the constructor passes it to MigrateStorage.
        /// </summary>
        protected override string LocalSubpathName => "verifactu";

        /// <summary>
        /// Base printing fields attached to every fiscal response. GetPrintingFields copies this
        /// dictionary before adding anything, so this shared instance is never changed.
        /// </summary>
        private readonly Dictionary<string, string> printingFields = new()
        {
            { "Np_NoteLong", "Factura verificable en la sede electrónica de la AEAT" },
            { "Np_NoteShort", "VERI*FACTU" },
        };

#pragma warning disable CS8604 // Possible null reference argument.
        /// <summary>
        /// Builds the authority communication for Spain and keeps a reference to the
        /// Verifactu-specific implementation that the creator receives through the callback. It
        /// then migrates existing storage into the "verifactu" subpath.
        /// </summary>
        public TrustedFiscalModuleVerifactuHelper(SpainFiscalProperties spainFiscalProperties, FiscalClient client, ILogger logger, CloudService cloudService, FiscalDataStorageProvider storageProvider, string cloudApiKey, string cloudApiSecret, string clientStoragePath, string uniqueCashRegisterId, Func<string, System.Security.Cryptography.X509Certificates.X509Certificate2> getExternalCertificate)
            : base(spainFiscalProperties, client, logger, cloudService, cloudApiKey, cloudApiSecret, uniqueCashRegisterId, getExternalCertificate, storageProvider, clientStoragePath)
        {
            // Filled in only by the callback below. If the creator does not invoke the callback
            // before returning, MigrateStorage receives null here.
            IAuthorityCommunicationStorage comStorage = null;
            AuthorityCommunication = AuthorityCommunicationCreator.CreateAuthorityCommunication<SpainAuthorityCommunicationResponse>(
                logger: logger, client: Client, storageProvider: storageProvider, clientStoragePath: clientStoragePath,
                cloudApiKey: CloudApiKey, cloudApiSecret: CloudApiSecret, cloudService: CloudService,
                countryImplementationAction: (communicationStorage) =>
                {
                    comStorage = communicationStorage;
                    // Stored on the instance so that SetConnectionErrorSimulation can later reach
                    // this object and toggle its ConnectionThrowsError flag.
                    AcCountrySpecificImplementation = new AuthorityCommunicationVerifactuImplementation(spainFiscalProperties, client, communicationStorage, getExternalCertificate, logger);
                    return AcCountrySpecificImplementation;
                });
            // Runs after the communication object exists, using the storage instance the callback
            // captured.
            MigrateStorage(storageProvider.FiscalModuleEnvironment, comStorage, clientStoragePath, LocalSubpathName);
        }
#pragma warning restore CS8604 // Possible null reference argument.
        /// <summary>
        /// Empty response for documents that are not sent to the authority. The number is zero,
        /// there is no signature, QR code or tax positions, and only the printing fields are
        /// filled.
        /// </summary>
        public override FiscalResponse GetFiscalResponse()
        {
            return FiscalResponseSpain.GetFiscalResponseSpain(fiscalisationDocumentNumber: 0, taxPositions: null, fiscalDocumentStartTime: 0, signature: "", UniqueCashRegisterId, printMessage: string.Empty, GetPrintingFields(), errorDescription: string.Empty, qrCode: string.Empty);
        }

        /// <summary>
        /// Response for a submitted document: the authority's answer is passed as the signature and
        /// the verification URL as the QR code.
        /// </summary>
        public override FiscalResponse GetFiscalResponse(string signature, string qrCode, List<DocumentTaxPosition> taxPositions, string errorDescription)
        {
            return FiscalResponseSpain.GetFiscalResponseSpain(fiscalisationDocumentNumber: 0, taxPositions: taxPositions, fiscalDocumentStartTime: 0, signature: signature, UniqueCashRegisterId, printMessage: string.Empty, GetPrintingFields(), errorDescription: errorDescription, qrCode: qrCode);
        }

        /// <summary>
        /// Submits one fiscal document and returns its response. Any failure throws, and
        /// ReceiptTrail is only extended after a non-empty, error-free authority answer, so a
        /// failed document never becomes the chaining predecessor of the next one.
        /// </summary>
        public override FiscalResponse StoreDocument(Document document, FiscalClientStatus fiscalClientStatus)
        {
            var countryProperties = this.CountryProperties as SpainFiscalProperties;

            // Checked before the document type, so even non-fiscal documents are rejected while
            // the client is not initialized.
            if (fiscalClientStatus.State != FiscalClientState.Initialized)
            {
                throw new InvalidOperationException("System must be initialized first.");
            }

            // Only the country's configured fiscal document types go to the authority; every other
            // type gets the empty response from the parameterless GetFiscalResponse.
            if (document.DocumentType.In(CountryProperties.FiscalDocumentTypes.ToArray()))
            {
#pragma warning disable CS8604 // Possible null reference argument.
                // A null key selects the default certificate. The document cannot be signed or
                // sent without it, so a missing certificate stops processing here.
                var exCert = GetExternalCertificate(null);
#pragma warning restore CS8604 // Possible null reference argument.
                if (exCert == null)
                {
                    throw new InvalidOperationException("No valid certificate found (default).");
                }
                // The previous record, if any, whose hash the new record chains to. The parameter
                // accepting it is nullable, so this may be null.
                var lastRecord = ReceiptTrail.FetchLast();
                // Also yields the QR parameters (NIF, series number, issue date, total) that are
                // needed for the verification URL below.
                var verifactuDocument = GenerateVerifactuDocument(document, lastRecord, out var qrValidationParameters);
                string transferData = VerifactuReceipt.CreateXML(verifactuDocument);
                // The authority's answer comes back in Result and a failure text in Error. A
                // separate communication error, if any, arrives in the out parameter.
                var authorityResponse = AuthorityCommunication.EnqueueDocument(document.DocumentGuid, new AuthorityCommunicationTransferData(transferData), out CommunicationsErrorResponse? error);
                string response = authorityResponse.Result;

                // A reported authority error aborts the call before the trail is touched.
                if (!string.IsNullOrEmpty(authorityResponse.Error))
                {
                    throw new System.Data.DataException(authorityResponse.Error);
                }

                if (string.IsNullOrEmpty(response))
                {
                    throw new InvalidOperationException("No answer from verifactu system.");
                }
                // Records this document's book date, number, series and hash (Huella) as the new
                // chain head. The hash comes from the first registration entry read as a
                // RegistroFacturacionAltaType.
                ChainingTrailRecord chainingTrailRecord = new()
                {
                    BookDate = document.BookDate.DateTime,
                    DocumentNumber = document.DocumentNumber,
                    DocumentNumberSeries = document.DocumentNumberSeries,
                    Signature = ((RegistroFacturacionAltaType)verifactuDocument.RegistroFactura.First().Item).Huella
                };
                ReceiptTrail.Push(chainingTrailRecord);

                // Only one document was converted, so the first QR parameter set belongs to it.
                var qrParameters = qrValidationParameters.FirstOrDefault();
                // The base URL comes from the test or production setting, chosen by
                // Client.TestClient, and is completed with the document's NIF, series number,
                // issue date and total.
                string url = QR.GetVerificationUrl(countryProperties.verifactuProperties.QrCodeUrl.GetUrl(this.Client.TestClient), qrParameters.Nif, qrParameters.NumSerie, qrParameters.FechaExpeditionFactura, qrParameters.ImporteTotal);

                // At this point authorityResponse.Error is empty, because a non-empty error threw
                // above. The error description is therefore the communication error's text when
                // present, otherwise that empty value.
                return this.GetFiscalResponse(response, url, document.TaxPositions, error?.Error ?? authorityResponse.Error);
            }
            else
            {
                return GetFiscalResponse();
            }
        }

        /// <summary>
        /// Collects every Verifactu rule violation instead of stopping at the first one. Only
        /// BillFiscal and BillFiscalClosing are checked; any other type returns an empty list.
        /// reprintDocument and reprintType are not read here.
        /// </summary>
        public override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            var validationErrors = new List<DocumentValidationError>();

            if (document.DocumentType.In(DocumentType.BillFiscal, DocumentType.BillFiscalClosing))
            {
                if (string.IsNullOrEmpty(document.FiscalClient.CompanyName) || string.IsNullOrEmpty(document.FiscalClient.CompanyTaxNumber))
                {
                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "Fiscal client company name and company tax number have to be set."));
                }

                // Documents created before the fixed cutoff date are rejected.
                if (document.CreateDate < new DateTime(2024, 7, 1))
                {
                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "Document was created before 01.07.2024."));
                }

                // Allows only printable ASCII from space to tilde. For example, a series such as
                // "AÑO1" fails because 'Ñ' lies above '~', and a tab fails because it lies below '
                // '.
                if ((!string.IsNullOrEmpty(document.DocumentNumberSeries) && document.DocumentNumberSeries.Any(c => c < ' ' || c > '~')) ||
                    (!string.IsNullOrEmpty(document.DocumentNumber) && document.DocumentNumber.Any(c => c < ' ' || c > '~')))
                {
                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "The document fields DocumentNumberSeries or DocumentNumber contain invalid characters"));
                }

                // The book date must lie between twenty years ago and one year ahead, both
                // measured from today's date.
                if (document.BookDate < DateTime.Today.AddYears(-20) || document.BookDate > DateTime.Today.AddYears(1))
                {
                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "The document BookDate for Verifactu invalid."));
                }

                // Series is mandatory; when present it may have at most 20 characters, so a
                // 21-character series fails the else branch.
                if (string.IsNullOrEmpty(document.DocumentNumberSeries))
                {
                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "Property 'DocumentNumberSeries' is missing. If 'Spain' is set as fiscalCountry, property 'DocumentNumberSeries' must be set."));
                }
                else if (document.DocumentNumberSeries.Length > 20)
                {
                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "Document series must not exceed 20 characters."));
                }

                // A document with only non-item, non-booking positions (or none at all) is
                // rejected.
                if (!document.GetItemAndBookingPositions().Any())
                {
                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "At least one item or booking position must be sent."));
                }

                // A referenced document must be fully identified by number, series and a book date
                // that is not DateTimeOffset.MinValue.
                if (document.DocumentReference != null)
                {
                    if (string.IsNullOrEmpty(document.DocumentReference.DocumentNumber))
                    {
                        validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "When using document reference, document number must be set."));
                    }
                    if (string.IsNullOrEmpty(document.DocumentReference.DocumentNumberSeries))
                    {
                        validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "When using document reference, document number series must be set."));
                    }
                    if (document.DocumentReference.DocumentBookDate == DateTimeOffset.MinValue)
                    {
                        validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "When using document reference, document book date must be set."));
                    }
                }

                // Customer rules. Without a tax number the partner is treated as foreign and must
                // be identifiable by country, identification type and identification. With a tax
                // number it must be a valid Spanish NIF.
                if (document.Partner != null)
                {
                    if (string.IsNullOrEmpty(document.Partner.Caption))
                    {
                        validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "Partner.Caption must be set."));
                    }
                    // Foreign-customer branch: no Spanish tax number was given.
                    if (string.IsNullOrEmpty(document.Partner.TaxNumber))
                    {
                        if (string.IsNullOrEmpty(document.Partner.CountryCode))
                        {
                            validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "Document partner country code must be set, if partner tax number is not set."));
                        }

                        // The three-letter ISO country code must map to a Verifactu country code;
                        // a null mapping is reported.
                        if (SpainValidationAdditional.GetCountryType2FromIsoAlphaCode3(document.Partner.CountryCode) == null)
                        {
                            validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, $"Document partner country code '{document.Partner.CountryCode}' cannot be converted to verifactu country code."));
                        }
                        // Without a VAT number, an explicit identification type is required.
                        if (!document.Partner.IdentificationType.HasValue && string.IsNullOrEmpty(document.Partner.VatNumber))
                        {
                            validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "Document partner identification type has to be set if tax number and vat number are empty (non national customer)."));
                        }
                        // Without a VAT number, a partner identification value is required.
                        if (string.IsNullOrEmpty(document.Partner.PartnerIdentification) && string.IsNullOrEmpty(document.Partner.VatNumber))
                        {
                            validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "Document partner PartnerIdentification has to be set if tax number and vat number are empty (non national customer)."));
                        }
                        foreach (var position in document.Positions)
                        {
                            if (position is DocumentPositionVatPosition vatPosition)
                            {
                                if (!vatPosition.ItemType.HasValue)
                                {
                                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Position, $"ItemTaxType missing at position with number: '{position.PositionNumber}'.", $"Position Nr: '{position.PositionNumber}'"));
                                }
                            }
                        }

                        // A document that qualifies as a full invoice needs the customer's NIF,
                        // and this branch has none, so it is always an error here.
                        if (VerifactuReceipt.IsEligibleForFullInvoice(document))
                        {
                            validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "In case of a full invoice the partner (customer) NIF (TaxNumber) has to be provided"));
                        }
                    }
                    else
                    {
                        // Length check only; for example, "1234567" (7 characters) fails here
                        // without reaching the check-character test.
                        if (document.Partner.TaxNumber.Length != 9)
                        {
                            validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "Document partner tax number must be a NIF (9 digits)."));
                        }
                        else
                        {
                            // Offline structural check of the nine-character NIF. The online
                            // lookup only runs when this passes.
                            var nifCheck = NifCheck.CreateNifCheck(document.Partner.TaxNumber);
                            if (nifCheck.Valid == false)
                            {
                                validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "Document partner tax number is not a valid spanish NIF."));
                            }
                            else if (this.Client.TestClient == false)
                            {
                                try
                                {
                                    // One-entry request mapping the NIF to the partner's name,
                                    // since the service checks the pair.
                                    var companyNifAndName = new Dictionary<string, string> { { document.Partner.TaxNumber, document.Partner.Caption } };
#pragma warning disable CS8604 // Possible null reference argument.
                                    // Keeps only results for this NIF. If the service returns
                                    // none, no error is added.
                                    var result = this.ValidateNif(companyNifAndName).Where(x => x.Nif == document.Partner.TaxNumber);
#pragma warning restore CS8604 // Possible null reference argument.
                                    // Only an explicit negative answer (Valid false) becomes an
                                    // error.
                                    if (result.Any() && !result.FirstOrDefault().Valid)
                                    {
                                        validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "Partner (customer) NIF is not valid"));
                                    }
                                }
                                catch (Microsoft.Azure.Devices.Common.Exceptions.ServerErrorException ex)
                                {
                                    if (ex.Code == Microsoft.Azure.Devices.Common.Exceptions.ErrorCode.ServerError)
                                    {
                                        validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Warning, DocumentLevel.Document, "NIF validation resulted in an authority serverside error"));
                                    }
                                    else
                                    {
                                        validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "NIF validation resulted in an error"));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Warning, DocumentLevel.Document, "NIF validation resulted in an serverside error:" + ex.InnerException?.Message));
                                }
                            }
                        }
                    }

                    // Every VAT position of a document with a partner must carry an item tax type,
                    // whichever identification branch was taken above.
                    foreach (var position in document.Positions)
                    {
                        if (position is DocumentPositionVatPosition vatPosition)
                        {
                            if (!vatPosition.ItemType.HasValue)
                            {
                                validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Position, $"ItemTaxType missing at position with number: '{position.PositionNumber}'.", $"Position Nr: '{position.PositionNumber}'"));
                            }
                        }
                    }

                    // For resellers, each VAT position whose VatIdentification appears in
                    // SpainValidation.ResellerAdditionalTaxes must carry an additional tax with
                    // exactly the percentage listed there.
                    if (document.Partner.PartnerClassification == resellerClassification)
                    {
                        foreach (var position in document.Positions)
                        {
                            if (position is DocumentPositionVatPosition vatPosition)
                            {
                                if (SpainValidation.ResellerAdditionalTaxes.Keys.Contains(vatPosition.VatIdentification))
                                {
                                    // No additional tax at all is reported separately from a wrong
                                    // or missing percentage in the next branch.
                                    if (vatPosition.AdditionalTax == null)
                                    {
                                        validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, $"If customer is a reseller, the vat rate of {vatPosition.VatPercent}% needs an additional surchage, which is missing"));
                                    }

                                    else if (!vatPosition.AdditionalTax.TaxPercent.HasValue || vatPosition.AdditionalTax.TaxPercent.Value != SpainValidation.ResellerAdditionalTaxes[vatPosition.VatIdentification].TaxPercent)
                                    {
                                        validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, $"If customer is a reseller, the vat rate of {vatPosition.VatPercent}% needs an additional surchage of {SpainValidation.ResellerAdditionalTaxes[vatPosition.VatIdentification].TaxPercent}%"));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without any partner, a document that qualifies as a full invoice is
                    // rejected, since a full invoice requires a customer.
                    if (VerifactuReceipt.IsEligibleForFullInvoice(document))
                    {
                        validationErrors.Add(new DocumentValidationError(NorleZo.Common.Validation.ErrorLevel.Error, DocumentLevel.Document, "A full VERIFACTU invoice needs a customer"));
                    }
                }
            }

            return validationErrors;
        }

        /// <summary>
        /// Queries records already submitted to the authority by building a search request and
        /// calling the SOAP service synchronously. It uses the default external certificate as the
        /// client certificate and throws a wrapped exception on any failure.
        /// </summary>
        public ConsultaFactuSistemaFacturacionResponse SearchVerifactuReceipts(FiscalClient fiscalClient, VerifactuSearchViewModel searchParameters)
        {
            var countryProperties = this.CountryProperties as SpainFiscalProperties;

            // HTTPS transport with client-certificate authentication, as the service requires
            // mutual TLS.
            var myBinding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
            myBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;
            var myEndpoint = new EndpointAddress(countryProperties.verifactuProperties.VerifactuSOAPUrl.GetUrl(Client.TestClient));
            // If FiscalPeriodToEnum yields no value the period falls back to
            // TipoPeriodoType.Item01. Issue dates are written as year-month-day with invariant
            // culture, so the format does not depend on the machine's locale.
            var searchObject = VerifactuReceipt.CreateSearchObject(
                fiscalClient,
                searchParameters.FiscalPeriodToEnum().HasValue ? (TipoPeriodoType)searchParameters.FiscalPeriodToEnum().Value : TipoPeriodoType.Item01,
                searchParameters.FiscalYear,
                searchParameters.IssueDateStart.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                searchParameters.IssueDateEnd.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                searchParameters.FacturaTypeToEnum(),
                searchParameters.Customer(),
                searchParameters.InvoiceNumber,
                searchParameters.ExternalInvoiceNumber,
                searchParameters.LastCreateDate,
                searchParameters.LastNumSeries);

            var client = new sfPortTypeVerifactuClient(myBinding, myEndpoint);
#pragma warning disable CS8604 // Possible null reference argument.
            // Same default certificate as StoreDocument, looked up with a null key.
            var exCert = GetExternalCertificate(null);
#pragma warning restore CS8604 // Possible null reference argument.
            client.ClientCredentials.ClientCertificate.Certificate = exCert;
            // The server certificate is accepted if it is in the trusted people store or if its
            // chain validates.
            client.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;
            try
            {
                // Blocks on the async call because this method is synchronous.
                return client.ConsultaFactuSistemaFacturacionAsync(searchObject).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                throw new Exception("Error while retrieving data", ex); ;
            }
        }

        /// <summary>
        /// Besides the base behaviour, passes the flag to the Verifactu communication
        /// implementation so that its sends fail while simulation is on.
        /// </summary>
        public override void SetConnectionErrorSimulation(bool value)
        {
            base.SetConnectionErrorSimulation(value);
            if (AcCountrySpecificImplementation is AuthorityCommunicationVerifactuImplementation impl)
            {
                impl.ConnectionThrowsError = value;
            }
        }

        /// <summary>
        /// Converts the single document through the list-based FromDocument, chaining to
        /// lastRecord. The QR parameters come back in the same order as the records.
        /// </summary>
        private RegFactuSistemaFacturacion GenerateVerifactuDocument(Document document, ChainingTrailRecord? lastRecord, out IEnumerable<QRValidationParameters> qrValidationParameters)
        {
            return VerifactuReceipt.FromDocument(new List<Document> { document }, lastRecord, out qrValidationParameters);
        }

        /// <summary>
        /// Serialises the record and enqueues it for the document, discarding the authority
        /// response, and returns the XML that was sent.
        /// </summary>
        private string GenerateAndSaveVerifactuReceipt(RegFactuSistemaFacturacion verifactuDocument, Document document)
        {
            string xmlReceipt = VerifactuReceipt.CreateXML(verifactuDocument);
            AuthorityCommunicationTransferData transferData = new(xmlReceipt);
            _ = AuthorityCommunication.EnqueueDocument(document.DocumentGuid, transferData, out CommunicationsErrorResponse? error);
            return xmlReceipt;
        }

        /// <summary>
        /// Checks NIF and name pairs with the authority's NIF service. It returns one result per
        /// NIF the service reports, valid only when the service answers "Identificado".
        /// </summary>
        private IEnumerable<NifValidationResult> ValidateNif(IDictionary<string, string> companyNifAndName)
        {
            var countryProperties = this.CountryProperties as SpainFiscalProperties;

#pragma warning disable CS8604 // Possible null reference argument.
            // Uses the dedicated NIF validation certificate, not the default signing certificate.
            var exCert = GetExternalCertificate(nifValidationCertificateKey);
#pragma warning restore CS8604 // Possible null reference argument.
            if (exCert == null)
            {
                throw new InvalidOperationException("No valid certificate for NIF validation found (NifValidationCertificate).");
            }
            var myBinding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
            myBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;
            // The test or production endpoint is chosen by Client.TestClient.
            var myEndpoint = new EndpointAddress(countryProperties.verifactuProperties.NIFVerificationUrl.GetUrl(Client.TestClient));
            var client = new VNifV2Client(myBinding, myEndpoint);
            client.ClientCredentials.ClientCertificate.Certificate = exCert;
            client.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;
            try
            {
                // Sends one entry per dictionary pair; dictionary keys are unique, so each NIF is
                // sent once.
                var result = client.VNifV2Async(companyNifAndName.Select(kvp => new VNifV2EntContribuyente { Nif = kvp.Key, Nombre = kvp.Value }).ToArray()).GetAwaiter().GetResult();
                // The match is exact and case-sensitive. Any other Resultado text, or a missing
                // one, gives Valid false.
                return result.VNifV2Sal.Select(x => new NifValidationResult { Nif = x.Nif, Result = x.Resultado, Valid = x.Resultado == "Identificado" });
            }
            catch (Exception ex)
            {
                // Recognises the authority's internal-server-error message and rethrows it as
                // ServerErrorException, which ValidateDocumentImplementation turns into a warning
                // instead of an error.
                if (ex.Message.Contains("Codigo[103].Error interno en el servidor"))
                {
                    throw new Microsoft.Azure.Devices.Common.Exceptions.ServerErrorException(Microsoft.Azure.Devices.Common.Exceptions.ErrorCode.ServerError, "Server responded with server error 103");
                }
                throw new Exception("Error validating NIFs", ex);
            }
        }

        /// <summary>
        /// Returns a fresh copy of the base printing fields; test clients also get the
        /// training-document marker, which never leaks into the shared dictionary.
        /// </summary>
        private Dictionary<string, string> GetPrintingFields()
        {
            var printingFields = new Dictionary<string, string>(this.printingFields);
            if (Client.TestClient)
            {
                printingFields["Np_TrainingDocument01"] = "Documento de formación";
            }
            return printingFields;
        }
    }
}
