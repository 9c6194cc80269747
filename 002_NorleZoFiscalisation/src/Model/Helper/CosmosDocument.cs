using System;

using Newtonsoft.Json;

using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Model.Helper;

/// <summary>
/// Stored form of a document; the Id property is serialized as "id".
/// </summary>
public class CosmosDocument : StoredDocument
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CosmosDocument"/> class.
    /// </summary>
    public CosmosDocument()
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="CosmosDocument"/> class.
    /// </summary>
    /// <param name="closingIdentifier">The closing identifier of the terminal the current document originates from.</param>
    /// <param name="document">The document to store.</param>
    /// <param name="fiscalResponse">The fiscal response to the document.</param>
    /// <exception cref="ArgumentNullException">
    /// Thrown when the document is null or the closing identifier is null or empty.
    /// </exception>
    public CosmosDocument(string closingIdentifier, Document.Document document, FiscalResponse fiscalResponse)
        : base(closingIdentifier, document, fiscalResponse)
    {
        // The base constructor runs before these checks, so it receives the arguments even when
        // they are null or empty.
        if (document == null)
        {
            throw new ArgumentNullException(nameof(document));
        }

        // An empty closing identifier is rejected just like null, both with ArgumentNullException.
        if (string.IsNullOrEmpty(closingIdentifier))
        {
            throw new ArgumentNullException(nameof(closingIdentifier));
        }

        // Overwrite values
        TerminalId = document.UniqueClientId;
        // Both keys come from the document and replace whatever the base constructor set.
        Id = document.DocumentGuid;

        // We must clear this value, if there is some important data here the method constructor should have been executed higher up
        if (document.FiscalClient != null)
        {
            // This changes the caller's document object, so the client and response are gone from
            // it after construction.
            document.FiscalClient = null;
        }

        if (document.FiscalResponse != null)
        {
            document.FiscalResponse = null;
        }
    }

    /// <summary>
    /// Gets or sets the identifier of the terminal the document originates from.
    /// </summary>
    /// <value>
    /// The terminal identifier.
    /// </value>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public Guid TerminalId { get; set; }

    /// <summary>
    /// Gets or sets the Cosmos document identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
    public Guid Id { get; set; }
}
