using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Common.Diagnostics;
using NorleZo.Fiscalisation.Diagnostics;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Licensing;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Provider;
using Document = NorleZo.Fiscalisation.Model.Document.Document;
using DocumentType = NorleZo.Fiscalisation.Model.Document.DocumentType;
using ErrorLevel = NorleZo.Common.Validation.ErrorLevel;

namespace NorleZo.Fiscalisation
{
	/// <summary>
	/// Provides a method to store documents in a trusted fiscal module.
	/// </summary>
	public sealed partial class TrustedFiscalModule : TrustedFiscalModuleBase, IDisposable
	{
		/// <summary>
		/// Store a document to a fiscal module and returns a fiscal response
		/// with data that needs to be printed on the document.
		/// </summary>
		/// <param name="document">The document that needs to be stored in the fiscal module</param>
		/// <returns>A fiscal reponse including the data that needs to be printed on a document.</returns>
		public FiscalResponse StoreDocument(Document document)
		{
			// The time is taken before any check or validation, so the request time recorded on
			// the response covers the whole call and not only the fiscal unit's part.
			DateTime requestTime = DateTime.Now;

			if (document == null)
				throw new ArgumentNullException("document");

			if (document.DocumentType == DocumentType.AuditLog)
				_logger.LogInformation($"Writing document with guid '{document.DocumentGuid}' and type '{document.DocumentType}' for client with id '{document.UniqueClientId}' to audit log.");
			else
				_logger.LogInformation($"Storing document with guid '{document.DocumentGuid}' and type '{document.DocumentType}' for client with id '{document.UniqueClientId}'.");

			_ValidateAlreadyDecommissioned();
			_ValidateNotYetInitialized();

			// check document type
			if (document.DocumentType == DocumentType.AuditLog)
			{
				if (Client.HasAccessLicense("AuditLog"))
				{
					_logger.LogDebug("[Storing document] AddAuditLog, documentType = auditLog");

					// add a log entry with full information
					var auditLogResponse = _fiscalModule.AddAuditLog(new AuditLogEntry(Client.UniqueClientId, document.BookDate.LocalDateTime, document.AuditLogEntryType ?? LogEntryType.HandlingAuditLog, document.Notes, document.DocumentGuid, document.User, document.Amount, document.Identifier), out _);
					
					// When the country makes the audit log mandatory, the audit log response is
					// returned here. Otherwise the audit log document goes on through the same
					// checks and storage as a sales document.
					if (GetFiscalCountryProperties().AuditLogMandatory)
					{
						return auditLogResponse;
					}
				}
				else
				{
					_logger.LogDebug("[Storing document] AddAuditLog Exception, no license was found, documentType = auditLog");
					throw new LicenseException("No license for Auditlog found.");
				}
			}

			if (document.DocumentType == DocumentType.MiscellaneousNonFiscal)
				throw new NotSupportedException("Document type MiscellaneousNonFiscal not supported.");

			// A document must arrive without a fiscal response, since the response is produced by
			// this call.
			if (document.FiscalResponse != null)
				throw new ArgumentException("Document.FiscalResponse must not be set.");

			DateTimeOffset? closingTargetTime;
			// Once a closing is due for the book date, only an EndOfDay document is accepted.
			// Every other type is refused until the closing has been booked.
			if (GetClosingNecessary(out closingTargetTime, document.BookDate.DateTime))
				if (document.DocumentType != DocumentType.EndOfDay)
					throw new ClosingRequiredException($"Document with book date '{document.BookDate}' is out of valid closing range: '{closingTargetTime.Value}'. Please book a closing (DocumentType.{DocumentType.EndOfDay}).");

			_timeChecker.CheckTime();
			
			_logger.LogDebug("[Storing document] GetClientPerformanceCounter {UniqueClientId}", Client.UniqueClientId);
			var performanceCounterName = FiscalModulePerformanceInfo.GetClientPerformanceCounter(Client.UniqueClientId, nameof(StoreDocument));
			
			_logger.LogDebug("[Storing document] StartPerformanceCounter");
			PerformanceCounter.StartPerformanceCounter(performanceCounterName, document.DocumentGuid.ToString());

			_logger.LogDebug("[Storing document] GetUniqueCashRegisterId");
			// The cash register id is set before validation so that the validation sees it.
			document.UniqueCashRegisterId = GetUniqueCashRegisterId();

			// validate document
			_logger.LogDebug("[Storing document] ValidateDocument");
			var validationResult = ValidateDocument(document, false, false, null);

			// Only Error-level results block the store. Warnings go back to the caller through
			// ValidationResult.
			if (validationResult.Count(w => w.ErrorLevel == ErrorLevel.Error) > 0)
			{
				_logger.LogDebug("[Storing document] StoreDocumentErrorInformation");
				// The error details are saved before throwing, so a rejected document is recorded
				// even though nothing else is stored.
				FiscalStorageProvider.DocumentStorageProvider.StoreDocumentErrorInformation(new DocumentErrorInformation(document, validationResult.Select(s => $"{s.ErrorLevel} - {s.Level} - {s.ErrorText}: {s.ErrorSource}").ToList()));

				throw new ValidationException("One or more document validation error occured!");
			}
			
			_logger.LogDebug("[Storing document] FiscalStorageProvider.DocumentStorageProvider.DocumentExists {DocumentGuid}", document.DocumentGuid);
			// A guid that was already stored is refused, so repeating the same document raises an
			// error instead of storing it twice.
			if (FiscalStorageProvider.DocumentStorageProvider.DocumentExists(document.DocumentGuid, -1))
				throw new DataException($"Document with document guid '{document.DocumentGuid}' already exists.");

			if (!String.IsNullOrEmpty(document.ApplicationVersion))
			{
				_logger.LogDebug("[Storing document] UpdateVersion {ApplicationVersion}", document.ApplicationVersion);
				UpdateVersion(document.ApplicationVersion);
			}

			_logger.LogDebug("[Storing document] SetPerformanceCount, validate");
			PerformanceCounter.SetPerformanceCount(performanceCounterName, "validate");

			// Module versions and the software name are stamped after validation, just before
			// storage, so stored documents carry them.
			document.FiscalModuleVersion = this.GetType().Assembly.GetName().Version?.ToString();
			document.FiscalCountryModuleVersion = ModulImplementation.CountryProperties.CountryModuleVersion.ToString();
			// An explicit SoftwareName from the caller is kept. The cash register's software is
			// used only when none is given and it is known.
			if (String.IsNullOrEmpty(document.SoftwareName))
			{
				if (Client.CashRegister?.Software != null)
				{
					document.SoftwareName = $"{Client.CashRegister.Software.SoftwareCompany} {Client.CashRegister.Software.Brand} {Client.CashRegister.Software.Version}";
				}
			}

			// Every provider opens a transaction keyed by the document guid. Each one is later
			// committed or rolled back under that same guid, so the guid must not change in
			// between.
			_logger.LogDebug("[Storing document] _storageProviders.BeginTransaction");
			_storageProviders.ForEach(provider =>
			{
				provider.BeginTransaction(document.DocumentGuid);
			});

			FiscalResponse fiscalResponse;
			try
			{
				_logger.LogDebug("[Storing document] _fiscalModule.StoreDocument");
				fiscalResponse = _fiscalModule.StoreDocument(document);

				_logger.LogDebug("[Storing document] SetPerformanceCount, countryModule");
				PerformanceCounter.SetPerformanceCount(performanceCounterName, "countryModule");

				_logger.LogDebug("[Storing document] _AddCountryAgnosticData");
				// Country-agnostic data is added before storage, so the stored response includes
				// it.
				fiscalResponse = _AddCountryAgnosticData(fiscalResponse, requestTime, document);

				_logger.LogDebug("[Storing document] FiscalStorageProvider.DocumentStorageProvider.StoreDocumentDocumentStore");
				FiscalStorageProvider.DocumentStorageProvider.StoreDocumentDocumentStore(_fiscalModule, Client, document, fiscalResponse, _cloudApiKey, _cloudApiSecret);

				_logger.LogDebug("[Storing document] SetPerformanceCount, documentStore");
				PerformanceCounter.SetPerformanceCount(performanceCounterName, "documentStore");

				// Store document in others storage provider
				_logger.LogDebug("[Storing document] _storageProviders.StoreDocument");
				_storageProviders.ForEach(provider =>
				{
					provider.StoreDocument(document.DocumentGuid, document);
				});

				// Training documents get only the training entry. They get no cancellation entry
				// and no entry for their type.
				if (document.IsTraining)
				{
					_logger.LogDebug("[Storing document] AddAuditLog, document.IsTraining");
					AddAuditLog(LogEntryType.TrainingSale, document.BookDate.LocalDateTime, true, out _, $"AUTO: Training document type: {document.DocumentType}", document.DocumentGuid, document.User);
				}
				else
				{
					// A cancellation document gets the cancellation entry and then also the entry
					// for its document type.
					if (document.CancellationDocument)
					{
						_logger.LogDebug("[Storing document] AddAuditLog, document.CancellationDocument");
						AddAuditLog(LogEntryType.DocumentCancelled, document.BookDate.LocalDateTime, true, out _, $"AUTO: Cancelled document with id '{document.DocumentReference}'", document.DocumentGuid, document.User);
					}

					// Audit log entry
					switch (document.DocumentType)
					{
						case DocumentType.Receipt:
							_logger.LogDebug("[Storing document] AddAuditLog, DocumentType.Receipt");
							// Cast requires every Position-type entry to be a
							// DocumentPositionItem, or it throws and triggers the rollback. A
							// single line with negative quantity logs the whole receipt as a
							// negative sale, e.g. quantities 2 and -1 give NegativeSale.
							if (document.Positions.Where(w => w.Type == DocumentPositionType.Item).Cast<DocumentPositionItem>().Any(a => a.Quantity < 0))
								AddAuditLog(LogEntryType.NegativeSale, document.BookDate.LocalDateTime, true, out _, $"AUTO", document.DocumentGuid, document.User);
							else
								AddAuditLog(LogEntryType.PositiveSale, document.BookDate.LocalDateTime, true, out _, $"AUTO", document.DocumentGuid, document.User);
							break;

						case DocumentType.VoucherReceipt:
						case DocumentType.GiftCardReceipt:
						case DocumentType.RefundReceipt:
						case DocumentType.RechargeReceipt:
						case DocumentType.ActivationReceipt:
						case DocumentType.ExchangeReceipt:
						case DocumentType.BookingReceipt:
						case DocumentType.BankingReceipt:
						case DocumentType.BankingWithdrawalReceipt:
						case DocumentType.BankingCancellationReceipt:
						case DocumentType.FailedBankingTransferReceipt:
						case DocumentType.ExternalVoucherReceipt:
							_logger.LogDebug("[Storing document] AddAuditLog, DocumentType.Purchase");
							AddAuditLog(_getDocumentEntryType(document.DocumentType), document.BookDate.LocalDateTime, true, out _, $"AUTO: {document.DocumentType}", document.DocumentGuid, document.User);
							break;

						case DocumentType.EndOfDay:
							_logger.LogDebug("[Storing document] AddAuditLog, DocumentType.EndOfDay");
							AddAuditLog(LogEntryType.EndOfDay, document.BookDate.LocalDateTime, true, out _, "AUTO: End of Day", document.DocumentGuid, document.User);
							break;
					}
				}

				_logger.LogDebug("[Storing document] SetPerformanceCount, storageProviders");
				PerformanceCounter.SetPerformanceCount(performanceCounterName, "storageProviders");

				_logger.LogDebug("[Storing document] WritePerformanceTrace");
				ModulImplementation.WritePerformanceTrace(performanceCounterName);

				_logger.LogDebug("[Storing document] ClearPerformanceCounter");
				PerformanceCounter.ClearPerformanceCounter(performanceCounterName, false);
			}
			catch (Exception ex)
			{
				_logger.LogDebug("[Storing document] _storageProviders.RollbackTransaction");
				_storageProviders.ForEach(provider =>
				{
					provider.RollbackTransaction(document.DocumentGuid);
				});

				LogError(ex, $"Error storing document with id '{document.DocumentGuid}' to all providers. All Providers are rolled back.");
				
				_logger.LogDebug("[Storing document] FiscalStorageProvider.DocumentStorageProvider.StoreDocumentErrorInformation");
				FiscalStorageProvider.DocumentStorageProvider.StoreDocumentErrorInformation(new DocumentErrorInformation(document, new string[] { ex.ToString() }));

				throw;
			}

			try
			{
				_logger.LogDebug("[Storing document] _storageProviders.CommitTransaction");
				// A commit failure is logged as critical and rethrown without a rollback.
				// Providers that committed before the failing one keep the document.
				_storageProviders.ForEach(provider =>
				{
					provider.CommitTransaction(document.DocumentGuid);
				});
			}
			catch (Exception ex)
			{
				LogCritical(ex, $"Critical error committing to storage provider.");
				throw;
			}

			_logger.LogDebug("[Storing document] _storageProviders.RemoveCreatedDocument");
			// The created-document marker is removed only after all commits succeed. A failed
			// store leaves it in place.
			FiscalStorageProvider.DocumentStorageProvider.RemoveCreatedDocument(document.DocumentGuid);

			// A null response from the fiscal unit is passed through unchanged.
			if (fiscalResponse != null)
			{
				fiscalResponse.ValidationResult = validationResult;
			}

			return fiscalResponse;
		}

