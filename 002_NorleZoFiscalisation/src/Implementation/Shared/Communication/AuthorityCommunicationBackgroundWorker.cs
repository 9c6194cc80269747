/*
 * Background worker for synchronous AuthorityCommunication: file sending is always enabled and
 * response polling always disabled, with zero poll interval and zero poll limit. The send interval
 * defaults to zero, so callers must pass a positive one or the base constructor throws.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
	public class AuthorityCommunicationBackgroundWorker<TResult, TPayload> : AuthorityCommunicationBackgroundWorkerBase<TResult, TPayload, Object>
		where TPayload : Types.ISendDataPayload
	{
		public AuthorityCommunicationBackgroundWorker(
			AuthorityCommunication<TResult, TPayload> authorityCommunication,
			TimeSpan fiscalFileSendIntervalInMilliSeconds = new TimeSpan(),
			int maxSendRequestsPerCycle = 1,
			string workerName = "BackgroundAuthorityCommunicationWorker")
			: base(authorityCommunication, true, fiscalFileSendIntervalInMilliSeconds, false, new TimeSpan(),
				maxSendRequestsPerCycle, 0, workerName)	
		{
		}
	}
}
