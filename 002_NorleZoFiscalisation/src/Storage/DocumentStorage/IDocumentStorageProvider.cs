/*
 * Declares the contract for storing a client's documents. Documents and their fiscal responses are
 * fetched by guid, id, document number, fiscal number or reference. Stored documents are listed
 * and closings counted over a date range. Closing and end-of-day details are queried. A separate
 * set of created documents is kept by guid together with their fiscal responses, and it can be
 * listed, stored, updated, removed and queried for its document type.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Storage.DocumentStorage;

/// <summary>
/// Stores a client's documents, their fiscal responses and the documents created but not yet
/// stored; <see cref="DocumentStorageProviderBase"/> implements it.
/// </summary>
public interface IDocumentStorageProvider
{
    bool StoreErrorDocumentsToDisk { get; set; }

    bool DocumentExists(Guid documentGuid, int daysBack = -1);

    bool DocumentExists(string documentId, int daysBack = -1);

    IEnumerable<StoredDocument> FetchStoredDocuments(DateTime fromDate, DateTime tillDate);

    int FetchStoredDocumentClosingCount(DateTime fromDate, DateTime tillDate);

    /// <summary>
    /// Writes the export for the client and date range into the caller's output stream.
    /// </summary>
    void ExportDep131(FiscalClient fiscalClient, DateTime fromDate, DateTime tillDate, Stream outputStream);

    List<Document> GetActualDocuments();

    Document GetDocument(Guid documentGuid, int daysBack = -1);

    Document GetDocument(string documentId, int daysBack = -1);

    Document GetDocumentByDocumentNumber(string documentNumber, int daysBack = -1);

    Document GetDocument(int fiscalDocumentNr, int daysBack = -1);

    FiscalResponse GetDocumentResponse(Guid documentGuid, int daysBack = -1);

    FiscalResponse GetDocumentResponse(string documentId, int daysBack = -1);

    FiscalResponse GetDocumentResponse(int fiscalDocumentNr, int daysBack = -1);

    FiscalResponse GetDocumentResponse(DocumentReference documentReference, int daysBack = -1);

    /// <summary>
    /// Each excluded entry pairs a business transaction type with a flag for whether positive
    /// amounts are allowed. The list defaults to null.
    /// </summary>
    Document GetEndOfDayDocument(FiscalClient client, bool closeMonth = false, User user = null, List<(BusinessTransactionType BusinessTransactionType, bool AllowPositiveAmounts)> businessTransactionTypesExcludedFromRevenue = null);

    DateTimeOffset? GetLastClosingDateTime();

    Document GetLastClosingDocument();

    (DateTimeOffset?, bool) GetLastNullReceiptOrFirstReceiptDateTime();

    Document GetLastDocument(bool onlyActual = true);

    DateTimeOffset? GetLastBookDateForDocumentType(DocumentType documentType);

    FiscalResponse GetLastDocumentResponse(bool onlyActual = true, bool requiresFiscalResponseSignature = false);

    string GetNextEndOfDayNumber();

    /// <summary>
    /// Stores the document and its response together with the fiscal module, the client and the
    /// cloud API key and secret.
    /// </summary>
    void StoreDocumentDocumentStore(IFiscalModulImplementation fiscalModule, FiscalClient client, Document document, FiscalResponse response, string cloudApiKey, string cloudApiSecret);

    void StoreDocumentErrorInformation(DocumentErrorInformation errorInformation);

    Dictionary<Guid, FiscalResponse> GetCreatedDocuments();

    /// <summary>
    /// Returns a flag and hands back a fiscal response through the out parameter.
    /// </summary>
    bool StoreCreatedDocument(Guid documentGuid, out FiscalResponse response);

    void UpdateCreatedDocument(Guid documentGuid, FiscalResponse fiscalResponse);

    void RemoveCreatedDocument(Guid documentGuid);

    DocumentType? GetCreatedDocumentType(Guid documentGuid);

    /// <summary>
    /// Returns null when no closing date is found after fromDate.
    /// </summary>
    DateTime? GetNextClosingDate(DateTime fromDate);
}
