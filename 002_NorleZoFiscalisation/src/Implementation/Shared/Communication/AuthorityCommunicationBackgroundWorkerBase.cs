/*
 * Runs up to two background threads around one authority communication object, one triggering
 * sends of queued data and one polling for responses. Each thread loops until its volatile stop
 * flag is set, sleeping its interval after every pass; an exception in a pass goes to the console
 * and the loop continues. Starting is a no-op while the thread is alive, and stopping sets the
 * flag and then joins. The constructor validates intervals and forwards the flags and per-cycle
 * limits to the communication object.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
	public abstract class AuthorityCommunicationBackgroundWorkerBase<TResult, TPayload, TIntermediateResult>
		where TPayload : ISendDataPayload
	{
		private AuthorityCommunicationBase<TResult, TPayload, TIntermediateResult> _authorityCommunication;
		private TimeSpan _fiscalFileSendInterval;
		private TimeSpan _authorityResponsePollInterval;

		private bool _asynchronousFileSendingEnabled;
		private bool _asynchronousRequestProcessingEnabled;

		private int _maxSendRequestsPerCycle = 1;
		private int _maxPollRequestsPerCycle;

		private readonly string WorkerName;

		private Thread _fiscalFileSendWorkerThread;
		private Thread _authorityResponsePollWorkerThread;

		/// <summary>
		/// Volatile so a stop request written on the caller's thread is seen by the worker loop at
		/// its next check without locking.
		/// </summary>
		private volatile bool _shouldFileSendWorkerStop;
		private volatile bool _shouldResponsePollWorkerStop;

		/// <summary>
		/// Public delegate fields raised on the worker thread: Started once per thread start,
		/// CheckingQueue and IsPolling at the start of every pass, so handlers must tolerate being
		/// called off the caller's thread.
		/// </summary>
		public EventHandler FiscalFileSendWorkerStarted;
		public EventHandler AuthorityResponsePollWorkerStarted;
		public EventHandler FiscalFileSendWorkerCheckingQueue;
		public EventHandler AuthorityResponsePollWorkerIsPolling;

		public AuthorityCommunicationBackgroundWorkerBase(
			AuthorityCommunicationBase<TResult, TPayload, TIntermediateResult> authorityCommunication,
			bool asynchronousFileSendingEnabled = true,
			TimeSpan fiscalFileSendIntervalInMilliSeconds = new TimeSpan(),
			bool asynchronousRequestProcessingEnabled = false,
			TimeSpan authorityResponsePollIntervalInMilliSeconds = new TimeSpan(),
			int maxSendRequestsPerCycle = 1,
			int maxPollRequestsPerCycle = 0,
			string workerName = "BackgroundAuthorityCommunicationWorker")
		{
			// TimeSpan defaults to zero, so leaving an enabled interval at its default fails here;
			// a disabled feature may keep zero because its start method refuses to run.
			if (asynchronousFileSendingEnabled && fiscalFileSendIntervalInMilliSeconds <= TimeSpan.Zero)
			{
				throw new ArgumentOutOfRangeException(nameof(fiscalFileSendIntervalInMilliSeconds));
			}

			if (asynchronousRequestProcessingEnabled && authorityResponsePollIntervalInMilliSeconds <= TimeSpan.Zero)
			{
				throw new ArgumentOutOfRangeException(nameof(authorityResponsePollIntervalInMilliSeconds));
			}

			_authorityCommunication = authorityCommunication;

			_fiscalFileSendInterval = fiscalFileSendIntervalInMilliSeconds;
			_asynchronousRequestProcessingEnabled = asynchronousRequestProcessingEnabled;
			_asynchronousFileSendingEnabled = asynchronousFileSendingEnabled;
			_authorityResponsePollInterval = authorityResponsePollIntervalInMilliSeconds;

			_maxSendRequestsPerCycle = maxSendRequestsPerCycle;
			_maxPollRequestsPerCycle = maxPollRequestsPerCycle;

			WorkerName = workerName;

			UpdateAuthorityManagerForBackgroundWorkerUsage();
		}

		public bool StartFiscalFileSendBackgroundWorker()
		{
			if (!_asynchronousFileSendingEnabled)
			{
				throw new Exception(WorkerName + ": Asynchronous fiscal file sending is not enabled!");
			}

			try
			{
				if (_fiscalFileSendWorkerThread != null && _fiscalFileSendWorkerThread.IsAlive)
				{
					return true;
				}

				// Reset before creating the thread so a worker stopped earlier can be restarted;
				// with the flag still true the new loop would exit at once.
				_shouldFileSendWorkerStop = false;

				_fiscalFileSendWorkerThread = new Thread(FiscalFileSendWorkerLoopAsync);
				_fiscalFileSendWorkerThread.IsBackground = true;

				_fiscalFileSendWorkerThread.Start();
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		public bool StartAuthorityResponsePollWorker()
		{
			if (!_asynchronousRequestProcessingEnabled)
			{
				throw new Exception(WorkerName + ": Asynchronous request processing is not enabled!");
			}

			try
			{
				if (_authorityResponsePollWorkerThread != null && _authorityResponsePollWorkerThread.IsAlive)
				{
					return true;
				}

				_shouldResponsePollWorkerStop = false;

				_authorityResponsePollWorkerThread = new Thread(AuthorityResponseWorkerLoopAsync);
				_authorityResponsePollWorkerThread.IsBackground = true;

				_authorityResponsePollWorkerThread.Start();
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		public void StopFiscalFileSendWorker()
		{
			// The loop checks the flag only at the top of a pass, so Join can wait for one
			// in-flight send plus a full sleep, e.g. up to about 30 seconds with a 30-second
			// interval.
			_shouldFileSendWorkerStop = true;

			if (_fiscalFileSendWorkerThread != null && _fiscalFileSendWorkerThread.IsAlive)
			{
				_fiscalFileSendWorkerThread.Join();
			}
		}

		public void StopAuthorityResponsePollWorker()
		{
			_shouldResponsePollWorkerStop = true;

			if (_authorityResponsePollWorkerThread != null && _authorityResponsePollWorkerThread.IsAlive)
			{
				_authorityResponsePollWorkerThread.Join();
			}
		}

		public void SetFiscalFileSendInterval(TimeSpan fiscalFileSendInterval)
		{
			if (fiscalFileSendInterval <= TimeSpan.Zero)
			{
				throw new ArgumentOutOfRangeException(nameof(fiscalFileSendInterval));
			}

			// The running loop reads this field before every sleep, so the new value applies from
			// the next pause without restarting the thread.
			_fiscalFileSendInterval = fiscalFileSendInterval;
		}

		public void SetAuthorityResponsePollInterval(TimeSpan authorityResponsePollInterval)
		{
			if (authorityResponsePollInterval <= TimeSpan.Zero)
			{
				throw new ArgumentOutOfRangeException(nameof(authorityResponsePollInterval));
			}

			_authorityResponsePollInterval = authorityResponsePollInterval;
		}

		private void FiscalFileSendWorkerLoopAsync()
		{
			FiscalFileSendWorkerStarted?.Invoke(this, new EventArgs());

			while (!_shouldFileSendWorkerStop)
			{
				try
				{
					FiscalFileSendWorkerCheckingQueue?.Invoke(this, new EventArgs());

					// The call is chosen by runtime type: synchronous communication gets SendData,
					// asynchronous gets SendDataDeferred, any other subclass does nothing. Both
					// receive a null first argument and a fresh empty dictionary, and results are
					// discarded.
					if (_authorityCommunication is AuthorityCommunication<TResult, TPayload> notAsynchronousCommunication)
					{
						TResult informalResult = notAsynchronousCommunication.SendData(null,
							new Dictionary<string, object>(), out _);
					}
					else if (_authorityCommunication is AsyncAuthorityCommunication<TResult, TPayload, TIntermediateResult>
						asynchronousCommunication)
					{
						TIntermediateResult informalResult = asynchronousCommunication.SendDataDeferred(null,
							new Dictionary<string, object>(), out _);
					}
				}
				catch (Exception ex)
				{
					// Catching here keeps the thread alive after a failed pass, and the sleep
					// below still runs, so repeated errors do not spin the loop.
					LogError(ex);
				}

				Thread.Sleep(_fiscalFileSendInterval);
			}
		}

		private void AuthorityResponseWorkerLoopAsync()
		{
			AuthorityResponsePollWorkerStarted?.Invoke(this, new EventArgs());

			while (!_shouldResponsePollWorkerStop)
			{
				try
				{
					AuthorityResponsePollWorkerIsPolling?.Invoke(this, new EventArgs());

					// Only asynchronous communication can be polled; for any other type this
					// thread just sleeps between empty passes.
					if (_authorityCommunication is AsyncAuthorityCommunication<TResult, TPayload, TIntermediateResult>
						asynchronousCommunication)
					{
						_ = asynchronousCommunication.PollForResults(new Dictionary<string, object>(), out _);
					}
				}
				catch (Exception ex)
				{
					LogError(ex);
				}

				Thread.Sleep(_authorityResponsePollInterval);
			}
		}

		private void UpdateAuthorityManagerForBackgroundWorkerUsage()
		{
			_authorityCommunication.UpdateAuthorityManagerForBackgroundWorkerUsage(_asynchronousFileSendingEnabled,
				_asynchronousRequestProcessingEnabled, _maxSendRequestsPerCycle, _maxPollRequestsPerCycle);
		}

		private void LogError(Exception ex)
		{
			// Output goes to standard output, prefixed with the worker name so messages from
			// several workers can be told apart.
			Console.WriteLine($"[{WorkerName}] Error: {ex.GetType().Name}: {ex.Message}\n{ex.StackTrace}");
		}
	}
}