		/// <summary>
		/// Cancels a document within the fiscal module and returns a fiscal response
		/// with data that needs to be printed on the cancellation document.
		/// </summary>
		/// <param name="document">The cancellation document for a document that needs to be cancelled</param>
		/// <returns>A fiscal reponse including the data that needs to be printed on a cancellation document.</returns>
		public FiscalResponse CancelDocument(Document document)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			_logger.LogInformation($"Storing document with guid '{document.DocumentGuid}' and type '{document.DocumentType}' for client with id '{document.UniqueClientId}'.");

			if (document.DocumentType == DocumentType.MiscellaneousNonFiscal)
				throw new NotSupportedException("Document type MiscellaneousNonFiscal not supported.");

			// Unlike StoreDocument, cancelling runs no closing check and opens no provider
			// transactions. The fiscal unit handles the cancellation by itself.
			_ValidateAlreadyDecommissioned();
			_ValidateNotYetInitialized();

			// get time of request start
			DateTime requestTime = DateTime.Now;

			// validate document
			var validationResult = ValidateDocument(document, true, false, null);

			// Validation runs in cancellation mode, the second argument being true.
			if (validationResult.Count(w => w.ErrorLevel == ErrorLevel.Error) > 0)
				throw new ValidationException("One or more document validation error occured!");

