/*
 * Sends one stored TicketBAI invoice XML to the tax authority of the client's Basque fiscal region
 * and interprets the reply. SendData loads the stored document and shapes the body for the region:
 * plain XML for Araba and Gipuzkoa, or a gzip-compressed LROE 240 request with a JSON header for
 * Bizkaia. It posts the body through RestSharp with a client certificate and an optional proxy,
 * and folds transport, HTTP and Bizkaia header errors into a CommunicationsResponse.
 * ProcessResponse parses the raw reply with a region-specific schema and reports, for one
 * document, whether it failed fatally, whether it counts as registered and which TicketBAI
 * identifier applies. RespondToConnectionError builds that identifier locally when no reply
 * arrives, and OrderAndSplitQueue queues documents one per batch in time order.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Implementation.Spain.Bizkaia.Lroe;
using NorleZo.Fiscalisation.Implementation.Spain.Common;
using NorleZo.Fiscalisation.Implementation.Spain.TicketBai;
using NorleZo.Fiscalisation.Implementation.Spain.TicketBai.Bizkaia;
using NorleZo.Fiscalisation.Implementation.Spain.Verifactu;
using Microsoft.Extensions.Logging;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Serialization;


namespace NorleZo.Fiscalisation.Implementation.Spain.TicketBai
{
    /// <summary>
    /// Region-specific TicketBAI transport on top of the Spanish base class. Every branch keys on
    /// Client.FiscalRegion upper-cased, so "Bizkaia" and "BIZKAIA" behave alike, while the property
    /// lookups in SendData use the region string exactly as configured.
    /// </summary>
    internal class AuthorityCommunicationTicketBaiImplementation : AuthorityCommunicationSpainImplementationBase
    {
        #region SendData

        /// <summary>
        /// Certificate provider passed in by the caller and also handed to the base class. SendData
        /// calls it with null to get the TLS client certificate attached to every request.
        /// </summary>
        protected readonly Func<string, X509Certificate2> GetExternalCertificate;

        /// <summary>
        /// Optional proxy settings. When null, the RestClient is built without a proxy.
        /// </summary>
        protected ProxyConfiguration _proxyConfiguration = null;


        public AuthorityCommunicationTicketBaiImplementation(
            SpainFiscalProperties spainFiscalProperties,
            NorleZo.Fiscalisation.Configuration.FiscalClient client,
            ProxyConfiguration proxyConfiguration,
            IAuthorityCommunicationStorage authorityCommunicationStorage,
            Func<string, X509Certificate2> getExternalCertificate,
            Microsoft.Extensions.Logging.ILogger logger)
            : base(spainFiscalProperties, client, authorityCommunicationStorage, getExternalCertificate, logger)
        {
            // Both values are kept here because SendData needs the proxy and the certificate
            // provider when it builds each RestClient.
            _proxyConfiguration = proxyConfiguration;
            GetExternalCertificate = getExternalCertificate;
        }

        /// <summary>
        /// Turns a raw authority reply into one processing status, keyed by the first affected
        /// document. It returns the TicketBAI identifier in Result and flags fatalError and
        /// documentRegistered. When the document being processed is also the current document, a
        /// rejection throws instead of being returned, so the caller's current operation fails
        /// visibly while older queued documents are only marked.
        /// </summary>
        public override AuthorityCommunicationProcessingResult<SpainAuthorityCommunicationResponse, object> ProcessResponse(string rawResponse, Guid currentDocumentIdentifier, IEnumerable<Guid> affectedDocumentIdentifiers)
        {
            // A null list and an empty list both raise ArgumentNullException, because a status
            // always needs a document identifier to key on.
            if (affectedDocumentIdentifiers == null || !affectedDocumentIdentifiers.Any())
            {
                throw new ArgumentNullException(nameof(affectedDocumentIdentifiers));
            }

            // Native ticket bai implementation can only ever report one document identifier
            Guid documentIdentifier = affectedDocumentIdentifiers.First();
            // These defaults stand when the reply matches no handled state. For example, a Bizkaia
            // EstadoRegistro other than Correcto, AceptadoConErrores or Incorrecto returns not
            // fatal, not registered, with an empty identifier.
            bool fatalError = false;
            bool documentRegistered = false;
            // The throw on failure happens only for the document that triggered this call. Any
            // other queued document gets a status entry instead.
            bool currentDocumentOnFatalErrorThrowException = currentDocumentIdentifier == documentIdentifier;
            string ticketBaiIdentifier = String.Empty;

            // Bizkaia answers with an LROE 240 response envelope. The other regions answer with a
            // TicketBaiResponse.
            if (Client.FiscalRegion.ToUpper() == "BIZKAIA")
            {
                // Mirrors the LROE 240 request type that _GetFiscalRegionTransferContent builds
                // for Bizkaia.
                XmlSerializer respSerializer = new XmlSerializer(typeof(LROEPJ240FacturasEmitidasConSGAltaRespuesta));
                using (StringReader sr = new StringReader(rawResponse))
                {
                    LROEPJ240FacturasEmitidasConSGAltaRespuesta result = null;

                    try
                    {
                        // A reply that does not fit the LROE schema, such as a plain-text error
                        // body, makes Deserialize throw. That case is handled in the catch below.
                        result = ((LROEPJ240FacturasEmitidasConSGAltaRespuesta)respSerializer.Deserialize(sr));
                    }
                    catch (Exception ex)
                    {
                        // BIZKAIA: at this stage, we should know if the document is accepted
                        return new AuthorityCommunicationProcessingResult<SpainAuthorityCommunicationResponse, object>()
                        {
                            Result = new SpainAuthorityCommunicationResponse()
                            {
                                Result = String.Empty
                            },
                            Reasons = new Dictionary<Guid, AuthorityCommunicationProcessingStatus<object>>()
                                {
                                    { documentIdentifier, new AuthorityCommunicationProcessingStatus<object>(true, false, "") }
                                }
                        };
                    } // catch (Exception ex)

                    // Only the first Registros entry is read, matching the single invoice that
                    // SendData puts into FacturasEmitidas. Accepted-with-errors counts as
                    // registered just like a fully correct record.
                    if (result.Registros[0].SituacionRegistro.EstadoRegistro.In(EstadoRegistroEnum.Correcto, EstadoRegistroEnum.AceptadoConErrores))
                    {
                        fatalError = false;
                        documentRegistered = true;

                        // The Bizkaia reply carries no identifier here, so it is rebuilt from the
                        // request XML kept in storage, which holds the issuer, the date and the
                        // signature.
                        string documentXML = AuthorityCommunicationStorage.GetDocumentContent(documentIdentifier).RawData;

                        TicketBai ticketBai = _GetTicketBaiFromIdentifier(documentXML);

                        // The identifier depends on the stored XML signature value, so it is tied
                        // to the exact document that was sent.
                        string signatureValue = TicketBaiHelpers.ExtractXmlSignatureValue(documentXML);
                        ticketBaiIdentifier = TicketBaiHelpers.GetTicketBaiIdentifier(ticketBai, signatureValue);
                    }
                    else if (result.Registros[0].SituacionRegistro.EstadoRegistro == EstadoRegistroEnum.Incorrecto)
                    {
                        // The message includes the enum name of the state, for example "TicketBai
                        // request failed with state 'Incorrecto'.", and the same text is used for
                        // the exception below.
                        string errorText = $"TicketBai request failed with state '{result.Registros[0].SituacionRegistro.EstadoRegistro}'.";

                        Logger.LogError(errorText);

                        // The reply is only marked fatal and registered when there is reply text.
                        // Both flags are set together so the caller treats the document as
                        // finished rather than retrying it.
                        if (!string.IsNullOrEmpty(rawResponse))
                        {
                            fatalError = true;
                            // because for Bizkaia TBAI, the ticketbai id is actually in the request
                            // (that contains signatures, etc. from a previous TBAI)
                            documentRegistered = true;
                        }

                        // The flags above are lost when this throws. They only reach the caller
                        // for non-current documents.
                        if (currentDocumentOnFatalErrorThrowException)
                        {
                            throw new InvalidOperationException(errorText);
                        }
                    } // else if (result.Registros[0].SituacionRegistro.EstadoRegistro == EstadoRegistroEnum.Incorrecto)
                } // using (StringReader sr = new StringReader(rawResponse))                     
            } // if (Client.FiscalRegion.ToUpper() == "BIZKAIA")
            else // if (Client.FiscalRegion.ToUpper() == "BIZKAIA")
            {
                // Araba and Gipuzkoa share this reply schema, where Salida.Estado "00" means
                // accepted.
                XmlSerializer respSerializer = new XmlSerializer(typeof(TicketBaiResponse));
                StringReader sr = new StringReader(rawResponse);
                // Unlike the Bizkaia branch, a reply that cannot be deserialized is not caught
                // here, so the exception propagates to the caller.
                TicketBaiResponse response = (TicketBaiResponse)respSerializer.Deserialize(sr);

                // The null-conditional chain makes a missing Salida or Estado compare unequal to
                // "00", so such a reply takes the failure path.
                if (response?.Salida?.Estado != "00")
                {
                    // A missing state renders as empty quotes, for example "failed with state
                    // ''.".
                    string errorText = "TicketBai request failed with state '" + response?.Salida?.Estado + "'.";

                    Logger.LogError(errorText);

                    // Sets the same fatal-and-registered pair as the Bizkaia rejection, so the
                    // caller does not resend the document.
                    if (!string.IsNullOrEmpty(rawResponse))
                    {
                        fatalError = true;
                        // in this case, if there is an error, the document will not be registered and will assume same hash
                        documentRegistered = true;
                    }

                    if (currentDocumentOnFatalErrorThrowException)
                    {
                        throw new InvalidOperationException(errorText);
                    }
                } // if (response?.Salida?.Estado != "00")
                else // if (response?.Salida?.Estado != "00")
                {
                    // An accepted state can still carry validation results. Only a non-empty array
                    // is inspected, and a null or empty array falls to the plain success branch.
                    if (response.Salida?.ResultadosValidacion != null && response.Salida != null && response.Salida.ResultadosValidacion?.Length != 0)
                    {
                        // http://consignas.batuz.eus/microsite-consignas/SF_consigna30_web/esp/elementos/Reparacion_de_errores_en_las_comunicaciones_del_proceso_de_alta_de_Facturas_con_TicketBAI.html
                        string errorText = $"TicketBai request failed with validation errors, see below.";

                        // The summary goes to the error log first, and each individual code and
                        // description follows as an information entry in the loop.
                        Logger.LogError(errorText);

                        // Counts the validation results that are treated as real errors.
                        int errors = 0;
                        foreach (var validationResult in response.Salida.ResultadosValidacion)
                        {
                            // Code "008" is logged but not counted, so a reply whose only
                            // validation results are "008" is treated as accepted and takes the
                            // identifier from the reply.
                            if (validationResult.Codigo != "008")
                                errors++;
                            // Every result is logged, including the ones that are not counted.
                            Logger.LogInformation($"TicketBai result: {validationResult.Codigo}:{validationResult.Descripcion}.");
                        }

                        // Any counted error makes the reply fatal even though Estado was "00". For
                        // example, results "008" and "010" give errors = 1 and take this branch.
                        if (errors > 0)
                        {
                            fatalError = true;
                            documentRegistered = true;

                            // As above, this throws only for the current document, and the flags
                            // are then never returned.
                            if (currentDocumentOnFatalErrorThrowException)
                            {
                                throw new InvalidOperationException(errorText);
                            }
                        }
                        else
                        {
                            // All results were "008", so the reply is treated as a normal
                            // acceptance and the authority's identifier is used.
                            ticketBaiIdentifier = response.Salida?.IdentificadorTBAI;
                            fatalError = false;
                            documentRegistered = true;
                        }
                    }
                    else
                    {
                        // Clean acceptance: the identifier comes straight from the reply and not
                        // from the stored XML.
                        ticketBaiIdentifier = response.Salida?.IdentificadorTBAI;
                        fatalError = false;
                        documentRegistered = true;

                        // This early return carries the same values the final return would build.
                        // It only ends the method sooner.
                        return new AuthorityCommunicationProcessingResult<SpainAuthorityCommunicationResponse, object>()
                        {
                            Result = new SpainAuthorityCommunicationResponse()
                            {
                                Result = ticketBaiIdentifier
                            },
                            Reasons = new Dictionary<Guid, AuthorityCommunicationProcessingStatus<object>>()
                                {
                                    { documentIdentifier, new AuthorityCommunicationProcessingStatus<object>(fatalError, documentRegistered, "") }
                                }
                        };
                    }
                } // else if (response?.Salida?.Estado != "00")
            } // else if (Client.FiscalRegion.ToUpper() == "BIZKAIA")

            // Shared exit for every path that did not throw or return early. The identifier is
            // empty unless an accepted branch filled it.
            return new AuthorityCommunicationProcessingResult<SpainAuthorityCommunicationResponse, object>()
            {
                Result = new SpainAuthorityCommunicationResponse()
                {
                    Result = ticketBaiIdentifier
                },
                Reasons = new Dictionary<Guid, AuthorityCommunicationProcessingStatus<object>>()
                    {
                        { documentIdentifier, new AuthorityCommunicationProcessingStatus<object>(fatalError, documentRegistered, "") }
                    }
            };
        }

        /// <summary>
        /// Deserializes stored TicketBAI XML into the TicketBai model. Despite the parameter being
        /// XML content, it is used both for reading reply data and for building request bodies and
        /// headers.
        /// </summary>
        private TicketBai _GetTicketBaiFromIdentifier(string documentXML)
        {
            // Null or empty content raises ArgumentNullException before the serializer is built.
            if (string.IsNullOrEmpty(documentXML))
            {
                throw new ArgumentNullException(nameof(documentXML));
            }

            XmlSerializer respSerializer = new XmlSerializer(typeof(TicketBai));
            using (StringReader sr = new StringReader(documentXML))
            {
                return (TicketBai)respSerializer.Deserialize(sr);
            }
        }

        /// <summary>
        /// Used when the authority could not be reached. It derives the TicketBAI identifier
        /// locally so the document still has one, in the form TBAI-{issuer NIF}-{issue date as
        /// ddMMyy}-{leading signature characters}-{CRC8}.
        /// </summary>
        public override SpainAuthorityCommunicationResponse RespondToConnectionError(IEnumerable<Guid> affectedDocumentIdentifiers)
        {
            // FirstOrDefault yields Guid.Empty for an empty list. The same check also rejects a
            // list whose first entry is Guid.Empty.
            Guid documentIdentifier = affectedDocumentIdentifiers.FirstOrDefault();
            if (documentIdentifier == Guid.Empty) throw new ArgumentException("No document identifiers provided.", nameof(affectedDocumentIdentifiers));

            string documentXmlContent = AuthorityCommunicationStorage.GetDocumentContent(documentIdentifier).RawData;

            TicketBai ticketBai = _GetTicketBaiFromIdentifier(documentXmlContent);
            // The date is formatted as ddMMyy, so an invoice issued 5 March 2024 contributes
            // "050324".
            string fechaExpedicionFactura = TicketBaiHelpers.ExtractFechaExpedicionFactura(ticketBai, "ddMMyy");
            string firmaValor = TicketBaiHelpers.ExtractXmlSignatureValue(documentXmlContent).SubstringChecked(0, 13); // take the first 13 characters of the signature value
            // The trailing dash is part of the text the checksum covers, and the CRC8 is then
            // appended after it.
            string ticketBaiIdentifierSansCrc8 = $"TBAI-{ticketBai.Sujetos.Emisor.NIF}-{fechaExpedicionFactura}-{firmaValor}-";
            // The CRC8 is computed over everything before it, so any change to the NIF, the date
            // or the signature part changes the checksum.
            string ticketBaiIdentifier = ticketBaiIdentifierSansCrc8 + TicketBaiHelpers.Crc8(ticketBaiIdentifierSansCrc8);

            return new SpainAuthorityCommunicationResponse()
            {
                Result = ticketBaiIdentifier
            };
        }

        /// <summary>
        /// Wraps client.Execute so a connection failure can be simulated. When
        /// ConnectionThrowsError is set, no request is sent and a synthetic failed response is
        /// returned instead.
        /// </summary>
        protected IRestResponse ExecuteRestRequest(RestClient client, RestRequest restRequest)
        {
            if (ConnectionThrowsError)
            {
                // ResponseStatus.Error with ContentLength 0 steers SendData into its
                // connection-error branch (StatusCode -1). Status code 0 matches none of the later
                // HTTP checks, so "CONNECTION ERROR" ends up as RawResponse.
                RestResponse response = new RestResponse();
                response.ResponseStatus = ResponseStatus.Error;
                response.StatusCode = 0;
                response.ErrorMessage = "Simulated connection error for testing purposes.";
                response.Content = "CONNECTION ERROR";
                response.ContentLength = 0;
                return response;
            }
            else
            {
                return client.Execute(restRequest);
            }
        }

        /// <summary>
        /// Only the first identifier in documentIdentifiers is sent. Error handling runs in three
        /// stages and each later stage overwrites errorResponse: first a transport or HTTP failure,
        /// then status 5xx, 404 or 400, then a Bizkaia response-code header. errorResponse stays
        /// null only when none of them apply.
        /// </summary>
        public override CommunicationsResponse SendData(DocumentIdentifiersToSend documentIdentifiers, Guid currentDocumentIdentifier, Guid requestIdentifier)
        {
            CommunicationsErrorResponse errorResponse = null;

            // The endpoint comes from per-region properties, and GetUrl picks between test and
            // production by Client.TestClient. The region key is used as configured, not
            // upper-cased.
            string fullUrl = _spainFiscalProperties.FiscalRegionTicketBaiProperties[Client.FiscalRegion].InvoiceUrl.GetUrl(Client.TestClient);

            Logger.LogDebug("Sent ticketbai xml to base url: '" + fullUrl + "'.");

            // A fresh RestClient is built per call, so certificate and proxy changes take effect
            // on the next send.
            var baseUri = new Uri(fullUrl);
            var client = new RestClient(baseUri)
            {
                ClientCertificates = new X509CertificateCollection()
                {
                    GetExternalCertificate(null)
                }
            };

            if (_proxyConfiguration != null)
            {
                client.Proxy = ProxyConfiguration.GetWebProxy(_proxyConfiguration);
            }

            // The body parameter's name "text/xml" is RestSharp's content-type slot for a request
            // body. The Content-Type header added below also sets the type sent.
            RestRequest request = new RestRequest(Method.POST);
            long contentLength;

            // contentLength is filled here because the Bizkaia headers need the length of the gzip
            // bytes, not of the XML.
            request.AddParameter("text/xml",
                _GetFiscalRegionTransferContent(documentIdentifiers.DocumentIdentifiers.First(),
                out contentLength),
                ParameterType.RequestBody);

            // Must match the body shape: XML text for Araba and Gipuzkoa, compressed bytes for
            // Bizkaia.
            request.AddParameter("Content-Type", _GetFiscalRegionContentType(), RestSharp.ParameterType.HttpHeader);
            // Bizkaia needs gzip encoding plus its eus-bizkaia-n3 headers in addition to the body.
            if (Client.FiscalRegion.ToUpper() == "BIZKAIA")
            {
                request.AddParameter("Accept-Encoding", "gzip", RestSharp.ParameterType.HttpHeader);
                request.AddParameter("Content-Encoding", "gzip", RestSharp.ParameterType.HttpHeader);
                // This is the compressed length returned by _GetFiscalRegionTransferContent.
                request.AddParameter("Content-Length", contentLength, RestSharp.ParameterType.HttpHeader);
                request.AddParameter("eus-bizkaia-n3-version", "1.0", RestSharp.ParameterType.HttpHeader);
                request.AddParameter("eus-bizkaia-n3-content-type", "application/xml", RestSharp.ParameterType.HttpHeader);
                // The fiscal year in the LROE header comes from the invoice issue date in the
                // stored XML, formatted as yyyy. If that text is not an integer, the current year
                // is used.
                int ejercicio;
                if (!int.TryParse(TicketBaiHelpers.ExtractFechaExpedicionFactura(_GetTicketBaiFromIdentifier(AuthorityCommunicationStorage.GetDocumentContent(documentIdentifiers.DocumentIdentifiers.First()).RawData), "yyyy"), out ejercicio))
                {
                    ejercicio = DateTimeOffset.Now.Year;
                }
                // This JSON header describes the sender. In test mode, the test NIF and company
                // name from region properties and the fixed surnames below replace the client's
                // real VAT number and name.
                var lroeHeaderMessage = new NorleZo.Fiscalisation.Implementation.Spain.TicketBai.Bizkaia.LroeBizkaia()
                {
                    con = "LROE",
                    apa = "1.1",
                    inte = new Bizkaia.LroeBizkaiaInte()
                    {
                        nif = Client.TestClient ? _spainFiscalProperties.FiscalRegionTicketBaiProperties[Client.FiscalRegion].EmisorNIFTestClient :
                                Client.CompanyIdentification.First(f => f.Type == Configuration.CompanyIdentification.IdentificationType.VatNumber).Identification,
                        nrs = Client.TestClient ? _spainFiscalProperties.FiscalRegionTicketBaiProperties[Client.FiscalRegion].RazonSocialTestClient :
                                Client.CompanyName,// Name
                        ap1 = Client.TestClient ? "FICTICIO" : Client.CompanyName, // Last name
                        ap2 = Client.TestClient ? "ACTIVO" : Client.CompanyName // Last name 2
                    },
                    drs = new Bizkaia.LroeBizkaiaDrs()
                    {
                        mode = "240", // Fixed (old LROE model?)
                        ejer = ejercicio.ToString()
                    }
                };

                // The header object is serialized to JSON with Newtonsoft and sent as a single
                // header value.
                request.AddParameter("eus-bizkaia-n3-data", Newtonsoft.Json.JsonConvert.SerializeObject(lroeHeaderMessage), ParameterType.HttpHeader);
            } // if (Client.FiscalRegion.ToUpper() == "BIZKAIA")

            var restResponse = ExecuteRestRequest(client, request);

            // content may be replaced below by the Bizkaia header text when the body is empty.
            var content = restResponse.Content;

            Logger.LogInformation("Sent ticketbai xml to url: '" + fullUrl + "'.");

            //Handle communication error
            if (!restResponse.IsSuccessful)
            {
                // Distinguishes a failure with no reply body, treated as a connection error with
                // StatusCode -1, from an HTTP error reply, which keeps the real status code.
                if (restResponse.ResponseStatus == ResponseStatus.Error && restResponse.ContentLength == 0)
                {
                    string errorMessage = $"Error transmitting file '{documentIdentifiers}' failed with error message '{restResponse.ErrorMessage}' and http status code '{restResponse.StatusCode}'.";
                    if (restResponse.ErrorException != null)
                    {
                        // The exception is logged when RestSharp captured one. Otherwise only a
                        // warning with the message and status is written.
                        Logger.LogError(restResponse.ErrorException, errorMessage);
                    }
                    else
                    {
                        Logger.LogWarning(errorMessage);
                    }

                    errorResponse = new CommunicationsErrorResponse()
                    {
                        StatusCode = -1,
                        Error = "CONNECTION ERROR",
                        RawResponse = !string.IsNullOrWhiteSpace(restResponse.Content) ? restResponse.Content : restResponse.ErrorMessage //JSON or error message
                    };
                } // if (restResponse.ResponseStatus == ResponseStatus.Error && restResponse.ContentLength == 0)
                else
                {
                    errorResponse = new CommunicationsErrorResponse()
                    {
                        StatusCode = (int)restResponse.StatusCode,
                        Error = $"TicketBai request failed with http status code '{restResponse.StatusCode}' and message '{restResponse.ErrorMessage}'.",
                        RawResponse = !string.IsNullOrWhiteSpace(restResponse.Content) ? restResponse.Content : restResponse.ErrorMessage //JSON or error message
                    };
                } // else if (restResponse.ResponseStatus == ResponseStatus.Error && restResponse.ContentLength == 0)
            } // if (!restResponse.IsSuccessful)

            // Runs even when IsSuccessful was true. For example, a 404 or 503 always produces an
            // error response with the real status code, replacing the one built above.
            if (restResponse.StatusCode >= HttpStatusCode.InternalServerError || restResponse.StatusCode == HttpStatusCode.NotFound || restResponse.StatusCode == HttpStatusCode.BadRequest)
            {
                errorResponse = new CommunicationsErrorResponse()
                {
                    StatusCode = (int)restResponse.StatusCode,
                    Error = $"TicketBai request failed with http status code '{restResponse.StatusCode}' and message '{restResponse.ErrorMessage}'.",
                    RawResponse = !string.IsNullOrWhiteSpace(restResponse.Content) ? restResponse.Content : restResponse.ErrorMessage //JSON or error message
                };
            }

            // Bizkaia reports its own result codes in headers. A non-empty
            // eus-bizkaia-n3-codigo-respuesta becomes the error regardless of the HTTP status.
            if (Client.FiscalRegion.ToUpper() == "BIZKAIA")
            {
                var eusBizkaiaN3CodigoRespuesta = restResponse.Headers.FirstOrDefault(f => f.Name == "eus-bizkaia-n3-codigo-respuesta")?.Value?.ToString();
                if (!String.IsNullOrEmpty(eusBizkaiaN3CodigoRespuesta))
                {
                    // The header is looked up again to get the raw value for the message, next to
                    // the message header.
                    var eusBizkaiaN3CodigoRespuestaValue = restResponse.Headers.FirstOrDefault(f => f.Name == "eus-bizkaia-n3-codigo-respuesta")?.Value;
                    var eusBizkaiaN3MensajeRespuestaValue = restResponse.Headers.FirstOrDefault(f => f.Name == "eus-bizkaia-n3-mensaje-respuesta")?.Value;
                    errorResponse = new CommunicationsErrorResponse()
                    {
                        StatusCode = (int)restResponse.StatusCode,
                        Error = $"TicketBai request failed with http status code '{eusBizkaiaN3CodigoRespuestaValue}' and message '{eusBizkaiaN3MensajeRespuestaValue}'.",
                        RawResponse = !string.IsNullOrWhiteSpace(restResponse.Content) ? restResponse.Content : restResponse.ErrorMessage
                    };
                    // With no body, the header code and message become the content, for example
                    // "{code}: {message}", so ProcessResponse still receives text.
                    if (string.IsNullOrEmpty(content))
                        content = $"{eusBizkaiaN3CodigoRespuestaValue}: {eusBizkaiaN3MensajeRespuestaValue}";
                } // if (!String.IsNullOrEmpty(eusBizkaiaN3CodigoRespuesta))
            } // if (Client.FiscalRegion.ToUpper() == "BIZKAIA")

            // Content and error are returned together. The caller decides whether to process the
            // content or to handle the error.
            return new CommunicationsResponse(content, errorResponse);
        }

        /// <summary>
        /// Builds the request body for the first document and reports its byte length through
        /// contentLength. Araba and Gipuzkoa get the stored XML string unchanged, and Bizkaia gets
        /// gzip bytes of an LROE 240 registration request that embeds the XML. Unknown regions
        /// throw NotImplementedException.
        /// </summary>
        private object _GetFiscalRegionTransferContent(Guid ticketBaiFile, out long contentLength)
        {
            string documentXML = AuthorityCommunicationStorage.GetDocumentContent(ticketBaiFile).RawData;
            // The XML is parsed up front for all regions, so content that fails to deserialize
            // throws here even for the regions that send it unchanged.
            TicketBai ticketBai = _GetTicketBaiFromIdentifier(documentXML);

            switch (Client.FiscalRegion.ToUpper())
            {
                case "ARABA":
                    // The length is counted in UTF-8 bytes, so a character such as "ñ" counts as
                    // two.
                    contentLength = Encoding.UTF8.GetByteCount(documentXML);
                    return documentXML;
                case "GIPUZKOA":
                    contentLength = Encoding.UTF8.GetByteCount(documentXML);
                    return documentXML;
                case "BIZKAIA":
                    // try to extract the year from the ticketBai document
                    int year;
                    // If the extracted text does not parse as an integer, the current year becomes
                    // Ejercicio.
                    if (!int.TryParse(TicketBaiHelpers.ExtractFechaExpedicionFactura(ticketBai, "Y"), out year))
                    {
                        year = DateTimeOffset.Now.Year;
                    }

                    // Declares one issued invoice (operation A00, model 240, chapter 1, subchapter
                    // 1.1) for the obligated taxpayer. The taxpayer is chosen the same way as in
                    // the SendData JSON header, test values or the client's VAT number and name.
                    LROEPJ240FacturasEmitidasConSGAltaPeticion invoiceCreationRequest =
                        new LROEPJ240FacturasEmitidasConSGAltaPeticion()
                        {
                            Cabecera = new Cabecera240Type()
                            {
                                Modelo = Modelo240Enum.Item240,
                                Capitulo = CapituloModelo240Enum.Item1,
                                Subcapitulo = SubcapituloModelo240Enum.Item11,
                                SubcapituloSpecified = true,
                                Operacion = OperacionEnum.A00,
                                Ejercicio = year,
                                Version = IDVersionEnum.Item10,
                                ObligadoTributario = new NIFPersonaType()
                                {
                                    NIF = Client.TestClient ? _spainFiscalProperties.FiscalRegionTicketBaiProperties[Client.FiscalRegion].EmisorNIFTestClient :
                                            Client.CompanyIdentification.First(f => f.Type == Configuration.CompanyIdentification.IdentificationType.VatNumber).Identification,
                                    ApellidosNombreRazonSocial = Client.TestClient ? _spainFiscalProperties.FiscalRegionTicketBaiProperties[Client.FiscalRegion].RazonSocialTestClient :
                                            Client.CompanyName
                                }
                            },
                            FacturasEmitidas = new DetalleEmitidaConSGCodificadoType[]
                            {
                            new DetalleEmitidaConSGCodificadoType()
                            {
                                // The TicketBAI XML is embedded as UTF-8 bytes inside the LROE
                                // request.
                                TicketBai = Encoding.UTF8.GetBytes(AuthorityCommunicationStorage.GetDocumentContent(ticketBaiFile).RawData)
                            }
                            }
                        };

                    XmlSerializer invoiceCreationRequestSerializer = new XmlSerializer(typeof(LROEPJ240FacturasEmitidasConSGAltaPeticion));

                    using (MemoryStream ms = new MemoryStream())
                    {
                        invoiceCreationRequestSerializer.Serialize(ms, invoiceCreationRequest);
                        ms.Seek(0, SeekOrigin.Begin);
                        // The XML is decoded to a string here, but only the stream bytes are
                        // compressed below.
                        string xmlContent = Encoding.UTF8.GetString(ms.ToArray());
                        using (var compressedStream = new MemoryStream())
                        {
                            // leaveOpen keeps compressedStream usable after the gzip stream is
                            // closed, so its bytes can still be read.
                            using (var gzipStream = new GZipStream(compressedStream, CompressionMode.Compress, leaveOpen: true))
                            {
                                // GetBuffer may be longer than the written data, so exactly
                                // ms.Length bytes are passed.
                                gzipStream.Write(ms.GetBuffer(), 0, (int)ms.Length);
                                gzipStream.Flush();
                                // Closing the gzip stream writes the final compressed block and
                                // footer. Reading the bytes before this would give an incomplete
                                // archive.
                                gzipStream.Close();
                                byte[] content = compressedStream.ToArray();
                                // This compressed size is what SendData sends as the
                                // Content-Length header.
                                contentLength = content.Length;
                                return content;
                            }
                        }
                    }
                default:
                    throw new NotImplementedException("Fiscal region '" + Client.FiscalRegion + "' not implemented.");
            }
        }

        /// <summary>
        /// Returns the Content-Type header matching the body shape from
        /// _GetFiscalRegionTransferContent. An unknown region throws the same
        /// NotImplementedException.
        /// </summary>
        private string _GetFiscalRegionContentType()
        {
            switch (Client.FiscalRegion.ToUpper())
            {
                case "ARABA":
                    return "application/xml;charset=UTF-8";
                case "GIPUZKOA":
                    return "application/xml;charset=UTF-8";
                case "BIZKAIA":
                    return "application/octet-stream";
                default:
                    throw new NotImplementedException("Fiscal region '" + Client.FiscalRegion + "' not implemented.");
            }
        }

        /// <summary>
        /// Orders queued documents by their timestamp, oldest first, and wraps each in its own
        /// one-element group, so every document is sent in a separate request. For example, {A at
        /// 10:00, B at 09:00} yields [[B], [A]].
        /// </summary>
        public override IOrderedEnumerable<IOrderedEnumerable<Guid>> OrderAndSplitQueue(IDictionary<Guid, DateTimeOffset> documentList, Guid currentDocumentIdentifier)
        {
            // OrderBy with a constant key is a stable sort. It only changes the type to
            // IOrderedEnumerable and keeps the timestamp order.
            return documentList.OrderBy(x => x.Value)
                .Select(x => new List<Guid>() { x.Key }.OrderBy(a => 0))
                .OrderBy(x => 0);
        }
        #endregion
    }
}
