using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
    /// <summary>
    /// Base class to handle the communication with authorities in a generalized way
    /// </summary>
    /// <typeparam name="TResult">Country-specific return type</typeparam>
    /// <typeparam name="TPayload">Payload that should be sent to the other side during a request</typeparam>
    /// <typeparam name="TIntermediateResult">Used if the other side responses don't hold information if the data was successfully accepted</typeparam>
    public abstract class AuthorityCommunicationBase<TResult, TPayload, TIntermediateResult> where TPayload : ISendDataPayload
    {
        /// <summary>
        /// File storage handler
        /// </summary>
        private readonly CommunicationStorage _communicationStorage;

        /// <summary>
        /// Country-specific implementation handling the requests
        /// </summary>
        private readonly ICountrySpecificAuthorityCommunication _countrySpecificFunctions;

        /// <summary>
        /// Logger writing warnings and error messages
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Information if th client is a testdriver for all it's functions
        /// </summary>
        private readonly bool _isTestClient;

        /// <summary>
        /// File sending or polling activities can be processed in chunks
        /// </summary>
        private readonly bool _processInChunks;

        /// <summary>
        /// Send data can be sent in bulk
        /// </summary>
        private readonly bool _processInBulk;

        /// <summary>
        /// max number of send requests to process were the limit was reached
        /// </summary>
        private int _maxSendRequestsPerCycle = 1;

        /// <summary>
        /// max number of poll requests to process were the limit was reached
        /// </summary>
        private int _maxPollRequestsPerCycle;

        /// <summary>
        /// Information if sending data to authorities should be processed asynchronously
        /// </summary>
        private bool _asynchronousSendingToAuthoritiesEnabled;

        /// <summary>
        /// Information if data sent to authorities should be processed asynchronously
        /// </summary>
        private bool _asynchronousResponseProcessingEnabled;

        /// <summary>
        /// Information about a downtime of the service  (can be used to increase waiting interval)
        /// </summary>
        private bool _serviceIsOffline;

        /// <summary>
        /// Information about a downtime of the polling service   (can be used to increase waiting interval)
        /// </summary>
        private bool _pollingServiceIsOffline;

        /// <summary>
        /// Simulation modes for errors
        /// </summary>
        public enum ErrorSimulationMode
        {
            None = 0,
            /// <summary>
            /// country-specific return value with errors
            /// </summary>
            Error,
            /// <summary>
            /// service unavailable
            /// </summary>
            ConnectionError
        }

        /// <summary>
        /// event delegate is called when service is having problems
        /// </summary>  
        public EventHandler<IDictionary<string, object>> AuthorityServiceWentOffline;

        /// <summary>
        /// event delegate is called when service is available again
        /// </summary>  
        public EventHandler<IDictionary<string, object>> AuthorityServiceWentOnline;

        /// <summary>
        /// event delegate is called when polling service is having problems
        /// </summary>  
        public EventHandler<IDictionary<string, object>> PollingServiceWentOffline;

        /// <summary>
        /// A event delegate is called when polling service is available again
        /// </summary>  
        public EventHandler<IDictionary<string, object>> PollingServiceWentOnline; 


        /// <summary>
        /// For testing only - allows to simulate an error from country-specific implementation
        /// </summary>
        public ErrorSimulationMode ErrorSimulation { get; set; }

        /// <summary>
        /// Country-specific implementation can sometimes decide if a method call to the API has silent fails and should throw an exception
        /// </summary>
        public bool ThrowExceptionOnConnectionError { get; set; }

        /// <summary>
        /// For testing only - allows to simulate an error from country-specific implementation in the polling method
        /// </summary>
        public ErrorSimulationMode PollingErrorSimulation { get; set; }

        /// <summary>
        /// The communication has detected a problem with the connection and pauses operations
        /// </summary>
        public bool ServiceIsOffline()
        {
            return _serviceIsOffline;
        }

        /// <summary>
        /// The communication has detected a problem with the connection to the polling service and pauses is operations
        /// </summary>
        public bool PollingServiceIsOffline()
        {
            return _pollingServiceIsOffline;
        }

        /// <summary>
        /// Base constructor for the communication for sending data to authorities
        /// </summary>
        /// <param name="storage">Storage handler containing files</param>
        /// <param name="countrySpecificFunctions">Country-specific functions</param>
        /// <param name="logger"></param>
        /// <param name="isTestClient">internal use, only used during unit tests</param>
        /// <param name="errorSimulation">internal use, only used durin gunit tests</param>
        /// <param name="throwExceptionOnConnectionError"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public AuthorityCommunicationBase(CommunicationStorage storage, ICountrySpecificAuthorityCommunication countrySpecificFunctions, ILogger logger, bool isTestClient = false, ErrorSimulationMode errorSimulation = ErrorSimulationMode.None, bool throwExceptionOnConnectionError = true)
        {
            _communicationStorage = storage ?? throw new ArgumentNullException(nameof(storage));

            if (countrySpecificFunctions == null)
            {
                throw new ArgumentNullException(nameof(countrySpecificFunctions));
            }

            // for backwards compatibility, bulk processing is enabled by default
            // so SendDataPayloadStringCollection is assumed and if some new implementation
            // chose SendDataPayloadString, bulk processing has to be deactivated
            if (typeof(TPayload) == typeof(SendDataPayloadStringCollection))
            {
                _processInBulk = true;
            }

            // if countrySpecificFunctions is an implementation of AuthorityCommunicationBase
            // verify that delegates needed for sendData are not null
            if (countrySpecificFunctions is CountrySpecificAuthorityCommunicationBase<TResult, TPayload> specific)
            {
                if (specific.SendData == null)
                {
                    throw new ArgumentNullException(nameof(specific.SendData));

                }

                if (specific.ProcessResponse == null)
                {
                    throw new ArgumentNullException(nameof(specific.ProcessResponse));

                }

                if (specific.RespondToConnectionError == null)
                {
                    throw new ArgumentNullException(nameof(specific.RespondToConnectionError));
                }

                // this feature will only be needed in rare cases
                if (specific.spitQueueInChunks != null)
                {
                    _processInChunks = true;
                }
            }

            // Deferred implementations additionally need the delegates used by SendDataDeferred
            // and PollForResults.
            if (countrySpecificFunctions is AsyncCountrySpecificCommunication<TResult, TPayload, TIntermediateResult> async)
            {
                if (async.ProcessIntermediateResponse == null)
                {
                    throw new ArgumentNullException(nameof(async.ProcessIntermediateResponse));

                }

                if (async.GetRequestData == null)
                {
                    throw new ArgumentNullException(nameof(async.GetRequestData));

                }

                if (async.PollForData == null)
                {
                    throw new ArgumentNullException(nameof(async.PollForData));
                }

                if (async.RespondToPollingConnectionError == null)
                {
                    throw new ArgumentNullException(nameof(async.RespondToPollingConnectionError));
                }
            }


            // Chunks are groups of files in one bulk request, so a splitter together with a
            // single-file payload is rejected.
            if (!_processInBulk && _processInChunks)
            {
                throw new ArgumentException("Data can not be processed in chunks, since bulk processing has been disabled");
            }

            _countrySpecificFunctions = countrySpecificFunctions;
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            ErrorSimulation = errorSimulation;
            ThrowExceptionOnConnectionError = throwExceptionOnConnectionError;

            _isTestClient = isTestClient;
            // Every instance starts in the online state. The first failure therefore raises the
            // offline event, while the first success raises no online event.
            _serviceIsOffline = false;
        }


        /// <summary>
        /// default constructor for sending data to authorities
        /// </summary>
        /// <param name="fiscalFilePath">File to send to authorities - has to be located in the data/queue subdirectory of the communication.storage</param>
        /// <param name="additionalData">Country-specific additional data</param>
        /// <param name="error">null if no errors occured or the last error</param>
        /// <returns>Country-specific return value</returns>
        /// <exception cref="Exception"></exception>
        public TResult SendData(string fiscalFilePath, IDictionary<string, object> additionalData, out CommunicationsErrorResponse error)
        {
            // Synchronous and deferred sending are exclusive. The flag set through
            // UpdateAuthorityManagerForBackgroundWorkerUsage decides which public entry point is
            // allowed.
            if (_asynchronousResponseProcessingEnabled)
            {
                throw new Exception("If asynchronous processing is enabled, you have to call the function SendDataDeferred");
            }

            // The cast assumes the synchronous path, where the country-specific ProcessResponse
            // value is what SendDataInternal returns. It is the default value when the queue holds
            // no file matching fiscalFilePath.
            return (TResult)SendDataInternal(fiscalFilePath, additionalData, out error);
        }


        /// <summary>
        /// background processing variant of sendData
        /// </summary>
        /// <param name="fiscalFilePath">File to send to authorities - has to be located in the data/queue subdirectory of the communication.storage</param>
        /// <param name="additionalData">Country-specific additional data</param>
        /// <param name="error">null if no errors occured or the last error</param>
        /// <returns>Country-specific return value</returns>
        /// <exception cref="Exception"></exception>
        public TIntermediateResult SendDataDeferred(string fiscalFilePath, IDictionary<string, object> additionalData, out CommunicationsErrorResponse error)
        {
            // Mirror of the guard in SendData. Deferred results are TIntermediateResult values and
            // have to be collected later through PollForResults.
            if (!_asynchronousResponseProcessingEnabled)
            {
                throw new Exception("If asynchronous processing is disabled, you have to call the function sendData");
            }

            return (TIntermediateResult)SendDataInternal(fiscalFilePath, additionalData, out error);
        }

        /// <summary>
        /// SendData variant that throws an InvalidOperationException or gives back null if data can not be sent to authorities for any reason
        /// </summary>
        /// <param name="fiscalFilePath">File to send to authorities - has to be located in the data/queue subdirectory of the communication.storage</param>
        /// <param name="additionalData">Country-specific additional data</param>
        /// <param name="error">null if no errors occured or the last error</param>
        /// <returns>Country-specific return value or null</returns>
        /// <exception cref="InvalidOperationException"></exception>
        private object SendDataInternal(string fiscalFilePath, IDictionary<string, object> additionalData, out CommunicationsErrorResponse error)
        {
            object result = null;

            error = null;

            // The whole queue is resent on every call, not only fiscalFilePath. Older files that
            // failed earlier get another attempt together with the new one.
            var queue = _communicationStorage.GetQueuedFiscalFiles();

            // In synchronous mode an empty queue means the caller never queued its file, so this
            // is treated as misuse. In background mode it only means the worker ran early, and
            // null is returned with no error.
            if (!_asynchronousSendingToAuthoritiesEnabled && queue.Count == 0)
            {
                //send data was called before any file was put into queue
                throw new InvalidOperationException("No files to send to authorities found.");
            }
            else if (_asynchronousSendingToAuthoritiesEnabled && queue.Count == 0)
            {
                //BackgroundWorker may execute before file are ready to send
                _logger.LogInformation("sendData executed in a background thread and queue is empty.");
                error = null;
                return result;
            }

            var specific = _countrySpecificFunctions as CountrySpecificAuthorityCommunication<TResult, TPayload>;
            var asyncSpecific = _countrySpecificFunctions as AsyncCountrySpecificCommunication<TResult, TPayload, TIntermediateResult>;

            _logger.LogInformation(!_processInBulk
                ? (specific?.orderQueue != null || (asyncSpecific?.orderQueue != null)) ? $"{queue.Count} files to resend found, ordered in a country-specific order." : $"{queue.Count} files to resend found, old files will be sent first."
                : $"{queue.Count} files to resend found. Bulk sending enabled.");

            if (_processInChunks)
            {
                _logger.LogInformation("files will be processed in chunks.");
            }

            IOrderedEnumerable<string> orderedQueue;

            if (specific != null)
            {
                // A country-specific orderQueue replaces the default order completely. It also
                // receives fiscalFilePath and additionalData, so it can place the requested file
                // anywhere.
                orderedQueue = specific.orderQueue != null ? specific.orderQueue(queue, fiscalFilePath, additionalData) : OrderQueue(queue);
            }
            else
            {
                orderedQueue = (asyncSpecific!.orderQueue != null ? asyncSpecific.orderQueue(queue, fiscalFilePath, additionalData) : OrderQueue(queue))!;
            }

            //spits the queue into chunks
            if (_processInBulk)
            {
                //spits the queue into chunks
                IOrderedEnumerable<IOrderedEnumerable<string>> splitIntoChunks;

                if (_processInChunks)
                {
                    if (specific != null)
                    {
                        splitIntoChunks = specific.spitQueueInChunks(orderedQueue, fiscalFilePath, additionalData);
                    }
                    else
                    {
                        splitIntoChunks = asyncSpecific!.spitQueueInChunks(orderedQueue, fiscalFilePath, additionalData);
                    }
                }
                else
                {
                    // Without a splitter the entire ordered queue becomes one chunk. OrderBy with
                    // a constant key only produces the IOrderedEnumerable type; because the sort
                    // is stable, the single element and the file order inside it stay unchanged.
                    splitIntoChunks = new List<IOrderedEnumerable<string>> { orderedQueue }.OrderBy(_ => 1);
                }


                // The chunks are materialised once, so Take and the loop below do not run the
                // splitter again.
                IEnumerable<IOrderedEnumerable<string>> fiscalDeviceEnumerableList = splitIntoChunks.ToList();

                //splitted chunk into even smaller chunks because of asynchronous processing
                if (_asynchronousSendingToAuthoritiesEnabled && _maxSendRequestsPerCycle > 0)
                {
                    // In bulk mode the cap counts chunks, not files. For example, 3 chunks of 10
                    // files with a cap of 2 sends 20 files in this cycle, and the third chunk
                    // waits for the next call. A cap of 0 or less means no limit.
                    fiscalDeviceEnumerableList = fiscalDeviceEnumerableList.Take(_maxSendRequestsPerCycle);
                }

                foreach (var chunk in fiscalDeviceEnumerableList)
                {
                    try
                    {
                        // This flag decides whether the chunk's result becomes the return value
                        // and whether failures are rethrown to the caller. Chunks without the
                        // requested file only move files and never set the result.
                        var containsFiscalFilePath = !string.IsNullOrEmpty(fiscalFilePath) && chunk.Contains(fiscalFilePath);

                        string? response;

                        //simulate errors - only for testing purposes
                        if (ErrorSimulation == ErrorSimulationMode.Error && _isTestClient)
                        {
                            // In bulk mode the simulated "Error" is a ServerError. It therefore
                            // takes the offline branch below and not the per-file error branch,
                            // unlike the single-file simulation.
                            error = new CommunicationsErrorResponse()
                            {
                                ErrorType = AuthorityCommunicationError.ServerError,
                                StatusCode = 500,
                                Error = CommunicationsErrorResponse.ConnectionErrorString + "xxx"
                            };
                            response = "Error";
                        }
                        else if (ErrorSimulation == ErrorSimulationMode.ConnectionError && _isTestClient)
                        {
                            error = new CommunicationsErrorResponse()
                            {
                                ErrorType = AuthorityCommunicationError.ServerError,
                                StatusCode = 500,
                                Error = CommunicationsErrorResponse.ConnectionErrorString
                            };
                            // An empty response means no file is moved to the error folder for a
                            // simulated connection failure.
                            response = string.Empty;
                        }
                        else if (specific != null)
                        {
                            (response, error) = specific.SendData((TPayload)(object)new SendDataPayloadStringCollection(chunk), additionalData);
                        }
                        else
                        {
                            (response, error) = asyncSpecific.SendData((TPayload)(object)new SendDataPayloadStringCollection(chunk), additionalData);
                        }

                        // A ServerError or any status of 500 and above aborts the whole cycle. The
                        // chunk and all later chunks stay in the queue, and the country-specific
                        // RespondToConnectionError value is returned instead of a result.
                        if (error != null)
                        {
                            //server errors are for the whole batch -> abort
                            if (error.ErrorType == AuthorityCommunicationError.ServerError)
                            {
                                _logger.LogWarning(
                                    "Connection to authorities system broken, try to send files later.");

                                // The offline event fires only on the transition from online to
                                // offline. Repeated failures while already offline raise no
                                // further events.
                                if (!_serviceIsOffline)
                                {
                                    AuthorityServiceWentOffline?.Invoke(this, additionalData);
                                }

                                _serviceIsOffline = true;

                                if (specific != null)
                                {
                                    return specific.RespondToConnectionError(additionalData);
                                }

                                return asyncSpecific.RespondToConnectionError(additionalData);
                            }
                            // This catches 5xx responses that the country-specific code classified
                            // as something other than ServerError. The outcome is the same abort.
                            if (error.StatusCode >= 500)
                            {
                                // country-specific implementation deemed 5xx errors unrelated to the whole chunk processing
                                _logger.LogWarning(
                                    $"Connection to authorities system broken (HttpStatusCode {error.StatusCode}), try to send files later.");

                                if (!_serviceIsOffline)
                                {
                                    AuthorityServiceWentOffline?.Invoke(this, additionalData);
                                }

                                _serviceIsOffline = true;

                                if (specific != null)
                                {
                                    return specific.RespondToConnectionError(additionalData);
                                }

                                return asyncSpecific.RespondToConnectionError(additionalData);
                            }
                        }

                        // Reaching this point means the service answered without a 5xx error. An
                        // offline state is cleared, and the online event fires once on that
                        // transition.
                        if (_serviceIsOffline)
                        {
                            AuthorityServiceWentOnline?.Invoke(this, additionalData);
                        }

                        _serviceIsOffline = false;

                        //validation errors are for a single file only -> continue
                        if (error != null && error.ErrorType != AuthorityCommunicationError.ValidationError)
                        {
                            _logger.LogError(error.ToString());

                            // Files are moved to the error folder only when the authority sent a
                            // body. With an empty response the chunk stays queued for the next
                            // cycle.
                            if (!string.IsNullOrEmpty(response))
                            {
                                foreach (var item in chunk)
                                {
                                    var subFolder = AuthorityCommunicationFileNameHelpers.GetYearSubfolderFromFileName(item);
                                    // The boolean passed to MoveFiscalFile is true for every file
                                    // except the requested one. The error subfolder is chosen by
                                    // the year derived from each file name.
                                    _communicationStorage.MoveFiscalFile(item, new FileMoveInfo(item, CommunicationStorage.FileMoveReason.Error), response, item != fiscalFilePath, subFolder);
                                }
                            }

                            //throw exception in case something really went wrong
                            if (containsFiscalFilePath && (ThrowExceptionOnConnectionError || (error != null && error.ErrorType != AuthorityCommunicationError.ServerError && error.ErrorType != AuthorityCommunicationError.ConnectionError)))
                            {
                                throw new InvalidOperationException(error.ToString());
                            }

                            // A failed chunk that did not throw does not stop the remaining
                            // chunks.
                            continue;
                        }

                        //tell implementation what file was moved and to where
                        IDictionary<string, FileMoveInfo> fileMoveReasons = new Dictionary<string, FileMoveInfo>();

                        try
                        {
                            if (specific != null)
                            {
                                // In bulk mode no single file name is passed. The implementation
                                // receives the whole chunk list and reports a FileMoveInfo per
                                // file it wants moved; files missing from the dictionary stay
                                // where they are.
                                var (responseValue, responseHandled, moveFileReasons) = specific.ProcessResponse(response, null, containsFiscalFilePath, chunk.ToList(), additionalData);
                                fileMoveReasons = moveFileReasons;

                                if (containsFiscalFilePath)
                                {
                                    result = responseValue;
                                }

                                //move files to right folders before stop processing
                                foreach (var pair in fileMoveReasons)
                                {
                                    string? subFolder = null;

                                    // Accepted files are moved without a year subfolder. Success
                                    // and error files are filed under the year taken from the file
                                    // name.
                                    if (pair.Value.FileMoveReason != CommunicationStorage.FileMoveReason.Accepted)
                                    {
                                        subFolder = AuthorityCommunicationFileNameHelpers.GetYearSubfolderFromFileName(pair.Key);
                                    }

                                    _communicationStorage.MoveFiscalFile(pair.Key, pair.Value, response, false, subFolder);
                                }

                                // The files of this chunk are already moved. A false
                                // responseHandled only stops the chunks that follow.
                                if (!responseHandled)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Deferred counterpart of ProcessResponse. Accepted files in its
                                // result wait in the accepted folder for PollForResults.
                                var (responseValue, responseHandled, moveFileReasons) = asyncSpecific.ProcessIntermediateResponse(response, null, containsFiscalFilePath, chunk.ToList(), additionalData);
                                fileMoveReasons = moveFileReasons;

                                if (containsFiscalFilePath)
                                {
                                    result = responseValue;
                                }

                                //move files to right folders before stop processing
                                foreach (var pair in fileMoveReasons)
                                {
                                    string? subFolder = null;

                                    if (pair.Value.FileMoveReason != CommunicationStorage.FileMoveReason.Accepted)
                                    {
                                        subFolder = AuthorityCommunicationFileNameHelpers.GetYearSubfolderFromFileName(pair.Key);
                                    }

                                    _communicationStorage.MoveFiscalFile(pair.Key, pair.Value, response, false, subFolder);
                                }

                                if (!responseHandled)
                                {
                                    break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // If the exception came from ProcessResponse itself, the dictionary is
                            // still empty and nothing is moved. Otherwise files the implementation
                            // marked as Error are moved again before the exception propagates,
                            // including the requested file.
                            foreach (var pair in fileMoveReasons)
                            {
                                if (pair.Value.FileMoveReason == CommunicationStorage.FileMoveReason.Error)
                                {
                                    var subFolder = AuthorityCommunicationFileNameHelpers.GetYearSubfolderFromFileName(pair.Key);
                                    _communicationStorage.MoveFiscalFile(pair.Key, pair.Value, response, pair.Key != fiscalFilePath, subFolder);
                                }
                            }

                            throw;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception from a chunk is logged and ends the whole cycle. Later
                        // chunks remain queued.
                        _logger.LogError($"Error sending data to authorities: {e.Message}");
                        throw;
                    }
                }
            }
            else
            {
                // In single-file mode each file is sent on its own with a SendDataPayloadString
                // payload.
                var fiscalDeviceEnumerableList = orderedQueue.ToList();

                //splitted chunk into even smaller chunks because of asynchronous processing
                if (_asynchronousSendingToAuthoritiesEnabled && _maxSendRequestsPerCycle > 0)
                {
                    // Here the cap counts files. A cap of 0 or less sends the whole queue.
                    fiscalDeviceEnumerableList = fiscalDeviceEnumerableList.Take(_maxSendRequestsPerCycle).ToList();
                }

                foreach (var item in fiscalDeviceEnumerableList)
                {
                    // Exact string comparison, so the requested path must match the queued entry
                    // exactly.
                    bool containsFiscalFilePath = !string.IsNullOrEmpty(fiscalFilePath) && fiscalFilePath == item;

                    string? response;

                    //simulate errors - only for testing purposes
                    if (ErrorSimulation == ErrorSimulationMode.Error && _isTestClient)
                    {
                        // Unlike bulk mode, the simulated "Error" is a ValidationError. It reaches
                        // ProcessResponse with the body "Error" instead of aborting the cycle.
                        error = new CommunicationsErrorResponse()
                        {
                            ErrorType = AuthorityCommunicationError.ValidationError,
                            StatusCode = 400,
                            Error = CommunicationsErrorResponse.ConnectionErrorString + "xxx"
                        };
                        response = "Error";
                    }
                    else if (ErrorSimulation == ErrorSimulationMode.ConnectionError && _isTestClient)
                    {
                        error = new CommunicationsErrorResponse()
                        {
                            ErrorType = AuthorityCommunicationError.ServerError,
                            StatusCode = 500,
                            Error = CommunicationsErrorResponse.ConnectionErrorString
                        };
                        response = string.Empty;
                    }
                    else if (specific != null)
                    {
                        (response, error) = specific.SendData((TPayload)(object)new SendDataPayloadString(item), additionalData);
                    }
                    else
                    {
                        (response, error) = asyncSpecific.SendData((TPayload)(object)new SendDataPayloadString(item), additionalData);
                    }



                    if (error != null)
                    {
                        //server errors are for the whole batch -> abort
                        if (error.ErrorType is AuthorityCommunicationError.ConnectionError or AuthorityCommunicationError.ServerError)
                        {
                            _logger.LogWarning("Connection to authorities system broken, try to send file '" + item + "' later.");

                            if (!_serviceIsOffline)
                            {
                                AuthorityServiceWentOffline?.Invoke(this, additionalData);
                            }

                            _serviceIsOffline = true;

                            if (specific != null)
                            {
                                return specific.RespondToConnectionError(additionalData);
                            }

                            return asyncSpecific.RespondToConnectionError(additionalData);

                        }
                    }

                    // 5xx responses with another error type abort the cycle the same way.
                    if (error != null && error.StatusCode >= 500)
                    {
                        // country-specific implementation deemed 5xx errors unrelated to the whole chunk processing
                        _logger.LogWarning(
                            $"Connection to authorities system broken (HttpStatusCode {error.StatusCode}), try to send files later.");

                        if (!_serviceIsOffline)
                        {
                            AuthorityServiceWentOffline?.Invoke(this, additionalData);
                        }

                        _serviceIsOffline = true;

                        if (specific != null)
                        {
                            return specific.RespondToConnectionError(additionalData);
                        }

                        return asyncSpecific.RespondToConnectionError(additionalData);

                    }

                    // The service answered without a 5xx error, so an offline state ends here and
                    // the online event fires once.
                    if (_serviceIsOffline)
                    {
                        AuthorityServiceWentOnline?.Invoke(this, additionalData);
                    }

                    _serviceIsOffline = false;

                    //validation errors are for a single file only -> continue
                    if (error != null && error.ErrorType != AuthorityCommunicationError.ValidationError)
                    {
                        _logger.LogError(error.ToString());

                        if (!string.IsNullOrEmpty(response))
                        {
                            var yearSubfolder = AuthorityCommunicationFileNameHelpers.GetYearSubfolderFromFileName(item);
                            // The flag is false only for the requested file. Without a response
                            // body the file stays in the queue.
                            _communicationStorage.MoveFiscalFile(item, new FileMoveInfo(item, CommunicationStorage.FileMoveReason.Error), response, !containsFiscalFilePath, yearSubfolder);
                        }

                        //throw exception in case something really went wrong
                        if (containsFiscalFilePath && ThrowExceptionOnConnectionError)
                        {
                            throw new InvalidOperationException(error.ToString());
                        }
                    }
                    else
                    {
                        //tell implementation what file was moved and to where
                        IDictionary<string, FileMoveInfo> fileMoveReasons = new Dictionary<string, FileMoveInfo>();

                        try
                        {
                            if (specific != null)
                            {
                                (var responseValue, bool responseHandled, fileMoveReasons) = specific.ProcessResponse(response, item, containsFiscalFilePath, new List<string> { item }, additionalData);

                                //external specs if further response processing is needed
                                if (containsFiscalFilePath)
                                {
                                    result = responseValue;
                                }

                                //an exception should be thrown if file was not affected at all
                                if (!fileMoveReasons.ContainsKey(item))
                                {
                                    throw new Exception("You are processing a single file and did not return a FileMoveInfo object for that file (has to be included in moveFileReasons)");
                                }

                                //move files to right folders before stop processing
                                string? subFolder = null;

                                // Accepted files stay without a year subfolder. Others go under
                                // the year derived from the file name.
                                if (fileMoveReasons[item].FileMoveReason != CommunicationStorage.FileMoveReason.Accepted)
                                {
                                    subFolder = AuthorityCommunicationFileNameHelpers.GetYearSubfolderFromFileName(item);
                                }

                                _communicationStorage.MoveFiscalFile(item, fileMoveReasons[item], response, false, subFolder);

                                // The current file is already moved. Remaining files stay queued
                                // until the next call.
                                if (!responseHandled)
                                {
                                    break;
                                }
                            }
                            else
                            {

                                (var responseValue, bool responseHandled, fileMoveReasons) = asyncSpecific.ProcessIntermediateResponse(response, item, containsFiscalFilePath, new List<string> { item }, additionalData);

                                if (containsFiscalFilePath)
                                {
                                    result = responseValue;
                                }

                                //an exception should be thrown if file was not affected at all
                                if (!fileMoveReasons.ContainsKey(item))
                                {
                                    throw new Exception("You are processing a single file and did not return a FileMoveInfo object for that file (has to be included in moveFileReasons)");
                                }

                                //move file to its folder
                                string? subFolder = null;

                                if (fileMoveReasons[item].FileMoveReason != CommunicationStorage.FileMoveReason.Accepted)
                                {
                                    subFolder = AuthorityCommunicationFileNameHelpers
                                        .GetYearSubfolderFromFileName(item);
                                }

                                _communicationStorage.MoveFiscalFile(item, fileMoveReasons[item], response,
                                    false, subFolder);

                                if (!responseHandled)
                                {
                                    break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // If processing threw before returning a dictionary, or without an
                            // entry for this file, the reason counts as Nothing and the file is
                            // left in place.
                            var fileReason = fileMoveReasons.ContainsKey(item) ? fileMoveReasons[item].FileMoveReason : CommunicationStorage.FileMoveReason.Nothing;

                            if (fileReason == CommunicationStorage.FileMoveReason.Error)
                            {
                                var subFolder = AuthorityCommunicationFileNameHelpers.GetYearSubfolderFromFileName(item);
                                _communicationStorage.MoveFiscalFile(item, fileMoveReasons[item], response, !containsFiscalFilePath, subFolder);
                            }

                            throw;
                        }
                    }
                }

            }

            return result;

        }

        /// <summary>
        /// Asynchronous response processing - results of SendData will be processed later
        /// </summary>
        /// <param name="additionalData">Country-specific additional data</param>
        /// <param name="error">null if no error occured or the last error</param>
        /// <returns>list of queue items. a queue item is combination of a list of filenames and the results for the queue</returns>
        /// <exception cref="Exception"></exception>
        public IEnumerable<(IEnumerable<string>, TResult)> PollForResults(IDictionary<string, object> additionalData, out CommunicationsErrorResponse error)
        {
            var result = new List<(IEnumerable<string>, TResult)>();
            error = null;

            if (!_asynchronousResponseProcessingEnabled)
            {
                throw new Exception("Asynchronous response processing is not enabled");
            }

            // Polling works only on files a deferred send moved to the accepted folder. Queued
            // files are never polled.
            var queue = _communicationStorage.GetAcceptedFiscalFiles();

            if (queue.Count == 0)
            {
                //no accepted files are waiting for results
                _logger.LogInformation("PollForResults executed in a background thread and queue is empty.");
                error = null;
                return result;
            }

            // The type check comes after the empty-queue return. A synchronous implementation
            // therefore fails here only when accepted files exist.
            if (_countrySpecificFunctions is not AsyncCountrySpecificCommunication<TResult, TPayload, TIntermediateResult> specific)
            {
                throw new Exception("Wrong type of countryspecific authority communications object was used. Needed: AsyncCountrySpecificCommunication");
            }

            // The implementation groups accepted files into polling requests. Each element carries
            // its own AffectedFiles.
            var requestDataForPolling = specific.GetRequestData(queue, additionalData);

            var orderedRequestData = requestDataForPolling;

            //splitted chunk into even smaller chunks because of asynchronous processing
            if (_maxPollRequestsPerCycle > 0 && _maxPollRequestsPerCycle < requestDataForPolling.Count())
            {
                orderedRequestData = requestDataForPolling.Take(_maxPollRequestsPerCycle);
            }

            foreach (var element in orderedRequestData)
            {

                string? response;

                //simulate errors - only for testing purposes
                if (PollingErrorSimulation == ErrorSimulationMode.Error && _isTestClient)
                {
                    error = new CommunicationsErrorResponse()
                    {
                        ErrorType = AuthorityCommunicationError.ServerError,
                        StatusCode = 500,
                        Error = CommunicationsErrorResponse.ConnectionErrorString + "xxx"
                    };
                    response = "Error";
                }
                else if (PollingErrorSimulation == ErrorSimulationMode.ConnectionError && _isTestClient)
                {
                    error = new CommunicationsErrorResponse()
                    {
                        ErrorType = AuthorityCommunicationError.ServerError,
                        StatusCode = 500,
                        Error = CommunicationsErrorResponse.ConnectionErrorString
                    };
                    response = string.Empty;
                }
                else
                {
                    (response, error) = specific.PollForData(element);
                }

                //server errors are for the whole batch -> abort
                if (error is { ErrorType: AuthorityCommunicationError.ServerError })
                {
                    // The offline flag and event for polling are separate from those for sending,
                    // so one service can be down while the other works.
                    _logger.LogWarning("Connection to authorities system broken, try to poll for responses later.");
                    if (!_pollingServiceIsOffline)
                    {
                        PollingServiceWentOffline?.Invoke(this, additionalData);
                    }

                    _pollingServiceIsOffline = true;
                    specific.RespondToPollingConnectionError(additionalData);
                    return result;
                }
                else if (error is {StatusCode: >= 500})
                {
                    _logger.LogWarning(
                        $"Connection to authorities system broken (HttpStatusCode {error.StatusCode}), try to queue for responses later.");

                    if (!_pollingServiceIsOffline)
                    {
                        PollingServiceWentOffline?.Invoke(this, additionalData);
                    }

                    _pollingServiceIsOffline = true;

                    specific.RespondToPollingConnectionError(additionalData);
                    return result;
                }
                else
                {
                    // Any answer without a ServerError or a 5xx status counts as recovery, and the
                    // polling online event fires once on that transition.
                    if (_pollingServiceIsOffline)
                    {
                        PollingServiceWentOnline?.Invoke(this, additionalData);
                    }

                    _pollingServiceIsOffline = false;
                }

                //validation errors are for a single file only -> continue
                if (error != null && error.ErrorType != AuthorityCommunicationError.ValidationError)
                {
                    _logger.LogError(error.ToString());

                    if (!string.IsNullOrEmpty(response))
                    {
                        foreach (var item in element.AffectedFiles)
                        {
                            var yearSubfolder = AuthorityCommunicationFileNameHelpers
                                .GetYearSubfolderFromFileName(item);
                            _communicationStorage.MoveFiscalFile(item,
                                new FileMoveInfo(item, CommunicationStorage.FileMoveReason.Error), response, false,
                                yearSubfolder);
                        }
                    }
                }
                else
                {
                    //tell implementation what file was moved and to where
                    IDictionary<string, FileMoveInfo> fileMoveReasons = new Dictionary<string, FileMoveInfo>();

                    try
                    {
                        (var responseValue, bool responseHandled, fileMoveReasons) = specific.ProcessResponse(response, null, false, element.AffectedFiles, additionalData);

                        // The result is recorded before files are moved. It stays in the list even
                        // if a move below throws.
                        result.Add((element.AffectedFiles, responseValue));

                        //move files in dictionary
                        foreach (var item in fileMoveReasons)
                        {
                            var yearSubfolder = AuthorityCommunicationFileNameHelpers
                                .GetYearSubfolderFromFileName(item.Key);

                            // Only Success and Error leave the accepted folder. Any other reason
                            // keeps the file there for another poll.
                            if (item.Value.FileMoveReason == CommunicationStorage.FileMoveReason.Success)
                            {
                                _communicationStorage.MoveFiscalFile(item.Key,
                                    new FileMoveInfo(item.Key,
                                        CommunicationStorage.FileMoveReason.Success), response, false,
                                    yearSubfolder);
                            }
                            else if (item.Value.FileMoveReason == CommunicationStorage.FileMoveReason.Error)
                            {
                                _communicationStorage.MoveFiscalFile(item.Key,
                                    new FileMoveInfo(item.Key,
                                        CommunicationStorage.FileMoveReason.Error), response, false,
                                    yearSubfolder);
                            }

                            
                        }

                        // A false responseHandled stops polling the remaining requests but keeps
                        // the results already collected for the return value.
                        if (!responseHandled)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // Files marked Error are moved before the exception propagates. The
                        // collected results are lost with the exception.
                        foreach (var item in fileMoveReasons)
                        {
                            if (item.Value.FileMoveReason == CommunicationStorage.FileMoveReason.Error)
                            {
                                var yearSubfolder = AuthorityCommunicationFileNameHelpers
                                    .GetYearSubfolderFromFileName(item.Key);
                                _communicationStorage.MoveFiscalFile(item.Key,
                                    new FileMoveInfo(item.Key, CommunicationStorage.FileMoveReason.Error),
                                    response, false, yearSubfolder);
                            }
                        }

                        throw;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Queue in the fiscal device communication containing fiscal data that has to be sent to authorities.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetFilesInQueue()
        {
            return _communicationStorage.GetQueuedFiscalFiles();
        }

        /// <summary>
        /// Files that could not be transfered because of validation or connection errors
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetErrorFiles()
        {
            return _communicationStorage.GetErrorFiscalFiles();
        }

        /// <summary>
        /// Old files will be sent first.
        /// </summary>
        /// <param name="queuedItemsToSend"></param>
        /// <returns></returns>
        private IOrderedEnumerable<string> OrderQueue(IEnumerable<string> queuedItemsToSend)
        {
            // The ordering is a plain string sort of the paths. Old files come first only if file
            // names sort chronologically.
            return queuedItemsToSend.OrderBy(o => o);
        }

        /// <summary>
        /// Background worker may be used after initialization
        /// </summary>
        /// <param name="asynchronousSendingToAuthoritiesEnabled"></param>
        /// <param name="asynchronousResponseProcessingEnabled"></param>
        /// <param name="maxSendRequestsPerCycle"></param>
        /// <param name="maxPollRequestsPerCycle"></param>
        public void UpdateAuthorityManagerForBackgroundWorkerUsage(bool asynchronousSendingToAuthoritiesEnabled, bool asynchronousResponseProcessingEnabled, int maxSendRequestsPerCycle, int maxPollRequestsPerCycle)
        {
            // The new settings apply from the next SendData, SendDataDeferred or PollForResults
            // call. Enabling asynchronous response processing makes SendData throw from then on.
            _asynchronousSendingToAuthoritiesEnabled = asynchronousSendingToAuthoritiesEnabled;
            _asynchronousResponseProcessingEnabled = asynchronousResponseProcessingEnabled;
            _maxSendRequestsPerCycle = maxSendRequestsPerCycle;
            _maxPollRequestsPerCycle = maxPollRequestsPerCycle;
        }

    }
}