			// Call FP with data from old document
			var fiscalResponse = _fiscalModule.CancelDocument(document);

			// set correct request time
			if (fiscalResponse != null)
			{
				fiscalResponse.RequestTime = requestTime;
				fiscalResponse.RequestCompletionTime = DateTime.Now;
			}

			FiscalStorageProvider.DocumentStorageProvider.RemoveCreatedDocument(document.DocumentGuid);

			if (fiscalResponse != null)
			{
				fiscalResponse.ValidationResult = validationResult;
			}

			return fiscalResponse;
		}

		/// <summary>
		/// Gets a list of documents that are queued and not yet transferred to the SecureElement.
		/// </summary>
		/// <param name="onlyAsync">If true, the list will only contain the async documents.</param>
		/// <returns>List of documentIds.</returns>
		public List<Guid> GetErrorDocuments(bool onlyAsync)
		{
			return _fiscalModule.GetErrorDocuments(onlyAsync);
		}

		/// <summary>
		/// Cancels a document that is still queued and not transferred to the SecureElement
		/// </summary>
		/// <param name="documentGuid">The id of the document.</param>
		public void CancelErrorDocument(Guid documentGuid)
		{
			// An empty guid is treated like a missing argument.
			if (documentGuid == Guid.Empty)
				throw new ArgumentNullException("documentGuid");

			// The fiscal unit cancels first. If the document is not found within 365 days
			// afterwards, no reverted copy is stored, but the cancellation still stands.
			_fiscalModule.CancelErrorDocument(documentGuid);

			// Store reverted document in document storage
			var document = FiscalStorageProvider.DocumentStorageProvider.GetDocument(documentGuid, 365);
			if(document != null)
			{
				// The stored copy is the reverted document, stored with no fiscal response.
				document = RevertDocument(document);

				FiscalStorageProvider.DocumentStorageProvider.StoreDocumentDocumentStore(_fiscalModule, Client, document, null, _cloudApiKey, _cloudApiSecret);
			}
		}

