/*
 * Supplies the shared WCF setup for the connectors. A derived connector passes one of the static
 * endpoint stores, a test flag and a client certificate, and the constructor builds the typed
 * client once; derived methods then reuse it through ServiceClient. The client uses a basic HTTP
 * binding with transport security and client-certificate authentication, and takes its address
 * from the store for the given test flag.
 */
using NorleZo.Fiscalisation.Model.Helper;
using System;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka
{
    public abstract class IekaConnectorBase<TServiceClient, TChannel> where TServiceClient : ClientBase<TChannel> where TChannel : class
    {
        /// <summary>
        /// Because these are static members of a generic class, each closed connector type holds
        /// its own instances.
        /// </summary>
        public static UrlStore ServiceCompanyService = new UrlStore("https://ieka-ws.vmi.lt/services/v1/serviceCompanyWs", "https://ieka-ws-demo.vmi.lt/services/v1/serviceCompanyWs");
        public static UrlStore CashRegisterRegistrationService = new UrlStore("https://ieka-ws.vmi.lt/services/v1/serviceCompanyCashRegisterWs", "https://ieka-ws-demo.vmi.lt/services/v1/serviceCompanyCashRegisterWs");
        public static UrlStore CashRegisterSecurityModuleService = new UrlStore("https://ieka-cr-ws.vmi.lt/services/v1/cashRegisterDataManagementSMWs", "https://ieka-cr-ws-demo.vmi.lt/services/v1/cashRegisterDataManagementSMWs");
        public static UrlStore DataSendService = new UrlStore("https://ieka-cr-ws.vmi.lt/services/v1/uploaderWs", "https://ieka-cr-ws-demo.vmi.lt/services/v1/uploaderWs");


        private bool _isTest;
        private X509Certificate2 _communicationCertificate;
        private UrlStore _urlStore;
        protected TServiceClient ServiceClient;

        /// <summary>
        /// Checks the certificate before the store, so if both are null the certificate error is
        /// thrown; the fields must be set before GetServiceClient runs, because it reads them.
        /// </summary>
        protected IekaConnectorBase(UrlStore urlStore, bool isTest, X509Certificate2 communicationCertificate)
        {
            _communicationCertificate = communicationCertificate ?? throw new ArgumentNullException("communicationCertificate");
            _isTest = isTest;
            _urlStore = urlStore ?? throw new ArgumentNullException("urlStore");

            ServiceClient = GetServiceClient();
        }

        protected TServiceClient GetServiceClient()
        {
            // This setting is process-wide and replaces the enabled protocols each time a client
            // is built.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            // Accepts replies of up to 64,000,000 bytes; in the default buffered mode the buffer
            // size must match this limit.
            var binding = new BasicHttpBinding
            {
                Security =
                {
                    Mode = BasicHttpSecurityMode.Transport,
                    Transport =
                    {
                        ClientCredentialType = HttpClientCredentialType.Certificate
                    }
                },
                MaxReceivedMessageSize = 64000000,
                MaxBufferSize = 64000000
            };

            // TServiceClient needs a public constructor that takes a Binding and an
            // EndpointAddress; otherwise Activator throws MissingMethodException.
            var serviceClient = (TServiceClient)Activator.CreateInstance(typeof(TServiceClient), binding, new EndpointAddress(_urlStore.GetUrl(_isTest)));

            serviceClient.ClientCredentials.ClientCertificate.Certificate = _communicationCertificate;

            return serviceClient;
        }
    }
}
