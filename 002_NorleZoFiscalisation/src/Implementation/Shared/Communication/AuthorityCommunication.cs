/*
 * Binds the communication base to a synchronous country-specific implementation by fixing the
 * intermediate result type to Object; the background worker tests for this exact type to choose
 * SendData over SendDataDeferred.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
	public class AuthorityCommunication<TResult, TPayload> : AuthorityCommunicationBase<TResult, TPayload, Object>
		where TPayload : ISendDataPayload
	{
		public AuthorityCommunication(CommunicationStorage storage, 
						  CountrySpecificAuthorityCommunication<TResult, TPayload> countrySpecificFunctions, 
						  ILogger logger, 
						  bool isTestClient = false,
						  ErrorSimulationMode errorSimulation = ErrorSimulationMode.None,
						  bool throwExceptionOnConnectionError = true)
			: base(storage, countrySpecificFunctions, logger, isTestClient, errorSimulation, throwExceptionOnConnectionError) {}
	}
}
