/*
 * Sends queued Verifactu records to the authority's SOAP service, one document per request, and
 * turns the replies into per-document statuses. OrderAndSplitQueue makes single-document batches
 * in date order. SendData loads the stored XML for a batch, calls the service with a client
 * certificate, and either re-serialises the reply to an XML string or packs the exception into an
 * error. ProcessResponse parses that string again and maps the send status to an identifier or an
 * error list. RespondToConnectionError still derives the identifier from the stored record.
 */
using System.IO;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Spain.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Spain.Verifactu
{
    internal class AuthorityCommunicationVerifactuImplementation : AuthorityCommunicationSpainImplementationBase
    {
        protected string fiscalRegionContentType;

        /// <summary>
        /// SendVerifactuRequest reads this property, not the base one of the same name. A caller
        /// holding a base-typed reference sets the other flag.
        /// </summary>
        internal new bool ConnectionThrowsError { get; set; }
        
        public AuthorityCommunicationVerifactuImplementation(
            SpainFiscalProperties spainFiscalProperties,
            FiscalClient client,
            IAuthorityCommunicationStorage authorityCommunicationStorage,
            Func<string, X509Certificate2> getExternalCertificate,
            ILogger logger)
            :base(spainFiscalProperties, client, authorityCommunicationStorage, getExternalCertificate, logger)
        {
            
        }
        /// <summary>
        /// Only the first affected identifier is handled, which matches the single-document batches
        /// from OrderAndSplitQueue. An empty or null list throws.
        /// </summary>
        public override AuthorityCommunicationProcessingResult<SpainAuthorityCommunicationResponse, object>
            ProcessResponse(string rawResponse, Guid currentDocumentIdentifier,
                IEnumerable<Guid> affectedDocumentIdentifiers)
        {
            if (affectedDocumentIdentifiers == null || !affectedDocumentIdentifiers.Any())
            {
                throw new ArgumentNullException(nameof(affectedDocumentIdentifiers));
            }

            var documentIdentifier = affectedDocumentIdentifiers.First();
            var processedDocumentIsCurrent =  documentIdentifier == currentDocumentIdentifier;

            var identifier = "";
            var processed = false;
            var hasError = false;
            var errorMessages = "";

            // The stored request is parsed again so the identifier can be built from the record
            // itself rather than from the reply.
            var requestContent = AuthorityCommunicationStorage.GetDocumentContent(documentIdentifier)
                .RawData;
            var receipt = VerifactuReceipt.ParseXML(requestContent);
            
            var xmlSerializer =
                new System.Xml.Serialization.XmlSerializer(typeof(global::Verifactu.RegFactuSistemaFacturacionResponse));
            using (var sr = new StringReader(rawResponse))
            {
                var verifactuResponse = (global::Verifactu.RegFactuSistemaFacturacionResponse) xmlSerializer.Deserialize(sr);
                // If EstadoEnvio matches neither branch, the result carries an empty identifier
                // and processed stays false with no error.
                if (verifactuResponse.RespuestaRegFactuSistemaFacturacion.EstadoEnvio == global::Verifactu.EstadoEnvioType.Correcto)
                {
                    //Assume every request is sent individually.
                    identifier = VerifactuHelpers.GetVerifactuIdentifier(receipt);
                    processed = true;
                }
                else if (verifactuResponse.RespuestaRegFactuSistemaFacturacion.EstadoEnvio == global::Verifactu.EstadoEnvioType.Incorrecto ||
                    verifactuResponse.RespuestaRegFactuSistemaFacturacion.EstadoEnvio == global::Verifactu.EstadoEnvioType.ParcialmenteCorrecto)
                {
                    // Each response line becomes "code: description". A code missing from
                    // VerifactuErrorCodes.Errors gets "Unknown Code" as its description. The lines
                    // are joined with newlines.
                    var errors = verifactuResponse.RespuestaRegFactuSistemaFacturacion.RespuestaLinea.Select(x =>
                    {
                        var errorDescription = VerifactuErrorCodes.Errors.ContainsKey(x.CodigoErrorRegistro)
                            ? VerifactuErrorCodes.Errors[x.CodigoErrorRegistro]
                            : "Unknown Code";
                        
                        return $"{x.CodigoErrorRegistro}: {errorDescription}";
                    });
                    errorMessages = string.Join(Environment.NewLine, errors);
                    
                    Logger.LogError(errorMessages);
                    
                    // A partially correct send is treated the same as an incorrect one, so the
                    // single document is marked processed with an error and no identifier.
                    identifier = "";
                    processed = true;
                    hasError = true;
                }

                // Reasons always has exactly one entry, keyed by the first affected document.
                return new AuthorityCommunicationProcessingResult<SpainAuthorityCommunicationResponse, object>()
                {
                    Result = new SpainAuthorityCommunicationResponse()
                    {
                        Result = identifier,
                        Error = errorMessages
                    },
                    Reasons = new Dictionary<Guid, AuthorityCommunicationProcessingStatus<object>>()
                    {
                        { documentIdentifier, new AuthorityCommunicationProcessingStatus<object>(hasError, processed, errorMessages) }
                    }
                };
            }
        }

        /// <summary>
        /// No reply exists here, so the identifier is computed from the stored record alone. The
        /// caller gets it with a null Error even while the service is unreachable.
        /// </summary>
        public override SpainAuthorityCommunicationResponse RespondToConnectionError(IEnumerable<Guid> affectedDocumentIdentifiers)
        {
            if (affectedDocumentIdentifiers == null || !affectedDocumentIdentifiers.Any())
            {
                throw new ArgumentNullException(nameof(affectedDocumentIdentifiers));
            }

            var documentIdentifier = affectedDocumentIdentifiers.First();
            
            var requestContent = AuthorityCommunicationStorage.GetDocumentContent(documentIdentifier)
                .RawData;
            var receipt = VerifactuReceipt.ParseXML(requestContent);
            
            return new SpainAuthorityCommunicationResponse()
            {
                Result = VerifactuHelpers.GetVerifactuIdentifier(receipt),
                Error = null
            };
        }
        
        /// <summary>
        /// This method is virtual, so a subclass can replace the network call. The simulated error
        /// throws before any connection attempt and is then caught in SendData like a real failure.
        /// The async call is blocked on synchronously.
        /// </summary>
        protected virtual global::Verifactu.RegFactuSistemaFacturacionResponse SendVerifactuRequest(
            global::Verifactu.sfPortTypeVerifactuClient client, global::Verifactu.RegFactuSistemaFacturacion verifactuReceipt)
        {
            if (ConnectionThrowsError)
            {
                throw new CommunicationException("Simulated connection error: Unable to connect to Verifactu endpoint.");
            }

            return client.RegFactuSistemaFacturacionAsync(verifactuReceipt)
                .GetAwaiter()
                .GetResult();
        }
        

        public override CommunicationsResponse SendData(DocumentIdentifiersToSend payload, Guid currentDocumentIdentifier, Guid requestIdentifier)
        {
            var rawResponse = "";
            CommunicationsErrorResponse error = null;

            // Configure SOAP binding
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
            binding.Security.Transport.ClientCredentialType = System.ServiceModel.HttpClientCredentialType.Certificate;

            // Create endpoint URL from properties and environment
            var endpoint =
                new EndpointAddress(this._spainFiscalProperties.verifactuProperties.VerifactuSOAPUrl.GetUrl(Client.TestClient));
            
            var verifactuReceipt = GetFiscalRegionTransferContent(payload.DocumentIdentifiers.First());
            var client =
                new global::Verifactu.sfPortTypeVerifactuClient(binding, endpoint);
            // The certificate is requested from the delegate with a null argument.
            client.ClientCredentials.ClientCertificate.Certificate = this.getExternalCertificate(null);
            // The server certificate is accepted if it is in the trusted people store or chains to
            // a trusted root.
            client.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;
            
            try
            {
                // SOAP request doesn't provide http status code
                var response = SendVerifactuRequest(client, verifactuReceipt);

                // The reply is turned back into XML text because the shared pipeline passes the
                // raw string to ProcessResponse, which deserialises it with the same type.
                var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(global::Verifactu.RegFactuSistemaFacturacionResponse));
                using (var sw = new StringWriter())
                {
                    xmlSerializer.Serialize(sw, response);
                    rawResponse = sw.ToString();
                }
            }
            catch (Exception ex)
            {
                // Every exception, including the simulated one, yields status code -1, the full
                // exception text as Error and its message as RawResponse, while rawResponse stays
                // empty.
                error = new CommunicationsErrorResponse()
                {
                    StatusCode = -1,
                    Error = ex.ToString(),
                    RawResponse = ex.Message
                };
            }

            return new CommunicationsResponse(rawResponse, error);
        }
        
        /// <summary>
        /// For example, documents dated 10:00, 09:00 and 11:00 become three single-element batches
        /// in the order 09:00, 10:00, 11:00. The OrderBy on a constant only produces the ordered
        /// types, and because LINQ ordering is stable it keeps that order.
        /// </summary>
        public override IOrderedEnumerable<IOrderedEnumerable<Guid>> OrderAndSplitQueue(IDictionary<Guid, DateTimeOffset> documentList, Guid currentDocumentIdentifier)
        {
            // Verifactu has no document batching
            return documentList.OrderBy(x => x.Value)
                .Select(x => new List<Guid>() { x.Key }.OrderBy(a => 0)).OrderBy(x => 0);
        }
        
        /// <summary>
        /// The stored document content must be Verifactu XML that VerifactuReceipt.ParseXML
        /// accepts. ProcessResponse and RespondToConnectionError parse the same content.
        /// </summary>
        private global::Verifactu.RegFactuSistemaFacturacion GetFiscalRegionTransferContent(Guid documentIdentifier)
        {
            var fileData = AuthorityCommunicationStorage.GetDocumentContent(documentIdentifier)
                .RawData;
            return VerifactuReceipt.ParseXML(fileData);
        }
    }
}
