/*
 * Sends service-company requests about cash registers to the iEka service through the
 * ServiceClient inherited from the base connector, and returns the reply data only when its status
 * is OperationStatus.OK. Every public method follows the same path: build one request from its
 * arguments, make one call, and return on OK. Any exception thrown during the call or while
 * reading the result is wrapped in an InvalidOperationException that names the operation. A reply
 * with any other status falls out of the try block and raises a separate InvalidOperationException
 * that carries the status and the text built by GetErrorFromResponse. The class declares no
 * fields, so calls share nothing beyond what the base connector holds.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyCashRegisterService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka
{
    public class ServiceCompanyCashRegisterConnector : IekaConnectorBase<ServiceCompanyCashRegisterWebServiceClient, ServiceCompanyCashRegisterWebService>
    {
        /// <summary>
        /// Hands the test flag and client certificate to the base constructor together with
        /// CashRegisterRegistrationService and does no setup of its own.
        /// </summary>
        public ServiceCompanyCashRegisterConnector(bool isTest, X509Certificate2 certificate) : base(CashRegisterRegistrationService, isTest, certificate)
        {
        }

        /// <summary>
        /// Returns the addresses the service lists for the given code. A null reply makes the
        /// status read throw inside the try, so it surfaces as the wrapped "failed!" exception. A
        /// null addresses array on an OK reply is wrapped the same way, because ToList throws on
        /// null.
        /// </summary>
        public List<Address> GetBusinessAddress(string identitifcationNumber)
        {
            // Declared outside the try so that the final throw can still report the status and
            // error of a reply that was not OK.
            GetBusinessAddressResponse response = null;
            
            try
            {
                response = ServiceClient.GetBusinessAddress(new GetBusinessAddressRequest { personCode = identitifcationNumber });

                if (response.status == OperationStatus.OK)
                {
                    return response.addresses.ToList();
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"{nameof(ServiceClient.GetBusinessAddress)} failed!", ex);
            }

            // Reached only when a reply arrived and its status was not OK. When the reply has no
            // error object, the message ends with "and" followed by nothing, because
            // GetErrorFromResponse returns an empty string.
            throw new InvalidOperationException($"{nameof(ServiceClient.GetBusinessAddress)} failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        /// <summary>
        /// page and pageSize go to the service unchanged with no range check, so a caller that
        /// wants every register must advance page itself. The defaults request page 0 with a page
        /// size of 100.
        /// </summary>
        public List<CashRegisterRegistration> GetServicedCashRegister(int page = 0, int pageSize = 100)
        {
            GetServicedCashRegistersResponse response = null;
            
            try
            {
                response = ServiceClient.GetServicedCashRegisters(new GetServicedCashRegistersRequest { page = page, pageSize = pageSize });

                if (response.status == OperationStatus.OK)
                {
                    return response.cashRegisterRegistrations.ToList();
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"{nameof(ServiceClient.GetServicedCashRegisters)} failed!", ex);
            }

            throw new InvalidOperationException($"{nameof(ServiceClient.GetServicedCashRegisters)} failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        /// <summary>
        /// On OK the three identifiers are copied from the reply into a named tuple without any
        /// check, so any of them is null if the service left it out.
        /// </summary>
        public (string CashRegisterRegistrationNo, string CashRegisterRegistrationID, string SecurityModuleRegistrationNo) RegisterCashRegister(CashRegisterInformation crInformation)
        {
            RegisterCashRegisterResponse response = null;
            try
            {
                response = ServiceClient.RegisterCashRegister(new RegisterCashRegisterRequest() { cashRegisterInformation = crInformation });

                if (response.status == OperationStatus.OK)
                {
                    return (
                        CashRegisterRegistrationNo: response.cashRegisterRegistrationNo, 
                        CashRegisterRegistrationID: response.cashRegisterRegistrationID,
                        SecurityModuleRegistrationNo: response.securityModuleRegistrationNo);
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"{nameof(ServiceClient.RegisterCashRegister)} failed!", ex);
            }

            throw new InvalidOperationException($"{nameof(ServiceClient.RegisterCashRegister)} failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        /// <summary>
        /// Returns silently on OK, so callers learn of a failure only through the two exceptions
        /// below.
        /// </summary>
        public void CancelCashRegister(string cashRegisterRegistrationNo, string cashRegisterRegistrationID)
        {
            CancelCashRegisterResponse response = null;
            try
            {
                response = ServiceClient.CancelCashRegister(new CancelCashRegisterRequest() { cashRegisterRegistrationID = cashRegisterRegistrationID, cashRegisterRegistrationNo = cashRegisterRegistrationNo });

                if (response.status == OperationStatus.OK)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"{nameof(ServiceClient.CancelCashRegister)} failed!", ex);
            }

            throw new InvalidOperationException($"{nameof(ServiceClient.CancelCashRegister)} failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        /// <summary>
        /// Sends the certificate bytes as given and returns the certID from the reply.
        /// UpdateTransportModuleCertificate below follows the same path with its own request and
        /// response types.
        /// </summary>
        public string RegisterTransportModuleCertificate(string cashRegisterRegistrationNo, string cashRegisterRegistrationID, byte[] certificate)
        {
            RegisterTransportModuleCertificateResponse response = null;
            try
            {
                response = ServiceClient.RegisterTransportModuleCertificate(new RegisterTransportModuleCertificateRequest() { cashRegisterRegistrationNo = cashRegisterRegistrationNo, cashRegisterRegistrationID = cashRegisterRegistrationID, certificate = certificate });

                if (response.status == OperationStatus.OK)
                {
                    return response.certID;
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"{nameof(ServiceClient.RegisterTransportModuleCertificate)} failed!", ex);
            }

            throw new InvalidOperationException($"{nameof(ServiceClient.RegisterTransportModuleCertificate)} failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        public string UpdateTransportModuleCertificate(string cashRegisterRegistrationNo, string cashRegisterRegistrationID, byte[] certificate)
        {
            UpdateTransportModuleCertificateResponse response = null;
            try
            {
                response = ServiceClient.UpdateTransportModuleCertificate(new UpdateTransportModuleCertificateRequest() { cashRegisterRegistrationNo = cashRegisterRegistrationNo, cashRegisterRegistrationID = cashRegisterRegistrationID, certificate = certificate });

                if (response.status == OperationStatus.OK)
                {
                    return response.certID;
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"{nameof(ServiceClient.UpdateTransportModuleCertificate)} failed!", ex);
            }

            throw new InvalidOperationException($"{nameof(ServiceClient.UpdateTransportModuleCertificate)} failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        /// <summary>
        /// Turns the service error into one line of text. For example, errorCode E12 with the
        /// messages "a" and "b" gives "iEka Error - Error Code: E12 Descriptions: a; b;". A null or
        /// empty descriptions array leaves only the code part, and a null error gives an empty
        /// string.
        /// </summary>
        private static string GetErrorFromResponse(Error error)
        {
            if (error == null)
            {
                return string.Empty;
            }

            StringBuilder errorBuilder = new ();
            errorBuilder.Append("iEka Error - Error Code: " + error.errorCode);

            if (error.descriptions != null && error.descriptions.Length != 0)
            {
                errorBuilder.Append(" Descriptions:");

                foreach (var description in error.descriptions)
                {
                    // A null errorMessage still adds " ;", because string concatenation treats
                    // null as empty.
                    errorBuilder.Append(" " + description.errorMessage + ";");
                }
            }

            return errorBuilder.ToString();
        }
    }
}