		/// <summary>
		/// Reprints a document. Documents can only be reprinted
		///  - as long as the sevenday closing has not taken place for a fiscal document
		///  - as long as the document is nonfiscal anytime
		/// </summary>
		/// <param name="documentGuid">The guid of the document</param>
		/// <param name="user">The user who reprinted the document</param>
		/// <param name="reason">The reason why the document was reprinted</param>
		/// <param name="daysBack">Documents from the past are looked up from the secure element. Pass NULL to lookup documents from infinity days back</param>
		/// <param name="reprintType">The reason for the reprint</param>
		/// <returns>A fiscal reponse including the data that needs to be printed on a document.</returns>
		public FiscalResponse ReprintDocument(Guid documentGuid, User user, string reason, int daysBack = -1, ReprintType? reprintType = null)
		{
			if (documentGuid == Guid.Empty)
				throw new ArgumentNullException("documentGuid");

			if (user == null)
				throw new ArgumentNullException("user");

			// daysBack is handed straight to the storage lookup. The default is -1.
			var document = FiscalStorageProvider.DocumentStorageProvider.GetDocument(documentGuid, daysBack);

			if (document == null)
				throw new KeyNotFoundException($"Document with documentGuid '{documentGuid}' not found.");

			// set user to document
			document.User = user;

			// validate document
			var validationResult = ValidateDocument(document, false, true, null);

			if (validationResult.Count(w => w.ErrorLevel == ErrorLevel.Error) > 0)
				throw new ValidationException("One or more document validation error occurred!");

			// The document overload validates the document again, so validation runs twice on this
			// path.
			var fiscalResponse = ReprintDocument(document, reason, reprintType);

			if (fiscalResponse != null)
			{
				fiscalResponse.ValidationResult = validationResult;
			}

			return fiscalResponse;
		}

