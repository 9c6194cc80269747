/*
 * Provides the shared base for country-specific authority communication: it holds the certificate
 * lookup, client, logger and storage that subclasses use, and leaves sending, response processing
 * and connection-error handling abstract. The constructor rejects a null for any of the four
 * dependencies with ArgumentNullException. Only queue ordering has a default implementation, which
 * subclasses may override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Configuration;
using System.Security.Cryptography.X509Certificates;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication;

internal abstract class AuthorityCommunicationCountryImplementationBase<TResult, TIntermediateResult>
    : IAuthorityCommunicationCountryImplementation<TResult, TIntermediateResult>
{
    protected readonly Func<string, X509Certificate2> getExternalCertificate;
    protected FiscalClient Client { get; }
    protected ILogger Logger { get; }
    /// <summary>
    /// Unlike the other members this has a setter, so derived classes can replace the storage after
    /// construction.
    /// </summary>
    protected IAuthorityCommunicationStorage AuthorityCommunicationStorage { get; set; }

    private protected AuthorityCommunicationCountryImplementationBase(Func<string, X509Certificate2> getExternalCertificate,
        FiscalClient client, IAuthorityCommunicationStorage authorityCommunicationStorage,
        ILogger logger)
    {
        this.getExternalCertificate = getExternalCertificate ?? throw new ArgumentNullException(nameof(getExternalCertificate));
        Client = client ?? throw new ArgumentNullException(nameof(client));
        Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        AuthorityCommunicationStorage = authorityCommunicationStorage ??
                                        throw new ArgumentNullException(nameof(authorityCommunicationStorage));
    }

    public abstract CommunicationsResponse SendData(DocumentIdentifiersToSend documentIdentifiers,
        Guid currentDocumentIdentifier, Guid requestIdentifier);

    /// <summary>
    /// The default puts every document into a single group, sorted ascending by its timestamp;
    /// OrderBy(x =&gt; 0) does not reorder anything, because OrderBy is stable, and only supplies
    /// the IOrderedEnumerable type. E.g. {A: 10:00, B: 09:00} gives [[B, A]]; equal timestamps keep
    /// the dictionary's enumeration order, and an empty dictionary gives one empty group.
    /// </summary>
    public virtual IOrderedEnumerable<IOrderedEnumerable<Guid>> OrderAndSplitQueue(
        IDictionary<Guid, DateTimeOffset> documentList, Guid currentDocumentIdentifier)
    {
        return new List<IOrderedEnumerable<Guid>>
        {
            documentList.OrderBy(x => x.Value).Select(x => x.Key).OrderBy(x => 0)
        }.OrderBy(x => 0);
    }

    public abstract TResult RespondToConnectionError(IEnumerable<Guid> affectedDocumentIdentifiers);

    public abstract AuthorityCommunicationProcessingResult<TResult, object> ProcessResponse(
        string rawResponse, Guid currentDocumentIdentifier, IEnumerable<Guid> affectedDocumentIdentifiers);
}
