/*
 * Runs two background loops, started in the constructor, that share one cancellation token source:
 * one sends documents left in storage with Queued status to the authority, and the other polls the
 * authority for the outcome of documents with Sent status. EnqueueDocument only stores a document,
 * so results show up later as status changes in storage. Both loops do work only while the
 * volatile active flag is set, which needs a non-empty cloud key and secret, and while the country
 * implementation reports its fiscal client as initialised. Dispose cancels the token, waits for
 * both loops and only then disposes the token source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication;

/// <summary>
/// Asynchronous implementation of <see cref="AuthorityCommunicationBase{TResult,TIntermediateResult,TCountrySpecificImplementation}"/>.
/// </summary>
/// <typeparam name="TResult">
/// Type to return if synchronous type returned by SendData
/// </typeparam>
/// <typeparam name="TIntermediateResult">
/// Intermediate type returned by SignData method of the inheriting class.
/// </typeparam>
internal sealed class AsyncAuthorityCommunication<TResult, TIntermediateResult> :
	AuthorityCommunicationBase<TResult, TIntermediateResult, IAsyncAuthorityCommunicationCountryImplementation<TResult, TIntermediateResult>>, IDisposable
	where TResult : class
	where TIntermediateResult : class
{
	private readonly ILogger _logger;
	/// <summary>
	/// Bound to IsServiceOffline in the constructor and read once per send tick.
	/// </summary>
	private Func<bool> _isServiceOffline;

	private readonly object _fiscalFileSendWorkerThreadGuardLock = new();
	private readonly object _authorityResponsePollWorkerThreadGuardLock = new();

	/// <summary>
	/// Volatile because the constructor and UpdateCloudCredentials write it on caller threads while
	/// both worker loops read it.
	/// </summary>
	private volatile bool _processingIsActive;

	/// <summary>
	/// Written by SetServiceOffline and returned by IsServiceOffline.
	/// </summary>
	private bool _serviceIsOffline;

	/// <summary>
	/// Despite the name this is a TimeSpan, used as the pause between send ticks.
	/// </summary>
	private TimeSpan _documentSendIntervalInMilliseconds;
	private TimeSpan _authorityResponsePollIntervalInMilliseconds;
	private readonly string _workerName;

	private CancellationTokenSource _workerCancellationTokenSource = new();
	private Task? _fiscalFileSendWorkerTask;
	private Task? _authorityResponsePollWorkerTask;

	public AsyncAuthorityCommunication(
		IAuthorityCommunicationStorage storage,
		IAsyncAuthorityCommunicationCountryImplementation<TResult, TIntermediateResult> countrySpecificImplementation,
		ILogger logger,
		TimeSpan documentSendIntervalInMilliSeconds,
		TimeSpan authorityResponsePollIntervalInMilliSeconds,
		string workerName,
		string cloudApiKey, string cloudApiSecret)
		: base(storage, countrySpecificImplementation, logger)
	{
		// A zero interval would let the loop spin with no pause, and Task.Delay rejects most
		// negative values.
		if (documentSendIntervalInMilliSeconds <= TimeSpan.Zero)
		{
			throw new ArgumentOutOfRangeException(nameof(documentSendIntervalInMilliSeconds));
		}

		if (authorityResponsePollIntervalInMilliSeconds <= TimeSpan.Zero)
		{
			throw new ArgumentOutOfRangeException(nameof(authorityResponsePollIntervalInMilliSeconds));
		}

		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		_documentSendIntervalInMilliseconds = documentSendIntervalInMilliSeconds;
		_authorityResponsePollIntervalInMilliseconds = authorityResponsePollIntervalInMilliSeconds;
		_isServiceOffline = IsServiceOffline;
		_workerName = workerName;
		// Without both credentials the loops still start but stay idle until
		// UpdateCloudCredentials supplies both.
		if (!string.IsNullOrEmpty(cloudApiKey) && !string.IsNullOrEmpty(cloudApiSecret))
		{
			ToggleProcessingActive(true);
		}

		// The loops start at once, before the caller gets the instance.
		_fiscalFileSendWorkerTask = Task.Run(() => _FiscalFileSendWorkerLoopAsync(_workerCancellationTokenSource.Token));
		_authorityResponsePollWorkerTask =
			Task.Run(() => _AuthorityResponseWorkerLoopAsync(_workerCancellationTokenSource.Token));
	}

	/// <inheritdoc/>
	public override TResult? EnqueueDocument(
		Guid documentIdentifier,
		AuthorityCommunicationTransferData documentTransferData,
		out CommunicationsErrorResponse? error)
	{
		// The result is always null and the error always null, because the send loop transmits the
		// document on a later tick.
		AddDocumentToQueue(documentIdentifier, documentTransferData);
		error = null;

		return default;
	}

	/// <inheritdoc/>
	public override bool IsServiceOffline() => _serviceIsOffline;

	/// <inheritdoc/>
	public override void UpdateCloudCredentials(string cloudApiKey, string cloudApiSecret)
	{
		base.UpdateCloudCredentials(cloudApiKey, cloudApiSecret);
		// Clearing either credential pauses both loops from their next tick without cancelling
		// them.
		ToggleProcessingActive(!string.IsNullOrEmpty(cloudApiKey) && !string.IsNullOrEmpty(cloudApiSecret));
	}

	/// <inheritdoc/>
	protected override void SetServiceOffline(bool isOffline) => _serviceIsOffline = isOffline;

	/// <inheritdoc/>
	public override void Dispose()
	{
		// Cancelling first makes the pending Task.Delay calls throw, so the loops can end. The
		// wait blocks the caller until any running tick completes, and the token source is
		// disposed only after that because the loops still read its token.
		_workerCancellationTokenSource.Cancel();
		_WaitForCompletion().GetAwaiter().GetResult();
		_workerCancellationTokenSource.Dispose();

		base.Dispose();
	}

	internal TIntermediateResult? SendDataDeferred(
		Guid documentIdentifier,
		bool isServiceOffline,
		out CommunicationsErrorResponse? error)
	{
		TIntermediateResult? result = null;
		error = null;
		// Maps each Queued document to the second item of its stored tuple.
		var unfinishedDocumentIdentifiers = _communicationStorage.GetDocumentIdentifiers(
				AuthorityDocumentStatus.Queued)
			.ToDictionary(
				kvp => kvp.Key,
				kvp => kvp.Value.Item2);

		// With an empty queue the method returns null along with a default-constructed error, and
		// nothing is sent.
		if (unfinishedDocumentIdentifiers.Count() == 0)
		{
			_logger.LogInformation("sendData executed in a background thread and queue is empty.");
			error = new CommunicationsErrorResponse();

			return result;
		}

		_logger.LogInformation($"{unfinishedDocumentIdentifiers.Count()} files to send found.");

		// The send loop passes Guid.Empty as the current document.
		return ProcessDataChunked<TIntermediateResult>(unfinishedDocumentIdentifiers, documentIdentifier, isServiceOffline, out error);
	}

	public IEnumerable<(IEnumerable<Guid>? RequestIdentifier, TResult? Result)> PollForResults(
		out CommunicationsErrorResponse? error)
	{
		var resultQueue = new List<(IEnumerable<Guid>? RequestIdentifier, TResult? Result)>();
		// Each PollForSingleRequest call overwrites this, so after the loop it holds the last
		// request's error.
		error = new CommunicationsErrorResponse(0, null);

		// Groups Sent documents by the first item of their stored tuple, so each authority request
		// is polled once with all of its documents.
		var unfinishedRequests = _communicationStorage.GetDocumentIdentifiers(AuthorityDocumentStatus.Sent)
			.GroupBy(
				kvp => kvp.Value.Item1)
			.ToDictionary(
				g => g.Key,
				g => g.Select(kvp => kvp.Key).ToList());

		if (unfinishedRequests.Count == 0)
		{
			_logger.LogInformation("PollForResults executed in a background thread and queue is empty.");

			return resultQueue;
		}

		foreach (var unfinishedRequest in unfinishedRequests)
		{
			var requestId = unfinishedRequest.Key;
			var unfinishedDocumentIdentifiers = unfinishedRequest.Value;
			var res = PollForSingleRequest(requestId!.Value, unfinishedDocumentIdentifiers, out error);

			// The exception path returns both parts null and is dropped here. NotFinished returns
			// the document ids with a default result, so it is kept.
			if (res.Item1 is not null || res.Item2 is not null)
			{
				resultQueue.Add(res);
			}
		}

		return resultQueue;
	}

	private (IEnumerable<Guid>? RequestIdentifier, TResult? Result) PollForSingleRequest(
		Guid requestId,
		IEnumerable<Guid> documentIdentifiers,
		out CommunicationsErrorResponse? error)
	{
		var (response, pollingError) =
			_countrySpecificImplementation.PollForData(requestId, documentIdentifiers);

		error = pollingError;
		if (error is not null)
		{
			// NotFinished stores the raw response in the journal and leaves the documents as Sent,
			// so the next poll tick asks again.
			if (error.GetErrorType() == AuthorityCommunicationError.NotFinished)
			{
				_logger.LogInformation(
					$"Received response from authority for request {requestId}, processing response.");
				_communicationStorage.AddJournalEntry(null, requestId, error.RawResponse);
				return (documentIdentifiers, default);
			}

			// Connection and server errors also leave the status unchanged so the documents are
			// polled again. The HTTP status code is appended only for connection errors.
			if (error.GetErrorType() == AuthorityCommunicationError.ConnectionError ||
				error.GetErrorType() == AuthorityCommunicationError.ServerError
			   )
			{
				string message = error.GetErrorType() == AuthorityCommunicationError.ConnectionError
					? $" (HttpStatusCode {error.StatusCode})"
					: "";
				_logger.LogWarning(
					"Connection to authorities system broken " + message +
					", try to queue for responses later.");
				_communicationStorage.AddJournalEntry(null, requestId, error.RawResponse);
				TResult result = _countrySpecificImplementation.RespondToPollingConnectionError(documentIdentifiers);

				return (documentIdentifiers, result);
			}

			// Validation and client errors are final: every document in the request is marked
			// finished with its error flag true and empty details, so it is not polled again.
			if (error.GetErrorType() == AuthorityCommunicationError.ValidationError ||
				error.GetErrorType() == AuthorityCommunicationError.ClientError
			   )
			{
				_logger.LogError(error.ToString());

				SetStatusFromAcceptedToFinished(
					documentIdentifiers.ToDictionary(id => id, _ => (true, "")),
					requestId,
					response);

				return (documentIdentifiers, default);
			}
		}

		// Reached when there is no error, or when the error type matches none of the cases above.
		try
		{
			var result = (RequestIdentifier: (IEnumerable<Guid>?)null, Result: default(TResult));

			var processedResult =
				_countrySpecificImplementation.ProcessResponse(response, Guid.Empty, documentIdentifiers);

			// Example: if Reasons holds three documents and two are finished, only those two are
			// marked finished with their HasError flag and JSON-serialized details. The third
			// stays Sent, and a count of 1 is logged.
			var processed = processedResult.Reasons
				.Where(kvp => kvp.Value.IsFinished)
				.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

			var count = processedResult.Reasons
				.Where(kvp => !kvp.Value.IsFinished)
				.Count();

			if (count > 0)
			{
				_logger.LogInformation(
					$"{count} documents in chunk are not finished yet, will poll later for final status.");
			}

			// The returned ids cover only finished documents, not the whole request.
			if (processed.Count > 0)
			{
				result = (processed.Keys, processedResult.Result);
				SetStatusFromAcceptedToFinished(
					processed.ToDictionary(
						x => x.Key,
						x => (x.Value.HasError, JsonConvert.SerializeObject(x.Value.ResponseDetails))),
					requestId,
					response);
			}
			else
			{
				_logger.LogInformation(
					"Asynchronous response processing not finished yet, will poll later for final status.");
			}

			return result;
		}
		catch (Exception ex)
		{
			// Storage is left untouched, so the same request is polled again on a later tick.
			_logger.LogError(ex, "Error occurred while processing response.");

			return (null, default);
		}
	}

	/// <summary>
	/// Called during the base class's chunked sending. It marks documents with finished reasons as
	/// Accepted under the request identifier and passes none of the others to SetAccepted. The cast
	/// gives null if T does not match the runtime type of the intermediate result.
	/// </summary>
	protected override T ProcessQueued<T>(
		string response,
		Guid currentDocumentIdentifier,
		IEnumerable<Guid> chunk,
		Guid requestIdentifier)
	{
		var processedResult = _countrySpecificImplementation.ProcessIntermediateResponse(
			response,
			currentDocumentIdentifier,
			chunk.ToList());
		TIntermediateResult result = processedResult.Result;

		var processed = processedResult.Reasons
			.Where(kvp => kvp.Value.IsFinished).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

		var count = processedResult.Reasons.Where(kvp => !kvp.Value.IsFinished).Count();

		if (processed.Count > 0)
		{
			_communicationStorage.SetAccepted(requestIdentifier, processed.Keys, response);
		}
		else
		{
			_logger.LogInformation(
				"Asynchronous response processing not finished yet, will poll later for final status.");
		}

		if (count > 0)
		{
			_logger.LogInformation(
				$"{count} documents in chunk are not finished yet, will poll later for final status.");
		}

		return result as T;
	}

	private Task _WaitForCompletion()
	{
		var tasks = new[] { _fiscalFileSendWorkerTask, _authorityResponsePollWorkerTask };

		// Skips loops that were never assigned, so WhenAll receives only real tasks.
		return Task.WhenAll(tasks.Where(t => t != null).ToArray()!);
	}

	private async Task _FiscalFileSendWorkerLoopAsync(CancellationToken cancellationToken)
	{
		try
		{
			while (!cancellationToken.IsCancellationRequested)
			{
				// The delay below runs even while inactive, so an idle loop wakes each interval to
				// check the flag again.
				if (_processingIsActive)
				{
					try
					{
						if (_countrySpecificImplementation.IsFiscalClientInitialised)
						{
							_countrySpecificImplementation.OnBackgroundWorkerCheckingQueue();

							bool isOffline = _isServiceOffline();

							// Errors reported through the out value are discarded, and an
							// exception thrown during a tick is logged by the catch below while
							// the loop continues.
							SendDataDeferred(Guid.Empty, isOffline, out _);
						}
					}
					catch (Exception ex)
					{
						_logger.LogError(ex, _workerName + ": Error occurred while sending fiscal data.");
					}
				}

				// Cancellation during the delay throws OperationCanceledException, which ends the
				// loop through the outer catch.
				await Task.Delay(_documentSendIntervalInMilliseconds, cancellationToken);
			}
		}
		catch (OperationCanceledException)
		{
			_logger.LogInformation(_workerName + ": Fiscal file send worker loop was cancelled.");
		}
		catch (Exception ex)
		{
			// Any exception reaching this point stops sending for the rest of the instance's life.
			_logger.LogError(ex, _workerName + ": Fiscal file send worker encountered a fatal error.");
		}
	}

	private async Task _AuthorityResponseWorkerLoopAsync(CancellationToken cancellationToken)
	{
		try
		{
			while (!cancellationToken.IsCancellationRequested)
			{
				if (_processingIsActive)
				{
					try
					{
						if (_countrySpecificImplementation.IsFiscalClientInitialised)
						{
							_logger.LogDebug(_workerName + ": AuthorityResponseWorkerLoopAsync tick.");

							// The returned results and error are discarded here, because the
							// outcome is recorded as status changes in storage.
							PollForResults(out _);
						}
					}
					catch (Exception ex)
					{
						_logger.LogError(ex, _workerName + ": Error occurred while polling for authority responses.");
					}
				}

				// Uses its own interval, so polling and sending run on independent timers.
				await Task.Delay(_authorityResponsePollIntervalInMilliseconds, cancellationToken);
			}
		}
		catch (OperationCanceledException)
		{
			_logger.LogInformation(_workerName + ": Authority response poll worker loop was cancelled.");
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, _workerName + ": Authority response poll worker encountered a fatal error.");
		}
	}

	/// <summary>
	/// Takes effect at each loop's next tick and does not cancel a tick already running.
	/// </summary>
	internal void ToggleProcessingActive(bool isActive) => _processingIsActive = isActive;
}
