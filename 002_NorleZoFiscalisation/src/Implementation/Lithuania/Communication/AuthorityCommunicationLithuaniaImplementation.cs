/*
 * Connects the shared authority-communication pipeline to the Lithuanian iEKA service. SendData
 * loads queued documents from AuthorityCommunicationStorage, rebuilds each as an iEKA Document and
 * sends them in one batch through iEkaUtilityService, then returns the tracking and request
 * numbers as serialized ResponseIntermediateResult JSON. ProcessIntermediateResponse reads that
 * shape back. PollForData asks the same service for the outcome of a request number, and
 * ProcessResponse maps a serialized ResponseProcessResult to one status per document. Both sending
 * and response mapping rely on the static converter at the end, which turns stored JSON transfer
 * data into typed Documents. OnBackgroundWorkerCheckingQueue separately refreshes the security
 * module cryptogram once it reaches a fixed age.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka;
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterUploaderService;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Model;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.Communication
{
    internal class AuthorityCommunicationLithuaniaImplementation : AuthorityCommunicationCountryImplementationBase<ResponseProcessResult, ResponseIntermediateResult>,
        IAsyncAuthorityCommunicationCountryImplementation<ResponseProcessResult, ResponseIntermediateResult>,
        IAuthorityCommunicationCountryImplementation<ResponseProcessResult, ResponseIntermediateResult>
    {
        /// <summary>
        /// This one service sends batches, fetches polling results, reaches the security module and
        /// refreshes the cryptogram. It is set once in the constructor.
        /// </summary>
        private iEkaUtilityService _iEkaUtilityService;

        /// <summary>
        /// True only when the Client held by the base class is in the Initialized state.
        /// </summary>
        public bool IsFiscalClientInitialised => Client.FiscalClientState == FiscalClientState.Initialized;

        public AuthorityCommunicationLithuaniaImplementation(
            Configuration.FiscalClient client,
            IAuthorityCommunicationStorage authorityCommunicationStorage,
            Func<string, X509Certificate2> getExternalCertificate,
            ILogger logger,
            iEkaUtilityService iekaUtilityService) : base(
                getExternalCertificate,
                client,
                authorityCommunicationStorage,
                logger)
        {
            _iEkaUtilityService = iekaUtilityService;
        }

        /// <summary>
        /// Converts the request identifier into the string request number iEKA uses. It returns the
        /// serialized polling result together with an error object, which stays null when the
        /// result is neither pending nor failed.
        /// </summary>
        public (string, CommunicationsErrorResponse) PollForData(Guid? requestId, IEnumerable<Guid> documentIdentifiers)
        {
            var iekaRequestNr = requestId.ToString();
            if (iekaRequestNr != null)
            {
                // Use the existing iEKA method to get the result from polling for this request id
                var resultObject = _iEkaUtilityService.GetResponseFromIeka(iekaRequestNr);

                // Serialize the result
                var stringRepresentation = JsonConvert.SerializeObject(resultObject);

                // Convert polling results to communication errors
                CommunicationsErrorResponse communicationsErrorResponse = null;
                // A pending result is reported with status code 900, which keeps it apart from the
                // 400 used for an error below.
                if (resultObject.ResponseNotYetAvailable)
                {
                    communicationsErrorResponse = new CommunicationsErrorResponse
                    {
                        StatusCode = 900,
                        Error = $"Response not yet available from polling: {resultObject.ErrorText}"
                    };
                }

                // This check runs after the pending case, so when both flags are set the 400 error
                // replaces the 900 one.
                if (resultObject.ResponseWasError)
                {
                    communicationsErrorResponse = new CommunicationsErrorResponse
                    {
                        StatusCode = 400,
                        Error = $"Error from polling: {resultObject.ErrorText}"
                    };
                }

                // The serialized result is returned whether or not an error object was built.
                return (stringRepresentation, communicationsErrorResponse);
            }
            else
            {
                // This should never happen - the iEka request number should
                // always exist for a polling response that has been completed
                throw new InvalidOperationException("this should never happen, there should always be an iekaRequestNr for polling");
            }
        }

        /// <summary>
        /// Reads JSON of the shape SendData produces and marks every affected document as
        /// error-free. A document counts as finished only when a non-empty RequestNumber came back,
        /// so a null or empty number, or JSON that deserializes to null, leaves all documents
        /// unfinished. Duplicate identifiers make ToDictionary throw.
        /// </summary>
        public AuthorityCommunicationProcessingResult<ResponseIntermediateResult, object> ProcessIntermediateResponse(string rawResponse, Guid currentDocumentIdentifier, IEnumerable<Guid> affectedDocumentIdentifiers)
        {
            var answerData = JsonConvert.DeserializeObject<ResponseIntermediateResult>(rawResponse);

            return new AuthorityCommunicationProcessingResult<ResponseIntermediateResult, object>
            {
                Result = answerData,
                Reasons = affectedDocumentIdentifiers.ToDictionary(
                    documentIdentifier => documentIdentifier,
                    documentIdentifier => new AuthorityCommunicationProcessingStatus<object>(
                        hasError: false,
                        isFinished: !string.IsNullOrEmpty(answerData?.RequestNumber),
                        responseDetails: null)
                    )
            };
        }

        /// <summary>
        /// Maps a serialized ResponseProcessResult to one status per affected document in three
        /// cases: pending, error and success. A null response throws rather than counting as
        /// pending. The pending case is checked first, so it wins when ResponseWasError is also
        /// set.
        /// </summary>
        public override AuthorityCommunicationProcessingResult<ResponseProcessResult, object> ProcessResponse(string rawResponse, Guid currentDocumentIdentifier, IEnumerable<Guid> affectedDocumentIdentifiers)
        {
            if (rawResponse == null)
            {
                throw new InvalidOperationException("No response was returned from iEKA");
            }

            var answerData = JsonConvert.DeserializeObject<ResponseProcessResult>(rawResponse);

            if (answerData.ResponseNotYetAvailable)
            {
                // Leave all documents (including current document identifier) as Not Sent.
                return new AuthorityCommunicationProcessingResult<ResponseProcessResult, object>
                {
                    Result = answerData,
                    Reasons = affectedDocumentIdentifiers.ToDictionary(
                        documentIdentifier => documentIdentifier,
                        documentIdentifier => new AuthorityCommunicationProcessingStatus<object>(
                            hasError: false,
                            isFinished: false,
                            responseDetails: null)
                        )
                };
            }
            // In the error case the raw response, state date and error text are logged. Documents
            // whose iEKA state is OK or ACCEPTED_WITH_WARNINGS are then collected by number.
            if (answerData.ResponseWasError)
            {
                Logger.LogError(rawResponse);
                Logger.LogError("StateDate : {StateDate}", answerData.StateDate);
                Logger.LogError("ErrorText : {ErrorText}", answerData.ErrorText);

                // Example: statuses {5: OK, 7: ACCEPTED_WITH_WARNINGS, 9: any other state} give
                // the list [5, 7]. A null DocumentsStatuses gives an empty list.
                var successfulDocumentNumbers = new List<int>();
                if (answerData.DocumentsStatuses != null)
                {
                    foreach (var documentStatus in answerData.DocumentsStatuses)
                    {
                        if (documentStatus.documentState == DocumentState.OK ||
                            documentStatus.documentState == DocumentState.ACCEPTED_WITH_WARNINGS)
                        {
                            successfulDocumentNumbers.Add(documentStatus.documentNumber);
                        }
                    }
                }

                return new AuthorityCommunicationProcessingResult<ResponseProcessResult, object>
                {
                    Result = answerData,
                    Reasons = affectedDocumentIdentifiers.ToDictionary(
                        documentIdentifier => documentIdentifier,
                        documentIdentifier =>
                        {
                            // Each document's stored transfer data is rebuilt into an iEKA
                            // Document only to read its header number. That number links the
                            // document to its entry in DocumentsStatuses.
                            var contents = AuthorityCommunicationStorage.GetDocumentContent(documentIdentifier);
                            var iEkaDocument = GetIekaNoFiscalDocumentContentFromAuthorityTransferData(contents.RawData);
                            var iEkaDocumentNumber = iEkaDocument?.documentHeader?.documentNumber;

                            // isSuccess is true only for a document with a number that is not in
                            // the successful list. It is passed as hasError, and the constant
                            // true is passed as isFinished.
                            var isSuccess = iEkaDocumentNumber != null && !successfulDocumentNumbers.Contains(iEkaDocumentNumber.Value);
                            var shouldRetry = true;

                            // responseDetails is the first status whose documentNumber matches. It
                            // is null when none matches or the document has no number.
                            return new AuthorityCommunicationProcessingStatus<object>(
                                hasError: isSuccess, // For Lithuania, isFinished means setting (here we are storing) the result into the database so AA can pick it up by GetIekaResultsAsync in the same RegisterSaleRequestHandler.
                                isFinished: shouldRetry,
                                responseDetails: answerData
                                    ?.DocumentsStatuses
                                    ?.FirstOrDefault(x => x.documentNumber == iEkaDocumentNumber));
                        })
                };
            }
            else
            {
                // In the success case the raw response and state date are logged at information
                // level. Every document is marked finished with no error, whatever its own state
                // in DocumentsStatuses.
                Logger.LogInformation(rawResponse);
                Logger.LogInformation("StateDate : {StateDate}", answerData.StateDate);

                return new AuthorityCommunicationProcessingResult<ResponseProcessResult, object>
                {
                    Result = answerData,
                    Reasons = affectedDocumentIdentifiers.ToDictionary(
                        documentIdentifier => documentIdentifier,
                        documentIdentifier =>
                        {
                            var contents = AuthorityCommunicationStorage.GetDocumentContent(documentIdentifier);
                            var iEkaDocument = GetIekaNoFiscalDocumentContentFromAuthorityTransferData(contents.RawData);
                            var iEkaDocumentNumber = iEkaDocument?.documentHeader?.documentNumber;

                            // For Lithuania, isFinished means setting (here we are storing) the result into the database so AA can pick it up by GetIekaResultsAsync in the same RegisterSaleRequestHandler.
                            var shouldRetry = false;
                            var isSuccess = true;

                            // As in the error case, the header number is used only to pick the
                            // matching entry from DocumentsStatuses.
                            return new AuthorityCommunicationProcessingStatus<object>(
                                hasError: shouldRetry,
                                isFinished: isSuccess,
                                responseDetails: answerData
                                    ?.DocumentsStatuses
                                    ?.FirstOrDefault(x => x.documentNumber == iEkaDocumentNumber));
                        })
                };
            }
        }

        /// <summary>
        /// Logs the connection failure and returns a ResponseProcessResult with default values:
        /// both flags false, null arrays and a default StateDate.
        /// </summary>
        public override ResponseProcessResult RespondToConnectionError(IEnumerable<Guid> affectedDocumentIdentifiers)
        {
            Logger.LogError("Error connecting to iEKA");

            return new ResponseProcessResult();
        }

        /// <summary>
        /// Polling counterpart of RespondToConnectionError; it returns the same default-valued
        /// result.
        /// </summary>
        public ResponseProcessResult RespondToPollingConnectionError(IEnumerable<Guid> affectedDocumentIdentifiers)
        {
            Logger.LogError("Error polling response from iEKA");
            return new ResponseProcessResult();
        }

        /// <summary>
        /// Loads every queued document in the order given, converts each with
        /// GetIekaNoFiscalDocumentContentFromAuthorityTransferData and sends them all in one call.
        /// Loading and conversion happen before the try block, so a failure there is thrown to the
        /// caller instead of becoming a 503 response.
        /// </summary>
        public override CommunicationsResponse SendData(
            DocumentIdentifiersToSend documentIdentifiers,
            Guid currentDocumentIdentifier,
            Guid requestIdentifier)
        {
            // Get the document that is queued for Lithuania from the authority communication storage
            var iEkaDocuments = new List<Document>();
            foreach (var documentIdentifier in documentIdentifiers.DocumentIdentifiers)
            {
                var commonContents = AuthorityCommunicationStorage.GetDocumentContent(documentIdentifier);
                iEkaDocuments.Add(GetIekaNoFiscalDocumentContentFromAuthorityTransferData(commonContents.RawData));
            }

            // The request identifier goes to iEKA as its request number and is kept for the
            // failure response.
            var requestIdentifierString = requestIdentifier.ToString();
            try
            {
                var result = _iEkaUtilityService.SendIekaDocuments(Client, iEkaDocuments.ToArray(), firstZReport: null, iekaRequestNr: requestIdentifierString);
                // Item1 of the returned pair becomes the tracking number and Item2 the request
                // number. On success, Item2 rather than requestIdentifier becomes the response's
                // request identifier.
                var trackingNumberFromResponse = result.Item1;
                var uuidFromResponse = result.Item2;

                var resultObject = new ResponseIntermediateResult
                {
                    TrackingNumber = trackingNumberFromResponse,
                    RequestNumber = uuidFromResponse
                };

                var stringRepresentation = JsonConvert.SerializeObject(resultObject);

                return new CommunicationsResponse(
                    response: stringRepresentation,
                    error: null,
                    requestIdentifier: uuidFromResponse);
            }
            catch (Exception e)
            {
                // Any exception from the send is caught and returned as status 503 with its
                // message and the caller's request identifier string.
                Logger.LogError(e, "Exception while sending data to iEKA");
                return new CommunicationsResponse(
                    response: null,
                    new CommunicationsErrorResponse
                    {
                        StatusCode = 503,
                        Error = $"Exception while sending data to iEKA: {e.Message}"
                    },
                    requestIdentifier: requestIdentifierString);
            }
        }

        /// <summary>
        /// Reads the cryptogram provision date from the security module and refreshes the
        /// cryptogram when it is due. It throws when the security module proxy is null.
        /// </summary>
        public void OnBackgroundWorkerCheckingQueue()
        {
            Logger.LogInformation("Lithuania Background Worker: Checking fiscal file send queue...");

            SecurityModule.SmMethodCallProxy smModule = _iEkaUtilityService.GetSecurityModuleProxy();
            if (smModule == null)
            {
                throw new InvalidOperationException("Security module stick cannot be accessed.");
            }

            DateTime lastCryptoGeneration = smModule.GetParamValue<DateTime>(SecurityModule.Communication.RequestParams.ParamIdCode.CryptogramProvisionDate);
            // A provision date equal to the ByteArrayHelper start date ends the check without a
            // refresh.
            if (lastCryptoGeneration.Equals(ByteArrayHelper.GetUnixDateTimeStartDate()))
            {
                return;
            }

            // The threshold is the provision date minus one hour, plus three days, minus twenty
            // minutes, which is 70 hours 40 minutes after provision. For example, provision at
            // 10:00 on day 1 gives 08:40 on day 4, and any check at or after that time calls
            // RefreshCryptogram.
            var cryptogramExpirationTime = lastCryptoGeneration.AddHours(-1).AddDays(3).AddMinutes(-20);
            if (cryptogramExpirationTime <= DateTimeOffset.Now)
            {
                _iEkaUtilityService.RefreshCryptogram();
            }
        }


		/// <summary>
		/// Rebuilds a typed iEKA Document from stored JSON transfer data. IekaDocument is cast to
		/// JObject and converted with ToObject, and a Document's Item is converted a second time
		/// because it is also held as a JObject. The document type, and for non-fiscal documents
		/// the item type, select the target class, and unknown values throw
		/// NotImplementedException.
		/// </summary>
		internal static Document GetIekaNoFiscalDocumentContentFromAuthorityTransferData(string jsonString)
		{
			var authorityCommunicationTransferData = JsonConvert.DeserializeObject<IekaAuthorityCommunicationTransferData>(jsonString);
			if (authorityCommunicationTransferData.IekaDocumentType == IekaDocumentType.ZReport)
			{
				// A Z report is stored as a FiscalDayDocument, so a new Document is built from its
				// header with the fiscal day as Item.
				var fiscalDayDocument = ((JObject)authorityCommunicationTransferData.IekaDocument).ToObject<FiscalDayDocument>();
                var document = new Document
                {
                    documentHeader = fiscalDayDocument.documentHeader,
                    Item = fiscalDayDocument.fiscalDay
                };
				return (document);
			}
			else if (authorityCommunicationTransferData.IekaDocumentType == IekaDocumentType.FiscalDocument)
			{
				var fiscalDocument = ((JObject)authorityCommunicationTransferData.IekaDocument).ToObject<Document>();
				fiscalDocument.Item = ((JObject)fiscalDocument.Item).ToObject<Receipt>();
				return (fiscalDocument);
			}
			else if (authorityCommunicationTransferData.IekaDocumentType == IekaDocumentType.NonFiscalDocument)
			{
				var nonFiscalDocument = ((JObject)authorityCommunicationTransferData.IekaDocument).ToObject<Document>();
				JObject obj = (JObject)nonFiscalDocument.Item;

				// IekaItemType alone selects the class of the non-fiscal item, and a value not
				// listed here throws.
				switch (authorityCommunicationTransferData.IekaItemType)
				{
					case IEkaItemType.NonFiscalDocument:
						nonFiscalDocument.Item = ((JToken)obj).ToObject<NonFiscalDocument>();
						break;

					case IEkaItemType.NonFiscalCollectionDocument:
						nonFiscalDocument.Item = ((JToken)obj).ToObject<NonFiscalCollectionDocument>();
						break;

					case IEkaItemType.NonFiscalCancelationDocument:
						nonFiscalDocument.Item = ((JToken)obj).ToObject<NonFiscalCancelationDocument>();
						break;

					case IEkaItemType.PreOrderDocument:
						nonFiscalDocument.Item = ((JToken)obj).ToObject<PreOrderDocument>();
						break;

					case IEkaItemType.NonFiscalReturnDocument:
						nonFiscalDocument.Item = ((JToken)obj).ToObject<NonFiscalReturnDocument>();
						break;

					case IEkaItemType.NonFiscalFinancialDocument:
						nonFiscalDocument.Item = ((JToken)obj).ToObject<NonFiscalFinancialDocument>();
						break;

					default:
						throw new NotImplementedException("Unknown IEkaItemType: " + authorityCommunicationTransferData.IekaItemType);
				}
				return nonFiscalDocument;
			}
			else
			{
				throw new NotImplementedException("Unknown IEkaDocumentType: " + authorityCommunicationTransferData.IekaDocumentType);
			}
		}
	}
}
