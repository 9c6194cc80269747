/*
 * Declares the delegate slots a country fills in to plug its own sending, response processing,
 * connection-error handling and queue ordering into shared authority communication. The generic
 * subclass adds nothing and is the type that gets instantiated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Mapper.Shared.Communication;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
    public abstract class CountrySpecificAuthorityCommunicationBase<TResult, TPayload> : ICountrySpecificAuthorityCommunication where TPayload : ISendDataPayload
    {
        public Func<TPayload, IDictionary<string, object>, (string fileName, CommunicationsErrorResponse communicationsErrorResponse)> SendData;

        /// <summary>
        /// Receives two strings, a flag, the queued file names and the request bag. Returns the
        /// country's result together with a forcePolling flag and FileMoveInfo entries keyed by
        /// string.
        /// </summary>
        public Func<string, string, bool, IEnumerable<string>, IDictionary<string, object>,
            (TResult result, bool forcePolling, IDictionary<string, FileMoveInfo> fileMoveInfos)> ProcessResponse;

        public Func<IDictionary<string, object>, TResult> RespondToConnectionError;

        /// <summary>
        /// orderQueue sorts the queued names, and spitQueueInChunks groups that ordered sequence
        /// into ordered chunks; both also receive a string and the request bag.
        /// </summary>
        public Func<IEnumerable<string>, string, IDictionary<string, object>, IOrderedEnumerable<string>> orderQueue;

        public Func<IOrderedEnumerable<string>, string, IDictionary<string, object>, IOrderedEnumerable<IOrderedEnumerable<string>>> spitQueueInChunks;
    }

    public class CountrySpecificAuthorityCommunication<TResult, TPayload> : CountrySpecificAuthorityCommunicationBase<TResult, TPayload> where TPayload : ISendDataPayload
    {
    }
}
