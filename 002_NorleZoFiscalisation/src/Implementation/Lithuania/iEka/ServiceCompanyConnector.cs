/*
 * Sends service-company requests to the iEka service through the ServiceClient inherited from the
 * base connector: intermediate certificates for the security and transport modules issued from a
 * CSR, a certificate public key, and the service organisation's data. Each method makes a single
 * call and returns when the status is OperationStatus.OK. Any exception thrown on the way is
 * wrapped in an InvalidOperationException naming the operation, and any other status raises one
 * that carries the status and the formatted error text. GetErrorFromResponse is a private copy of
 * the same formatting used by the cash-register connector.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka
{
    public class ServiceCompanyConnector : IekaConnectorBase<ServiceCompanyWebServiceClient, ServiceCompanyWebService>
    {
        /// <summary>
        /// Hands the test flag and identification certificate to the base constructor with
        /// ServiceCompanyService and sets up nothing else.
        /// </summary>
        public ServiceCompanyConnector(bool isTest, X509Certificate2 serviceCompanyIdentificationCertificate) : base(ServiceCompanyService, isTest, serviceCompanyIdentificationCertificate)
        {
        }

        /// <summary>
        /// Rejects a null CSR with ArgumentNullException before contacting the service, so that
        /// case is never wrapped as InvalidOperationException. On OK it returns the certificateFile
        /// bytes exactly as the reply holds them.
        /// </summary>
        public byte[] DownloadServiceCompanySecurityModuleIntermediateCertificate(byte[] csrFile)
        {
            if (csrFile == null)
            {
                throw new ArgumentNullException(nameof(csrFile));
            }

            // Kept outside the try so that the status and error of a reply that was not OK can
            // still be reported after the block.
            GetSecurityModuleIntermediateCertificateResponse response = null;
            try
            {
                response = ServiceClient.GetSecurityModuleIntermediateCertificate(new GetSecurityModuleIntermediateCertificateRequest { csrFile = csrFile });

                if (response.status == OperationStatus.OK)
                {
                    return response.certificateFile;
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"{nameof(ServiceClient.GetSecurityModuleIntermediateCertificate)} failed!", ex);
            }

            throw new InvalidOperationException($"{nameof(ServiceClient.GetSecurityModuleIntermediateCertificate)} failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        /// <summary>
        /// Forwards csrFile as given and returns the certificateFile bytes on OK. A null reply
        /// fails on the status read and is wrapped as "failed!".
        /// </summary>
        public byte[] DownloadServiceCompanyTransportModuleIntermediateCertificate(byte[] csrFile)
        {
            GetTransportModuleIntermediateCertificateResponse response = null;
            try
            {
                response = ServiceClient.GetTransportModuleIntermediateCertificate(new GetTransportModuleIntermediateCertificateRequest { csrFile = csrFile });

                if (response.status == OperationStatus.OK)
                {
                    return response.certificateFile;
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"{nameof(ServiceClient.GetTransportModuleIntermediateCertificate)} failed!", ex);
            }

            throw new InvalidOperationException($"{nameof(ServiceClient.GetTransportModuleIntermediateCertificate)} failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        /// <summary>
        /// Sends an empty request and returns the certificatePublicKey bytes unchanged.
        /// </summary>
        public byte[] GetPublicKey()
        {
            GetCertificatePublicKeyResponse response = null;
            try
            {
                response = ServiceClient.GetCertificatePublicKey(new GetCertificatePublicKeyRequest());

                if (response.status == OperationStatus.OK)
                {
                    return response.certificatePublicKey;
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"{nameof(ServiceClient.GetCertificatePublicKey)} failed!", ex);
            }

            throw new InvalidOperationException($"{nameof(ServiceClient.GetCertificatePublicKey)} failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        /// <summary>
        /// Returns the whole reply object on OK, including its status and error fields. Callers
        /// read the certificate details, serviced models, employees and intermediate certificates
        /// from it directly. certificateValidFromSpecified and certificateValidToSpecified tell
        /// whether those dates were present, since an absent date leaves the DateTime at its
        /// default value.
        /// </summary>
        public GetServiceOrganizationDataResponse GetServiceOrganizationData()
        {
            GetServiceOrganizationDataResponse response = null;
            try
            {
                response = ServiceClient.GetServiceOrganizationData(new GetServiceOrganizationDataRequest());

                if (response.status == OperationStatus.OK)
                {
                    return response;
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"{nameof(ServiceClient.GetServiceOrganizationData)} failed!", ex);
            }

            throw new InvalidOperationException($"{nameof(ServiceClient.GetServiceOrganizationData)} failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        /// <summary>
        /// Null error gives an empty string. Otherwise it gives the code followed by each
        /// description message ending in a semicolon. For example, code E7 with one message "x"
        /// gives "iEka Error - Error Code: E7 Descriptions: x;".
        /// </summary>
        private static string GetErrorFromResponse(Error error)
        {
            if (error == null)
            {
                return string.Empty;
            }

            StringBuilder errorBuilder = new();
            errorBuilder.Append("iEka Error - Error Code: " + error.errorCode);

            if (error.descriptions != null && error.descriptions.Length != 0)
            {
                errorBuilder.Append(" Descriptions:");

                foreach (var description in error.descriptions)
                {
                    errorBuilder.Append(" " + description.errorMessage + ";");
                }
            }

            return errorBuilder.ToString();
        }
    }
}
