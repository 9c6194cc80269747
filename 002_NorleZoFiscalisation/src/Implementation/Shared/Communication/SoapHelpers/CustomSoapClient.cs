using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers
{
    /// <summary>
    /// Posts XmlSerializer payloads over plain HTTP inside a SOAP 1.2 envelope, with optional
    /// WS-Security signing and a TLS client certificate. The reply body is deserialized into
    /// TResponse on 2xx and into TFault otherwise.
    /// </summary>
    internal class CustomSoapClient<TRequest, TResponse, TFault>
        where TRequest : class
        where TResponse : class
        where TFault : class
    {
        private const string Soap12EnvelopeNamespace = "http://www.w3.org/2003/05/soap-envelope";
        private const string SoapEnvelopeTemplate =
            "<s:Envelope xmlns:s='{0}'><s:Header/><s:Body>{1}</s:Body></s:Envelope>";

        private const string SoapContentType = "application/soap+xml";
        private const string SoapActionHeader = "SOAPAction";
        private const string XmlNamespaceManagerPrefix = "env";

        private readonly string _endpointUrl;
        private readonly string _soapAction;
        private readonly X509Certificate2 _clientCertificate;

        // Timeout for the full HTTP request (send + receive)
        private readonly TimeSpan? _sendTimeout;
        
        // Optional injected handler (null in production)
        private readonly HttpMessageHandler _customHandler;
        internal CustomSoapClient(
            string endpointUrl,
            string soapAction = null,
            X509Certificate2 clientCertificate = null,
            TimeSpan? sendTimeout = null,
            HttpMessageHandler customHandler = null)
        {
            // The endpoint is the only required argument. The action, certificate, timeout and
            // handler may all stay null.
            _endpointUrl = endpointUrl ?? throw new ArgumentNullException(nameof(endpointUrl));
            _soapAction = soapAction;
            _clientCertificate = clientCertificate;
            _sendTimeout = sendTimeout;
            _customHandler = customHandler;
        }

        /// <summary>
        /// Build up the whole SOAP request string - if requested, add the WSS security header
        /// </summary>
        /// <param name="request"></param>
        /// <param name="addWssSecurityHeader"></param>
        /// <returns></returns>
        internal string CreateRequestString(TRequest request, bool addWssSecurityHeader, X509Certificate2 certToUse = null)
        {
            // The order matters. The body is serialized first, then wrapped, and signing comes
            // last, because the signature covers the Body element of the finished envelope.
            var xmlRequest = SerializeToXml(request);
            xmlRequest = WrapIntoSoap12Envelope(xmlRequest);
            if (addWssSecurityHeader)
            {
                xmlRequest = AddWssSecurityHeader(xmlRequest, certToUse);
            }
            return xmlRequest;
        }

        internal async Task<SoapResult<TResponse, TFault>> SendAsync(
            TRequest request,
            bool addWssSecurityHeader,
            X509Certificate2 certificate = null)
        {
            // A certificate passed per call overrides the one given to the constructor.
            var certToUse = certificate ?? _clientCertificate;

            if (addWssSecurityHeader && certToUse == null)
            {
                throw new ArgumentNullException(nameof(certificate), "Certificate must be provided when WSS security header is requested.");
            }

            var xmlRequest = CreateRequestString(request, addWssSecurityHeader, certToUse);

            // The handler is disposed at the end of this call, so an injected handler cannot be
            // reused after one send.
            using var handler = _customHandler ?? new HttpClientHandler();
            // The certificate is attached only to a HttpClientHandler. An injected handler of any
            // other type gets no client certificate.
            if (handler is HttpClientHandler clientHandler && certToUse != null)
            {
                clientHandler.ClientCertificates.Add(certToUse);
                clientHandler.ClientCertificateOptions = ClientCertificateOption.Manual;
            }

            using var httpClient = new HttpClient(handler);

            // Apply per-request timeout if provided
            if (_sendTimeout.HasValue)
                httpClient.Timeout = _sendTimeout.Value;

            using var content = new StringContent(xmlRequest, Encoding.UTF8, SoapContentType);
            var httpRequest = new HttpRequestMessage(HttpMethod.Post, _endpointUrl) { Content = content };
            if (!string.IsNullOrEmpty(_soapAction))
                httpRequest.Headers.Add(SoapActionHeader, _soapAction);

            // Transport failures and timeouts surface as exceptions, not as a result with a status
            // code.
            var httpResponse = await httpClient.SendAsync(httpRequest);
            // The body is read before the status is checked, so RawXml holds the reply even for
            // errors.
            var responseXml = await httpResponse.Content.ReadAsStringAsync();

            var result = new SoapResult<TResponse, TFault>
            {
                RawXml = responseXml,
                StatusCode = (int)httpResponse.StatusCode,
                RawRequestXml = xmlRequest
            };

            if (httpResponse.IsSuccessStatusCode)
            {
                result.Response = DeserializeFromXml<TResponse>(responseXml);
            }
            else
            {
                // Non-2xx replies are parsed as TFault. If the body is not XML, LoadXml throws
                // instead of returning null.
                result.Fault = DeserializeFromXml<TFault>(responseXml);
            }

            return result;
        }

        /// <summary>
        /// Returns XML which represents an envelope for SOAP
        /// </summary>
        /// <param name="xmlRequest">The request itself (XML representation)</param>
        /// <returns></returns>
        private static string WrapIntoSoap12Envelope(string xmlRequest)
        {
            // The payload is inserted as-is, so it must already be well-formed XML without a
            // declaration.
            return string.Format(SoapEnvelopeTemplate, Soap12EnvelopeNamespace, xmlRequest);
        }

        /// <summary>
        /// Add the WSS header
        /// </summary>
        /// <param name="soapEnvelope"></param>
        /// <param name="certificate"></param>
        /// <returns></returns>
        private static string AddWssSecurityHeader(string soapEnvelope, X509Certificate2 certificate)
        {
            var xmlDoc = new XmlDocument();
            // Whitespace must survive loading, because the digest is computed over the exact body
            // text.
            xmlDoc.PreserveWhitespace = true; // Important for signing
            xmlDoc.LoadXml(soapEnvelope);
            SoapXMLHelper.SignSoapEnvelope(xmlDoc, certificate);

            var xmlWriterSettings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Encoding = Encoding.UTF8
            };

            using var stringWriter = new StringWriter();
            using var xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings);
            xmlDoc.WriteTo(xmlWriter);
            xmlWriter.Flush();
            // The signed document is written back without an XML declaration so it can be posted
            // as the request text.
            return stringWriter.GetStringBuilder().ToString();
        }

        /// <summary>
        /// Serializes the type and returns a string XML response with the encoding given
        /// </summary>
        /// <typeparam name="T">The type to serialize</typeparam>
        /// <param name="obj">The object to serialize</param>
        /// <param name="ns">If you need to use custom namespaces, use this argument to give those namespaces</param>
        /// <returns></returns>
        internal static string SerializeToXml<T>(T obj, XmlSerializerNamespaces ns = null)
        {
            // OmitXmlDeclaration keeps the output embeddable inside the envelope body.
            var xmlSerializer = new XmlSerializer(typeof(T));
            var xmlWriterSettings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Encoding = Encoding.UTF8
            };

            using var stringWriter = new StringWriter();
            using var xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings);
            if (ns != null)
                xmlSerializer.Serialize(xmlWriter, obj, ns);
            else
                xmlSerializer.Serialize(xmlWriter, obj);
            return stringWriter.ToString();
        }

        /// <summary>
        /// Deserializes the XML and returns an object of type T
        /// </summary>
        /// <typeparam name="T">Type of object to return</typeparam>
        /// <param name="xml">XML data to create object from</param>
        /// <returns></returns>
        private static T DeserializeFromXml<T>(string xml) where T : class
        {
            // If the reply has no SOAP 1.2 Body, body is null and the StringReader constructor
            // throws.
            string body = ExtractBodyFromResponse(xml);
            var xmlSerializer = new XmlSerializer(typeof(T));
            using var stringReader = new StringReader(body);
            using var reader = XmlReader.Create(stringReader);
            // If the root element does not match T, this returns null instead of throwing.
            // IsSuccess then reports failure.
            if (xmlSerializer.CanDeserialize(reader))
                return xmlSerializer.Deserialize(reader) as T;
            return null;
        }

        /// <summary>
        /// Extract the body element from a SOAP envelope
        /// </summary>
        /// <param name="soapResponse"></param>
        /// <returns></returns>
        private static string ExtractBodyFromResponse(string soapResponse)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(soapResponse);
            var namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
            namespaceManager.AddNamespace(XmlNamespaceManagerPrefix, Soap12EnvelopeNamespace);
            // Only a Body in the SOAP 1.2 namespace is found. A SOAP 1.1 reply yields null.
            XmlNode bodyNode = xmlDoc.SelectSingleNode("//env:Body", namespaceManager);
            if (bodyNode != null)
            {
                // Return body content, we are performing deserialization of the type on higher level.
                return bodyNode.InnerXml;
            }

            return null;
        }
    }
}
