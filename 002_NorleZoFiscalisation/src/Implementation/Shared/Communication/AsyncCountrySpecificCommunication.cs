/*
 * Extends the country-specific authority communication base with four public delegate fields for
 * handling an intermediate response and polling for data; each stays null until a caller assigns
 * it.
 */
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
    public class AsyncCountrySpecificCommunication<TResult, TPayload, TIntermediateResult> : CountrySpecificAuthorityCommunicationBase<TResult, TPayload> where TPayload : ISendDataPayload
    {
        /// <summary>
        /// Returns the intermediate result with a flag saying whether polling is required and a
        /// string-keyed map of file moves for errors.
        /// </summary>
        public Func<string, string, bool, IEnumerable<string>, IDictionary<string, object>, (TIntermediateResult result, bool pollingRequired, IDictionary<string, FileMoveInfo> errorMoves)> ProcessIntermediateResponse;
        public Func<IEnumerable<string>, IDictionary<string, object>, IEnumerable<PollingRequestData>> GetRequestData;
        public Func<PollingRequestData, (string requestXml, CommunicationsErrorResponse error)> PollForData;
        public Func<IDictionary<string, object>, TResult> RespondToPollingConnectionError;

    }
}
