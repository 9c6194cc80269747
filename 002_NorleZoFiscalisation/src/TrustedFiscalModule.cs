/*
 * Wraps an underlying fiscal module, checking client state, input and cloud preconditions before
 * forwarding calls to it. Moving a client to cloud fiscalisation checks local conditions, marks
 * the client as moved in the repository and in memory, asks the cloud to prepare, and polls its
 * state. On "Finished" it activates the client through a REST PUT and then finalizes. On an
 * "Error" state it rolls the moved flag back. Decommissioning validates a NullReceipt end
 * document, forwards it, and records one shared timestamp in the cloud, the client and the
 * repository. Document creation uses a document GUID so a repeated request returns its stored
 * result, and attaches a receipt id taken from local storage or recovered from the cloud.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using RestSharp;
using RestSharp.Authenticators;
using NorleZo.Common;
using NorleZo.Common.Licensing;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage.DocumentStorage;

namespace NorleZo.Fiscalisation;


    /// <summary>
    /// Provides A Wrapper Around The FiscalModuleImplementation for enhanced fiscalisation security
    ///
    /// Provides Access To Move To Cloud
    ///
    /// </summary>
    public sealed partial class TrustedFiscalModule : TrustedFiscalModuleBase, IDisposable
    {  
        /// <summary> 
        /// forwarding
        /// </summary>
        /// <param name="importFile"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <param name="param3"></param>
        /// <param name="param4"></param>
        /// <param name="param5"></param>
        public void MigrateClientFile([Required] string importFile, string param1 = null, string param2 = null, string param3 = null,
            string param4 = null, string param5 = null)
        {
            // An empty string is rejected here too, with the same ArgumentNullException as null.
            if (string.IsNullOrEmpty(importFile))
            {
                throw new ArgumentNullException(nameof(importFile));
            }

            if (!File.Exists(importFile))
            {
                throw new FileNotFoundException($"File '{importFile}' not found.", importFile);
            }

            // Migration is only allowed before initialization. This check runs after the file
            // check, so a missing file is reported first.
            if (FiscalClientStatus.State != FiscalClientState.NotInitialized)
            {
                throw new InvalidDataException($"Fiscal client with id '{Client.UniqueClientId}' not in state NotInitialized.");   
            }
            
            // Both optional parameters and the file path are passed on unchanged; this wrapper
            // adds only the three guards above.
            _fiscalModule.MigrateClientFile(importFile, param1, param2, param3, param4, param5);
        }

        /// <summary>
        /// MoveClientToCloudFiscalisation
        /// </summary>
        public string MoveClientToCloudFiscalisation()
        {
            // Every path either returns early with a message or sets this value. The
            // post-processing below then decides from it whether to roll back, activate or just
            // return it.
            string result = string.Empty;
            CloudConnector client = null;

            // check if client moved
            if (FiscalClient.MovedToCloud)
            {
                // already moved, check state
                client = new CloudConnector(_logger, nameof(TrustedFiscalModule), _fiscalModule.CloudService?.ProxyConfiguration);
                // An already moved client only queries the remote state. If that state reads
                // "Finished", the activation and finalize block below runs again for it.
                client.Authenticate(_cloudApiKey, _cloudApiSecret);
                result = client.Get<string>($"moveToCloud/{Client.UniqueClientId.ToString()}/state");
            }
            else
            {
                var fiscalClientStatus = FiscalClientStatus;
                // These three checks run in order, and each returns a message string instead of
                // throwing. Nothing has been changed yet when they fail.
                if (!fiscalClientStatus.CloudConnectionPossible)
                {
                    return "Can't move to cloud because client isn't connected with cloud!";
                }

                if (fiscalClientStatus.CloudMessagesQueued > 0)
                {
                    // e.g. audit log
                    return "Can't move to cloud because Queued Messages exists!";
                }

                // Any last document returned here blocks the move. The caller must close it before
                // retrying.
                var lastDocument = GetLastDocument(true);
                if (lastDocument != null)
                {
                    return "Can't move because Closing is required!";
                }

                // update fiscal client repository
                _updateMovedToCloud.Invoke(true);

                // update credentials
                FiscalClient.MovedToCloud = true;

                // delete recv, send and local restore files
                var storageProvider = FiscalStorageProvider.DocumentStorageProvider;
                // Only local document storage gets its end-of-day files cleaned; other providers
                // are left as they are.
                if (storageProvider is LocalDocumentStorageProvider localStorageProvider)
                {
                    localStorageProvider.CleanEodDocuments(_fiscalModule, Client, _cloudApiKey, _cloudApiSecret);
                }

                // prepare client for fiscalisation
                client = new CloudConnector(_logger, nameof(TrustedFiscalModule), _fiscalModule.CloudService?.ProxyConfiguration);
                client.Authenticate(_cloudApiKey, _cloudApiSecret);
                // A false start result skips polling and sets the message below. That message does
                // not start with "Error", so the rollback further down does not run for it.
                bool startResult = client.Post<bool>($"moveToCloud/{Client.UniqueClientId.ToString()}/start", null);
                if (startResult)
                {
                    // Polls every five seconds. The loop ends only when the state equals
                    // "Finished" or begins with "Error"; any other state string keeps it polling.
                    do
                    {
                        Task.Delay(5000).Wait();
                        // check if prepare is finished
                        result = client.Get<string>($"moveToCloud/{Client.UniqueClientId.ToString()}/state");
                        if (result.StartsWith("Error"))
                        {
                            break;
                        }
                    } while (result != "Finished");
                }
                else
                {
                    result = "Movement can't be started in cloud!";
                }
            }

            // This runs for both branches. An "Error…" state from polling or from the
            // already-moved query resets the repository and the in-memory flag, so the client can
            // fiscalise locally again.
            if (result.StartsWith("Error"))
            {
                // abort here .... unlock client for local fiscalisation
                _updateMovedToCloud.Invoke(false);

                // update credentials
                FiscalClient.MovedToCloud = false;
            }
            else if (result == "Finished")
            {
                // move!!!
                RestClient restClient = new RestClient(NorleZoCloudUrl.FiscalCloudServiceUrl);
                // Activation uses a separate RestSharp client with basic authentication against
                // the fiscal cloud service URL, not the CloudConnector session opened above.
                restClient.Authenticator = new HttpBasicAuthenticator(_cloudApiKey, _cloudApiSecret);
                // The client id, license consumer, store and terminal numbers, and the API key go
                // into the path and query; the secret is sent as the JSON body.
                RestRequest request = new RestRequest($"/management/clients/byCloud/{Client.UniqueClientId.ToString()}/move?licenseConsumerId={FiscalClient.LicenseConsumerId}&storeNumber={FiscalClient.StoreNumber}&terminalNumber={FiscalClient.TerminalNumber}&cloudApiKey={_cloudApiKey}", DataFormat.Json);
                request.AddBody(_cloudApiSecret);
                var response = restClient.Put(request);
                
                // When activation fails, this returns at once. Finalize is skipped and the moved
                // flag stays true.
                if (!response.IsSuccessful)
                {
                    return "Error failed to activate client in Cloud, Try MoveClientToByCloud at cloudfiscalisation";
                }

                // Finalize is sent first, and the state is then read again. The caller receives
                // that fresh state rather than "Finished".
                client.Put($"moveToCloud/{Client.UniqueClientId.ToString()}/finalize", null);
                result = client.Get<string>($"moveToCloud/{Client.UniqueClientId.ToString()}/state");
            }

            return result;
        }

        /// <summary>
        /// GetStartDocument
        /// </summary>
        /// <param name="bookDate"></param>
        /// <param name="user"></param>   
        public Document GetStartDocument(DateTimeOffset? bookDate = null, User user = null)
        {
            if (ModulImplementation != null)
            {
              // Returns the start document built by the implementation for the optional book date
              // and user.
              return ModulImplementation.GetStartDocument(bookDate, user);
            }
            else
            {
                // A missing implementation is reported as an invalid object state rather than as a
                // null reference.
                throw new InvalidOperationException("Fiscal module implementation is null.");
            }
        }

        /// <summary>
        /// DecommissionClient
        /// </summary>
        /// <param name="endDocument"></param>
        /// <returns></returns>
        public FiscalResponse DecommissionClient(Document endDocument)
        {
            if (endDocument == null)
            {
                throw new ArgumentNullException(nameof(endDocument));
            }
            // The end document must belong to this module's client.
            if (endDocument.UniqueClientId != UniqueClientId)
            {
                throw new ArgumentOutOfRangeException(nameof(UniqueClientId),
                    $"UniqueClientId doesn't match internal clientId!");
            }

            // Only a NullReceipt can serve as the end document.
            if (endDocument.DocumentType != DocumentType.NullReceipt)
            {
                throw new ArgumentOutOfRangeException(nameof(endDocument),
                    $"Document type of startDocument must be NullReceipt.");
            }

            // Decommissioned and uninitialized clients are rejected before the document is
            // touched.
            _ValidateAlreadyDecommissioned();
            _ValidateNotYetInitialized();

            // Captured before validation and forwarding. It is later stamped into the response as
            // the request time.
            var requestTime = DateTime.Now;
            if (endDocument.FiscalDocumentStartTime == null)
            {
                // A missing start time is filled in as Unix seconds, for example 1700000000,
                // before validation, so validation sees a complete document.
                endDocument.FiscalDocumentStartTime = DateTimeOffset.Now.ToUnixTimeSeconds();
            }
            var validationResult = ValidateDocument(endDocument);
            // Only Error-level entries abort here. Warnings travel with the response through
            // ValidationResult.
            if (validationResult.Count(w => w.ErrorLevel == Common.Validation.ErrorLevel.Error) > 0)
            {
                throw new ValidationException("One or more document validation error occured!");
            }

            // decommission on fiscal module
            FiscalResponse result = _fiscalModule.DecommissionClient(endDocument);

            // decommission on cloud
            DateTimeOffset utcDateTimeNow = DateTimeOffset.Now;

            // Cloud notification only happens when the cloud archive is enabled. The module has
            // already decommissioned at this point, so an exception rethrown below leaves
            // DecommissionedDate and the repository unchanged.
            if (_fiscalModule.CloudArchive)
            {
                try
                {
                    CloudConnector client = new CloudConnector(_logger, nameof(TrustedFiscalModule), _fiscalModule.CloudService?.ProxyConfiguration);
                    client.Authenticate(_cloudApiKey, _cloudApiSecret);
                    // The date is sent in round-trip "O" format, including its local offset, and
                    // URI-escaped because "+" and ":" appear in it.
                    var deviceInfoResult = client.Post<string>($"masterdata/terminals/{Client.UniqueClientId.ToString()}/decommissionDate?decommissioningDate={Uri.EscapeDataString(utcDateTimeNow.ToString("O"))}", null);
                    client.SignOut();
                }
                catch (System.Security.SecurityException ex)
                {
                    // authentication error
                    _logger.LogError(ex, "Cannot authenticate to norlezo cloud with given credentials.");
                    // After an authentication failure, the connect flag and both credentials are
                    // cleared. Later cloud calls on this instance then run with empty credentials.
                    _cloudCanConnect = false;
                    _cloudApiKey = string.Empty;
                    _cloudApiSecret = string.Empty;
                    throw;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Cannot connect to cloud");
                    throw;
                }
            }

            // The same timestamp sent to the cloud is stored on the client and passed to the
            // repository callback, so all three agree.
            Client.DecommissionedDate = utcDateTimeNow;

            // update fiscal client repository
            _updateDecommissioningDate.Invoke(utcDateTimeNow);

            // The result is passed through _AddCountryAgnosticData with the request time captured
            // earlier, and the returned value is kept.
            result = _AddCountryAgnosticData(result, requestTime);

            // add validation result
            if (result != null)
            {
                // Warnings from validation are attached so callers can see them even though
                // decommissioning succeeded.
                result.ValidationResult = validationResult;
            }

            return result;
        }

        /// <summary>
        ///  DisplayText
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <param name="user"></param>
        public void DisplayText(string line1, string line2, User user = null)
        {
            // A plain pass-through of both display lines and the optional user.
            _fiscalModule.DisplayText(line1, line2, user);
        }

        /// <summary> 
        /// OpenDrawer
        ///  </summary>
        /// <param name="user"></param> 
        public void OpenDrawer(User user)
        {
            _fiscalModule.OpenDrawer(user);
        }

        /// <summary>
        /// Forwarding
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <param name="index"></param>
        public void UploadPrinterGraphics(string directoryPath, int index)
        {
            _fiscalModule.UploadPrinterGraphics(directoryPath, index);
        }

        /// <summary>
        /// RestoreByCloudInitializeClient
        /// </summary>
        public void RestoreByCloudInitializeClient()
        {
            ModulImplementation.RestoreByCloudInitializeClient();
        }

        /// <summary>
        /// CreateDocument
        /// </summary>
        /// <param name="documentType"></param>
        /// <param name="documentGuid"></param>
        /// <returns></returns>
        public FiscalResponse CreateDocument(DocumentType documentType, Guid? documentGuid = null)
        {
            _logger.LogInformation("Creating document of type '" + documentType.ToString() + "' for client with id '" + UniqueClientId.ToString() + "'.");
            
            // This type is refused before any state checks or storage work happens.
            if (documentType == DocumentType.MiscellaneousNonFiscal)
            {
                throw new NotSupportedException("Document type MiscellaneousNonFiscal not supported.");
            }

            _ValidateAlreadyDecommissioned();
            _ValidateNotYetInitialized();
     
            // Check if document is already processed.
            if (documentGuid.HasValue)
            {
                // StoreCreatedDocument returns false when this GUID is already known, and hands
                // back the stored result. For a new GUID it records the GUID and creation goes
                // ahead.
                _logger.LogTrace("Create document {documentGuid}.", documentGuid.Value);
                // result already exist, return
                if (!FiscalStorageProvider.DocumentStorageProvider.StoreCreatedDocument(documentGuid.Value, out FiscalResponse existingResult)) 
                {
                    _logger.LogTrace("Document {documentGuid} already exists.", documentGuid.Value);
                    return existingResult;
                }
            }

            // Execute fiscal module.
            var requestTime = DateTime.Now;
            _logger.LogDebug("Create document for type '" + documentType + "'.");

	        // The underlying module creates the document; everything after this only adds receipt
	        // id, timing and storage to its response.
	        FiscalResponse result = _fiscalModule.CreateDocument(documentType);
            
            if (result != null)
            {
                // Receipt ids are generated only for clients with a global short id; otherwise the
                // response has no NorleZo receipt id.
                if (!string.IsNullOrEmpty(FiscalClient.GlobalShortId))
                {
                    // Generate and assign unique receipt id.
                    _logger.LogTrace("GetNextUniqueReceiptId: {GlobalShortId}.", FiscalClient.GlobalShortId);
                    string newUniqueReceiptIdBase62;
					// The local provider is asked first. It returns the readable receipt id and,
					// through the out parameter, the same counter in base62.
					string nextNorleZoNumber = FiscalStorageProvider.UniqueReceiptIdProvider.GetNextUniqueReceiptId(FiscalClient.GlobalShortId, out newUniqueReceiptIdBase62);
                    if (string.IsNullOrEmpty(nextNorleZoNumber))
                    {
                    	// An empty local result triggers recovery from the cloud backup. If that
                    	// also fails, a warning is added and the document is still returned
                    	// without a receipt id.
                    	nextNorleZoNumber = _GetNextUniqueReceiptIdFromCloud(FiscalClient.GlobalShortId, out newUniqueReceiptIdBase62);
                    	if (string.IsNullOrEmpty(nextNorleZoNumber))
						{
							if (result.ValidationResult == null)
							{
								result.ValidationResult = new List<DocumentValidationError>();
							}
	                    	result.ValidationResult.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Warning, DocumentLevel.Document, "Could not generate unique receipt id.", "TrustedFiscalModule.CreateDocument"));
						}
                    }
                    
                    if (!string.IsNullOrEmpty(nextNorleZoNumber))
					{
	                    _logger.LogTrace("_UpdateUniqueReceiptIdAtCloud: {UniqueReceiptIdBase62}.", newUniqueReceiptIdBase62);
                    	// Both the local and the cloud path push the new base62 counter to the
                    	// cloud before the id is set on the response.
                    	_UpdateUniqueReceiptIdAtCloud(newUniqueReceiptIdBase62);
                    	result.NorleZoReceiptId = nextNorleZoNumber;
					}
				}

                // The response records when the request started and when it completed, both in
                // local time.
                result.RequestTime = requestTime;
                result.RequestCompletionTime = DateTime.Now;
            }

            // Finally store it
            if (documentGuid.HasValue)
			{
                _logger.LogTrace("UpdateCreatedDocument: {documentGuid}.", documentGuid.Value);
				// The stored entry for the GUID is replaced with the final response, so a repeated
				// request returns this same result. This happens even when the result is null.
				FiscalStorageProvider.DocumentStorageProvider.UpdateCreatedDocument(documentGuid.Value, result);
			}

            return result;
        }

        private string _GetNextUniqueReceiptIdFromCloud(string globalShortId, out string uniqueReceiptIdBase62)
        {
            // Set first so that every early return and the catch leave the out value null.
            uniqueReceiptIdBase62 = null;

            // Recovery needs both an enabled cloud archive and a possible cloud connection;
            // otherwise it logs a warning and returns null.
            if (!_fiscalModule.CloudArchive || !FiscalClientStatus.CloudConnectionPossible)
            {
                _logger.LogWarning("Cannot read unique receipt id from cloud: cloud archive not enabled or not connected.");
                return null;
            }

            try
            {
                List<string> licenses = ClientLicensing.GetClientLicenseAccessLicenses(FiscalClient.UniqueClientId, FiscalClient.LicenseConsumerId, FiscalClient.LicenseKey);
                // The first license whose id starts with "CloudArchive" is used as the access
                // license for the cloud client.
                string cloudArchiveLicenseId = licenses?.FirstOrDefault(w => w.StartsWith("CloudArchive"));
                if (string.IsNullOrEmpty(cloudArchiveLicenseId))
                {
                    _logger.LogWarning("Cannot read unique receipt id from cloud: no cloud archive license found.");
                    return null;
                }

                // The cloud client is built with the client storage path and the module's proxy
                // configuration, if there is one.
                CloudClient cloudClient = new CloudClient(_logger, GetClientStoragePath(), _fiscalModule.CloudService?.ProxyConfiguration);
                CloudClientSettings cloudClientSettings = new CloudClientSettings()
                { UniqueClientId = FiscalClient.UniqueClientId, AccessKey = _cloudApiKey, AccessSecret = _cloudApiSecret, AccessLicenseId = cloudArchiveLicenseId };
                string lastUniqueReceiptIdBase62 = cloudClient.GetUniqueReceiptId(cloudClientSettings);

                if (string.IsNullOrEmpty(lastUniqueReceiptIdBase62))
                {
                    _logger.LogWarning("Cloud returned empty unique receipt id.");
                    return null;
                }

                // The last stored counter is decoded from base62 into an unsigned 32-bit value,
                // which the provider then uses to derive the next id.
                uint lastUniqueReceiptId = lastUniqueReceiptIdBase62.FromBase62<uint>();

                // The provider computes the next id after the recovered value. It returns both the
                // readable id and the new base62 counter, which the caller then syncs back to the
                // cloud.
                var norleZoReceiptId = FiscalStorageProvider.UniqueReceiptIdProvider.GetNextUniqueReceiptIdFromLastId(globalShortId, lastUniqueReceiptId, out uniqueReceiptIdBase62);
                if (!string.IsNullOrEmpty(norleZoReceiptId))
                {
                    _logger.LogInformation("NorleZo receipt id recovered from cloud backup with value '" + norleZoReceiptId + "'.");
                }

                return norleZoReceiptId;
            }
            catch (Exception ex)
            {
                // Any failure is logged and turned into null, so CreateDocument adds its warning
                // instead of throwing.
                _logger.LogError(ex, "Error while reading unique receipt id from cloud backup.");
                return null;
            }
        }
    }
