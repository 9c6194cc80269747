/*
 * Specialises the background worker base for an AsyncAuthorityCommunication, passing every
 * scheduling option through unchanged: file sending, response polling, both intervals and both
 * per-cycle limits. It adds no behaviour of its own; threading and validation all happen in the
 * base class.
 */
using System;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
	public class AuthorityBackgroundWorkerAsyncAnswerProcessing<TResult, TPayload, TIntermediateResult> : AuthorityCommunicationBackgroundWorkerBase<TResult, TPayload, TIntermediateResult>
		where TPayload : ISendDataPayload
	{
		/// <summary>
		/// With the defaults, file sending is enabled but the send interval is zero, so the base
		/// constructor throws unless a positive fiscalFileSendInterval is passed.
		/// </summary>
		public AuthorityBackgroundWorkerAsyncAnswerProcessing(
			AsyncAuthorityCommunication<TResult, TPayload, TIntermediateResult> authorityCommunication,
			bool asynchronousFileSendingEnabled = true,
			TimeSpan fiscalFileSendInterval = new TimeSpan(),
			bool asynchronousRequestProcessingEnabled = false,
			TimeSpan authorityResponsePollInterval = new TimeSpan(),
			int maxSendRequestsPerCycle = 1,
			int maxPollRequestsPerCycle = 0,
			string workerName = "BackgroundAuthorityCommunicationWorker") : 
			base(authorityCommunication, asynchronousFileSendingEnabled, fiscalFileSendInterval, asynchronousRequestProcessingEnabled, authorityResponsePollInterval, maxSendRequestsPerCycle, maxPollRequestsPerCycle, workerName)
		{
		}
	}
}
