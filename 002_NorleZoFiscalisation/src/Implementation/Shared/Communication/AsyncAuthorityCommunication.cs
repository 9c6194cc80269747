using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using Microsoft.Extensions.Logging;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
	/// <summary>
	/// Base class to perform some neccessary operations to send data to authority servers.
	/// </summary>
	/// <typeparam name="TPayload">Send data payload must be of type <see cref="ISendDataPayload"/></typeparam>
	/// <seealso cref="NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunicationBase{TResult, TPayload, TIntermediateResult}" />
	public class AsyncAuthorityCommunication<TResult, TPayload, TIntermediateResult> :
		AuthorityCommunicationBase<TResult, TPayload, TIntermediateResult>
		where TPayload : ISendDataPayload
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AsyncAuthorityCommunication{TResult, TPayload, TIntermediateResult}" /> class.
		/// </summary>
		/// <param name="storage">The storage.</param>
		/// <param name="countrySpecificFunctions">The country specific functions.</param>
		/// <param name="logger">The logger.</param>
		/// <param name="isTestClient">If true use urls for testing purposes</param>
		/// <param name="errorSimulation">If set to value other than <see cref="ErrorSimulationMode.None"/>
		/// will simulate listed communication errors</param>
		/// <param name="throwExceptionOnConnectionError">If true throws exceptions on connection problems to authority servers</param>
		public AsyncAuthorityCommunication(CommunicationStorage storage,
										   AsyncCountrySpecificCommunication<TResult, TPayload, TIntermediateResult> countrySpecificFunctions,
										   ILogger logger,
										   bool isTestClient = false,
										   ErrorSimulationMode errorSimulation = ErrorSimulationMode.None,
										   bool throwExceptionOnConnectionError = true)
			: base(storage, countrySpecificFunctions, logger, isTestClient, errorSimulation, throwExceptionOnConnectionError)
		{
		}
	}
}
