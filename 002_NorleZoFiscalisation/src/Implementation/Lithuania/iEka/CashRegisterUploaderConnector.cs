/*
 * Wraps a generated WCF uploader client. Two calls submit either a fiscal day document or a
 * document package as raw bytes under a given request number, and two more query the processing
 * state or the state history of a request, sending the request number as the request's Item. Each
 * reply carries a settings cryptogram, which is passed back to the caller. Every method returns
 * only on an OK operation status, wraps any exception from the call or from reading the reply in
 * an InvalidOperationException, and otherwise throws one that lists the status and all reply-level
 * errors.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterUploaderService;
using NorleZo.Fiscalisation.Model.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka
{
    public class CashRegisterUploaderConnector : IekaConnectorBase<UploaderWebServiceClient, UploaderWebService>
    {
        /// <summary>
        /// Uses the data-send endpoint store; the base builds the client and rejects a null
        /// certificate.
        /// </summary>
        public CashRegisterUploaderConnector(bool isTest, X509Certificate2 certificate) : base(DataSendService, isTest, certificate)
        {
        }

        /// <summary>
        /// Sends the document bytes unchanged; the request number in the result is read from the
        /// reply, not taken from the argument.
        /// </summary>
        public (string trackingNumber, string requestNumber, SettingsCryptogram settingsCryptogram) SubmitFiscalDay(byte[] fiscalDayDocument, string requestNumber)
        {
            SubmitFiscalDayResponse response = null;

            try
            {
                response = ServiceClient.SubmitFiscalDay(
                    new SubmitFiscalDayRequest
                    {
                        fiscalDayDocument = fiscalDayDocument,
                        requestNumber = requestNumber 
                    });

                // A null reply throws here and is wrapped by the catch; a non-OK status falls
                // through to the final throw.
                if (response.operationStatus == ServiceOperationStatus.OK)
                {
                    return (response.trackingNumber, response.requestNumber, response.settingsCryptogram);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("SubmitFiscalDay failed!", e);
            }

            throw new InvalidOperationException($"SubmitFiscalDay failed with Status: {response?.operationStatus} and {GetErrorFromResponse(response?.errors)}");
        }

        /// <summary>
        /// Follows the same flow as SubmitFiscalDay, but the bytes go into packageDocuments.
        /// </summary>
        public (string trackingNumber, string requestNumber, SettingsCryptogram settingsCryptogram) SubmitDocuments(byte[] documents, string requestNumber)
        {
            SubmitDocumentsResponse response = null;

            try
            {
                response = ServiceClient.SubmitDocuments(
                    new SubmitDocumentsRequest
                    {
                        packageDocuments = documents,
                        requestNumber = requestNumber
                    });

                if (response.operationStatus == ServiceOperationStatus.OK)
                {
                    return (response.trackingNumber, response.requestNumber, response.settingsCryptogram);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("SubmitDocuments failed!", e);
            }

            throw new InvalidOperationException($"SubmitDocuments failed with Status: {response?.operationStatus} and {GetErrorFromResponse(response?.errors)}");
        }

        /// <summary>
        /// Returns the whole reply plus a flat error list, whose source depends on the reported
        /// state.
        /// </summary>
        public (CheckStateResponse checkStateResult, List<Error> allErrors, SettingsCryptogram settingsCryptogram) CheckState(string requestNr)
        {
            CheckStateResponse response = null;
            try
            {
                response = ServiceClient.CheckState(
                    new CheckStateRequest
                    {
                        Item = requestNr
                    });

                if (response.operationStatus == ServiceOperationStatus.OK)
                {
                    // For these two states the errors come from the request-level stateErrors, and
                    // a null array gives a null list rather than an empty one.
                    if (response.state == State.REJECTED || response.state == State.ACCEPTED)
                    {
                        return (response, response.stateErrors?.ToList(), response.settingsCryptogram);
                    }

                    // For any other state, errors from every per-document status are collected
                    // into one list, which is empty rather than null when no document has errors;
                    // documents with 2, 0 and 1 errors give a list of 3 in document order.
                    var allErrors = new List<Error>();

                    // A null documentsStatuses array throws NullReferenceException here, which
                    // reaches the caller as "CheckState failed!".
                    foreach(var documentStatus in response.documentsStatuses)
                    {
                        // The null-conditional skips documents whose errors array is null.
                        documentStatus.errors?.ToList().ForEach(error => allErrors.Add(error));
                    }

                    return (response, allErrors, response.settingsCryptogram);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("CheckState failed!", e);
            }

            // Formats only the reply-level errors, not stateErrors or per-document errors.
            throw new InvalidOperationException($"CheckState failed with Status: {response?.operationStatus} and {GetErrorFromResponse(response?.errors)}");
        }

        /// <summary>
        /// Returns the request's state history as a list; an OK reply with a null or empty history
        /// is treated as a failure.
        /// </summary>
        public (List<HistoryItem> stateHistory, SettingsCryptogram settingsCryptogram) StateHistory(string requestNr)
        {
            StateHistoryResponse response = null;
            try
            {
                response = ServiceClient.StateHistory(
                    new StateHistoryRequest
                    {
                        Item = requestNr
                    });

                if (response.operationStatus == ServiceOperationStatus.OK)
                {
                    if (response.stateHistory == null || response.stateHistory.Count() <= 0)
                    {
                        // This throw is inside the try, so the caller gets an
                        // InvalidOperationException "StateHistory failed!" with this exception as
                        // InnerException.
                        throw new Exception($"Can't avaluate state history for request ({requestNr})");
                    }

                    return (response.stateHistory.ToList(), response.settingsCryptogram);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("StateHistory failed!", e);
            }

            throw new InvalidOperationException($"StateHistory failed with Status: {response?.operationStatus} and {GetErrorFromResponse(response?.errors)}");
        }

        /// <summary>
        /// Flattens all reply errors into one string with no separator between errors other than
        /// the leading space of each " Error Code:" part; since the prefix also ends in a space,
        /// two spaces follow the dash.
        /// </summary>
        private static string GetErrorFromResponse(Error[] errors)
        {
            // A null or empty array gives an empty string, which leaves the failure message ending
            // in "and ".
            if (errors == null || errors.Length == 0)
            {
                return string.Empty;
            }

            var errorMessage = new System.Text.StringBuilder();

            errorMessage.Append($"iEka Errors - ");

            foreach (var error in errors)
            {
                errorMessage.Append($" Error Code: " + error.errorCode);
                errorMessage.Append($" Severity: {error.severity}");

                if (error.descriptions != null && error.descriptions.Length != 0)
                {
                    errorMessage.Append($" Descriptions:");

                    foreach (var description in error.descriptions)
                    {
                        // Reads description.description here, whereas the data-management
                        // service's descriptions use errorMessage.
                        errorMessage.Append(" " + description.description + ";");
                    }
                }  
            }

            return errorMessage.ToString();
        }
    }
}
