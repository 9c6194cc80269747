/*
 * Supplies the SOAP 1.2 pieces used by the WCF and plain-HTTP clients: a custom binding and a
 * WS-Security signing routine. CreateBinding pairs SOAP 1.2 text encoding without WS-Addressing
 * with an HTTPS transport and applies one timeout everywhere. SignSoapEnvelope changes the given
 * document in place: it tags the Body with a fresh wsu:Id, signs it with the certificate's RSA
 * key, and inserts a Security header holding the certificate token and the signature.
 * CustomSoapClient and SoapWsSecurityInspector call it once the full envelope exists.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers
{
    internal class SoapXMLHelper
    {
        /// <summary>
        /// Creates manually the binding type
        /// </summary>
        public static CustomBinding CreateBinding(double timeoutInSeconds)
        {
            // Create SOAP 1.2 text message encoding element
            var textMessageEncoding = new TextMessageEncodingBindingElement
            {
                MessageVersion = MessageVersion.CreateVersion(EnvelopeVersion.Soap12, AddressingVersion.None),
                WriteEncoding = Encoding.UTF8
            };

            // Create HTTPS transport element
            HttpTransportBindingElement httpTransport;
            // The HTTPS element accepts only https endpoint addresses; cookies are kept and
            // replies may be up to int.MaxValue bytes.
            httpTransport = new HttpsTransportBindingElement
            {
                MaxReceivedMessageSize = int.MaxValue,
                AllowCookies = true
            };

            // Create custom binding
            var binding = new CustomBinding(textMessageEncoding, httpTransport)
            {
                SendTimeout = TimeSpan.FromSeconds(timeoutInSeconds),
                ReceiveTimeout = TimeSpan.FromSeconds(timeoutInSeconds),
                OpenTimeout = TimeSpan.FromSeconds(timeoutInSeconds),
                CloseTimeout = TimeSpan.FromSeconds(timeoutInSeconds)
            };

            // All four timeouts are equal, e.g. 30 gives 30 seconds each for open, send, receive
            // and close.
            return binding;
        }

        /// <summary>
        /// Needs an s:Body in the SOAP 1.2 namespace, or soapBody is null and appending the Id
        /// throws; cert must carry an RSA private key for ComputeSignature to succeed.
        /// </summary>
        public static void SignSoapEnvelope(XmlDocument xmlDoc, X509Certificate2 cert)
        {
            var wsSecuritySecextNamespace =
                "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
            string soapNamespaceUri = "http://www.w3.org/2003/05/soap-envelope";
            string wsuNamespaceUri =
                "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

            // Create namespace manager
            var nsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
            // These prefixes serve only the XPath queries and need not match the prefixes the
            // document uses.
            nsMgr.AddNamespace("s", soapNamespaceUri);
            nsMgr.AddNamespace("wsu", wsuNamespaceUri);

            // Reference the SOAP Body (required for WS-Security signatures)
            XmlElement soapBody = (XmlElement)xmlDoc.SelectSingleNode("//s:Body", nsMgr);
            // A new GUID per call gives every signing its own Body ID, which the Reference below
            // points at with '#'.
            string referenceId = "id-" + Guid.NewGuid().ToString();
            XmlAttribute idAttr = xmlDoc.CreateAttribute("wsu", "Id", wsuNamespaceUri);
            idAttr.Value = referenceId;
            soapBody.Attributes.Append(idAttr);

            // Prepare BinarySecurityToken
            string bstId = "X509-" + Guid.NewGuid().ToString();
            // The certificate's raw DER bytes in Base64 become the token content, so the receiver
            // can take the public key from the message.
            var certBase64 = Convert.ToBase64String(cert.RawData);
            string bstXml = $@"
                    <wsse:BinarySecurityToken
                        xmlns:wsse=""{wsSecuritySecextNamespace}""
                        xmlns:wsu=""{wsuNamespaceUri}""
                        EncodingType=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary""
                        ValueType=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3""
                        wsu:Id=""{bstId}"">{certBase64}</wsse:BinarySecurityToken>";

            // Parsed in its own document and later imported into the header document, as nodes
            // cannot move between XmlDocuments directly.
            XmlDocument bstDoc = new XmlDocument();
            bstDoc.LoadXml(bstXml);
            XmlElement bstElement = bstDoc.DocumentElement;

            // Prepare signature
            SignedXml signedXml = new SignedXmlWithId(xmlDoc);
            signedXml.SigningKey = cert.GetRSAPrivateKey();
            // Exclusive canonicalization keeps the SignedInfo bytes independent of namespace
            // declarations inherited from the envelope.
            signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";

            // Reference the soap body and add a transform
            Reference reference = new Reference("#" + referenceId);
            reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
            // The same exclusive transform is applied to the Body before its SHA-256 digest,
            // keeping the digest stable wherever the Body sits.
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);

            // KeyInfo points at the BinarySecurityToken by its wsu:Id instead of embedding the
            // certificate a second time.
            KeyInfo keyInfo = new KeyInfo();
            //Add clause for referencing the security token
            // IMPORTANT: We are referencing the binary security token
            string sr = $@"
                <wsse:SecurityTokenReference xmlns:wsse=""{wsSecuritySecextNamespace}"" xmlns:wsu=""{wsuNamespaceUri}"" wsu:Id=""STR-{Guid.NewGuid()}"">
                    <wsse:Reference URI=""#{bstId}"" ValueType=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3""/>
                </wsse:SecurityTokenReference>";

            XmlDocument strDoc = new XmlDocument();
            strDoc.LoadXml(sr);
            keyInfo.AddClause(new KeyInfoNode(strDoc.DocumentElement));
            signedXml.KeyInfo = keyInfo;
            // Only the Body is referenced, so inserting the Security header after signing leaves
            // the digest valid.
            signedXml.ComputeSignature();

            // Read signature XML
            XmlElement xmlDigitalSignature = signedXml.GetXml();

            // Generate the WS-Security header
            XmlDocument wsSecurity = new XmlDocument();
            // mustUnderstand="1" in the SOAP 1.2 namespace requires the receiver to process this
            // header.
            wsSecurity.LoadXml($@"
                <wsse:Security xmlns:wsse=""{wsSecuritySecextNamespace}"" xmlns:wsu=""{wsuNamespaceUri}"" env:mustUnderstand=""1"" xmlns:env=""{soapNamespaceUri}""></wsse:Security>");
            XmlElement securityElem = wsSecurity.DocumentElement;

            securityElem.AppendChild(wsSecurity.ImportNode(bstElement, true));
            securityElem.AppendChild(wsSecurity.ImportNode(xmlDigitalSignature, true));

            // Insert the Security header into SOAP Header
            XmlElement soapHeader = (XmlElement)xmlDoc.SelectSingleNode("//s:Header", nsMgr);
            // An envelope lacking a Header gets one created as the root's first child, ahead of
            // Body.
            if (soapHeader == null)
            {
                soapHeader = xmlDoc.CreateElement("s", "Header", soapNamespaceUri);
                xmlDoc.DocumentElement.InsertBefore(soapHeader, xmlDoc.DocumentElement.FirstChild);
            }

            soapHeader.AppendChild(xmlDoc.ImportNode(securityElem, true));
        }
    }
}