		/// <summary>
		/// Reprints a document. Documents can only be reprinted
		///  - as long as the sevenday closing has not taken place for a fiscal document
		///  - as long as the document is nonfiscal anytime
		/// </summary>
		/// <param name="document">The document that needs to be reprinted in the fiscal module</param>
		/// <param name="reason">(mandatory as long as RKSV requires it)The reason why the document was reprinted</param>
		/// <param name="reprintType">The reason for the reprint</param>
		/// <returns>A fiscal reponse including the data that needs to be printed on a document.</returns>
		public FiscalResponse ReprintDocument(Document document, string reason, ReprintType? reprintType = null)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			var validationResult = ValidateDocument(document, false, true, null);

			if (validationResult.Count(w => w.ErrorLevel == ErrorLevel.Error) > 0)
				throw new ValidationException("One or more document validation error occured!");

			// get time of request start
			var requestTime = DateTime.Now;
			// An existing FiscalClient on the document is kept. The current client is used only
			// when none is set.
			if (document.FiscalClient == null)
			{
				document.FiscalClient = Client;
			}

			// add audit log entry - Document reprinted
			// This has to happen BEFORE reprinting (so the failed reprint would be logged as well)
			var entryType = document.DocumentType == DocumentType.ExportVoucher
				? LogEntryType.ReprintOven
				: document.DocumentType == DocumentType.Closing 
					? LogEntryType.ReprintNonFiscalClosing
					: LogEntryType.Reprint;
			// The audit log timestamp is the current time, not the document's book date.
			// ExportVoucher and Closing reprints get their own entry types, and all other types
			// log Reprint.
			AddAuditLog(new AuditLogEntry(Client.UniqueClientId, DateTime.Now, entryType, "AUTO", document.DocumentGuid, document.User, null, ""), true, out _);

			// No document is passed to _AddCountryAgnosticData for reprints.
			var result = _AddCountryAgnosticData(_fiscalModule.ReprintDocument(document, reason, reprintType), requestTime, null);

			if (result != null)
			{
				result.ValidationResult = validationResult;
			}

			return result;
		}
	}
}
