/*
 * Abstract base for the Spanish authority-communication implementations. It fixes the shared
 * base's response type to SpainAuthorityCommunicationResponse and its second type to object. It
 * passes the certificate delegate, client, storage and logger straight to that base, and keeps the
 * Spain fiscal properties for subclasses, such as the Verifactu endpoint URL.
 */
using System.Xml.Serialization;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Spain.Common;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Spain.Verifactu
{
    internal abstract class AuthorityCommunicationSpainImplementationBase : AuthorityCommunicationCountryImplementationBase<SpainAuthorityCommunicationResponse, object>
    {
        protected readonly SpainFiscalProperties _spainFiscalProperties;
        /// <summary>
        /// AuthorityCommunicationVerifactuImplementation hides this property with its own "new"
        /// property, so the value set here is not the one that class checks before sending.
        /// </summary>
        internal bool ConnectionThrowsError { get; set; }

        public AuthorityCommunicationSpainImplementationBase(
            SpainFiscalProperties spainFiscalProperties,
            FiscalClient client,
            IAuthorityCommunicationStorage authorityCommunicationStorage,
            Func<string, X509Certificate2> getExternalCertificate,
            ILogger logger)
            : base(getExternalCertificate, client, authorityCommunicationStorage, logger)
        {
            // A null properties object fails at construction, rather than later when a subclass
            // reads endpoint settings from it.
            _spainFiscalProperties = spainFiscalProperties ?? throw new ArgumentNullException(nameof(spainFiscalProperties));
        }
    }
}
