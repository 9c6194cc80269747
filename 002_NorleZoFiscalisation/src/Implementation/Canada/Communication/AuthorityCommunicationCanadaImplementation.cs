/*
 * Sends fiscal transactions stored in the authority communication storage to Quebec's WebSRM
 * service and interprets its replies. OrderAndSplitQueue sorts the pending documents and cuts them
 * into batches whose serialized JSON stays within maxBatchSize. SendData signs the connection with
 * the SEV certificate and posts either one transaction or a batch wrapper through WebSrmConnector.
 * ProcessResponse parses the raw reply into one status per document. An error reply is classified
 * by return code and written to the audit log. A success reply instead yields an encrypted QR code
 * and yearly counters built from the first affected document and the last signed response.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Canada.Batch;
using NorleZo.Fiscalisation.Implementation.Canada.Model;
using NorleZo.Fiscalisation.Implementation.Canada.Models;
using NorleZo.Fiscalisation.Implementation.Canada.WebSrm;
using NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Model;
using NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Utils;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Signing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Canada.Communication
{
    /// <summary>
    /// Country hooks for Canada, with CanadaResponseProcessResult as the result type and object as
    /// the per-document status payload. Every stored document is read through the base
    /// AuthorityCommunicationStorage, and its RawData is JSON that Newtonsoft deserializes into
    /// Transaction.
    /// </summary>
    internal class AuthorityCommunicationCanadaImplementation : AuthorityCommunicationCountryImplementationBase<CanadaResponseProcessResult, object>
    {
        /// <summary>
        /// Source of the last signed document response used for the counters, the audit log target,
        /// and the WebSRM error trigger fired after server or connection failures.
        /// </summary>
        private TrustedFiscalModuleCanada _trustedFiscalModuleCanada;
        /// <summary>
        /// Looked up twice: once for the SEV client certificate in SendData and once for the WebSRM
        /// certificate whose public key encrypts the QR data.
        /// </summary>
        private ITrustedCertificateStore _iTrustedCertificateStore;
        /// <summary>
        /// Provides the device identifier, both certificate serial numbers, the certification flag
        /// and the WebSRM connection timeout used throughout the class.
        /// </summary>
        private ClientConfigurationCanada _clientConfiguration;

        // Quebec fiscalisation protocol states that a maximum of 256kb can be sent as the "transactions" field in the http payload
        private const int maxBatchSize = 262_144;

        public AuthorityCommunicationCanadaImplementation(
            FiscalClient client,
            IAuthorityCommunicationStorage authorityCommunicationStorage,
            Func<string, X509Certificate2> getExternalCertificate,
            TrustedFiscalModuleCanada trustedFiscalModuleCanada,
            ITrustedCertificateStore iTrustedCertificateStore,
            ClientConfigurationCanada clientConfiguration,
            ILogger logger
        ) : base(getExternalCertificate, client, authorityCommunicationStorage, logger)
        {
            _trustedFiscalModuleCanada = trustedFiscalModuleCanada;
            _iTrustedCertificateStore = iTrustedCertificateStore;
            _clientConfiguration = clientConfiguration;
        }

        /// <summary>
        /// Builds one status per affected document from the raw WebSRM reply. Identifiers are
        /// mapped to transaction Ids, and any error entry turns the whole reply into an error
        /// result keyed by those Ids. Without errors it computes the QR code and counters for the
        /// first identifier's document, and every document is marked successful.
        /// </summary>
        public override AuthorityCommunicationProcessingResult<CanadaResponseProcessResult, object> ProcessResponse(string rawResponse, Guid currentDocumentIdentifier, IEnumerable<Guid> affectedDocumentIdentifiers)
        {
            // An empty sequence also throws ArgumentNullException, so at least one identifier is
            // always required.
            if (affectedDocumentIdentifiers == null || !affectedDocumentIdentifiers.Any())
            {
                throw new ArgumentNullException(nameof(affectedDocumentIdentifiers));
            }

            var activeElementInBatchRequestId = affectedDocumentIdentifiers.First();
            CanadaResponseProcessResult fiscalResponse = null;

            var isActiveDocument = currentDocumentIdentifier == activeElementInBatchRequestId;

            // A null or empty reply is rejected before any storage access.
            if (string.IsNullOrEmpty(rawResponse))
            {
                throw new Exception("No response was returned from WebSRM");
            }

            // Same element as First() above; a first entry equal to Guid.Empty is rejected as
            // missing.
            Guid lastOldestAffectedDocumentIdentifier = affectedDocumentIdentifiers.FirstOrDefault();

            if (lastOldestAffectedDocumentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("No document identifiers provided.", nameof(affectedDocumentIdentifiers));
            }

            // The first identifier's stored content is the document the QR code and counters are
            // computed for on success. ParseJsonCanadaTransaction rejects blank content.
            var lastOldestAffectedDocumentContent = this.AuthorityCommunicationStorage.GetDocumentContent(lastOldestAffectedDocumentIdentifier);

            var documentToProcess = ParseJsonCanadaTransaction(lastOldestAffectedDocumentContent.RawData);

            var responseTransaction = UtilesJSON.ParseResponseTransaction(rawResponse);

            // Maps each transaction Id to its document Guid, because WebSRM error entries name
            // transactions by NoTrans and not by Guid. If two documents share an Id, the first one
            // wins, and the second Guid never gets a status.
            var contentAndGuidLookup = new Dictionary<string, Guid>();

            foreach (var affectedDocumentIdentifier in affectedDocumentIdentifiers)
            {
                var documentData = this.AuthorityCommunicationStorage.GetDocumentContent(affectedDocumentIdentifier);
                var document = Newtonsoft.Json.JsonConvert.DeserializeObject<Transaction>(documentData.RawData);

                if (!contentAndGuidLookup.ContainsKey(document.Id))
                {
                    contentAndGuidLookup.Add(document.Id, affectedDocumentIdentifier);
                }
            }

            // A single error entry is enough to make the whole result an error: no QR code or
            // counters are produced, even for documents the errors do not name.
            if (responseTransaction.LstErreurs.Count > 0)
            {
                _WriteWebSRMErrorsToAuditLog(rawResponse, responseTransaction);

                var statusMap =
                    new Dictionary<Guid, AuthorityCommunicationProcessingStatus<object>>();

                foreach (var error in responseTransaction.LstErreurs)
                {
                    this.Logger.LogError("ERROR! Id : {ErId}", error.Id);
                    this.Logger.LogError("ERROR! Message : {ErMess}", error.Mess);
                    this.Logger.LogError("Transaction number : {ErNoTrans}", error.NoTrans);

                    if (error.CodRetour != null)
                    {
                        this.Logger.LogError(
                            "ERROR! Return code : {ErCodRetour}",
                            error.CodRetour
                        );
                    }

                    // A missing return code counts as "0". Classification is by last character
                    // only: null, "10", "21" or "35" go to the retransmit branch, while "12" or
                    // "34" go to the final-error branch.
                    var returnCode = error.CodRetour ?? "0";
                    if (
                        returnCode.EndsWith("0")
                        || returnCode.EndsWith("1")
                        || returnCode.EndsWith("5")
                    )
                    {
                        // see QuebecDocumentation section "1.7.3 Transaction processing logic" for more details

                        this.Logger.LogError(
                            "Transaction number {ErNoTrans} was not transmitted. As a result, your SEV will have to retransmit it in a batch during the next Transaction-type request.",
                            error.NoTrans
                        );

                        // Errors with a null or unknown NoTrans set no status. Only the first
                        // error naming a document decides its status; later errors for the same
                        // document are only logged.
                        if (
                            error.NoTrans != null && contentAndGuidLookup.ContainsKey(error.NoTrans)
                            && !statusMap.ContainsKey(contentAndGuidLookup[error.NoTrans])
                        )
                        {
                            // The status text marks the document as to be sent again in a later
                            // batch.
                            statusMap.Add(
                                contentAndGuidLookup[error.NoTrans],
                                new AuthorityCommunicationProcessingStatus<object>(
                                    true,
                                    false,
                                    "cod retour: " + error.CodRetour + " (no move = send again)"
                                )
                            );
                        }
                    }
                    else
                    {
                        if (
                            error.NoTrans != null && contentAndGuidLookup.ContainsKey(error.NoTrans)
                            && !statusMap.ContainsKey(contentAndGuidLookup[error.NoTrans])
                        )
                        {
                            // The status text marks the document as rejected for good, so it must
                            // not be sent again.
                            statusMap.Add(
                                contentAndGuidLookup[error.NoTrans],
                                new AuthorityCommunicationProcessingStatus<object>(
                                    true,
                                    true,
                                    "cod retour: "
                                        + error.CodRetour
                                        + " (error = do not send again)"
                                )
                            );
                        }
                    }
                }

                // Documents named by no error receive the same (false, true, "(success)") status
                // that a fully accepted reply gives. This way every mapped Guid ends up in the
                // result.
                foreach (var jsonIdentifierGuidPair in contentAndGuidLookup)
                {
                    if (!statusMap.ContainsKey(jsonIdentifierGuidPair.Value))
                    {
                        statusMap.Add(
                            jsonIdentifierGuidPair.Value,
                            new AuthorityCommunicationProcessingStatus<object>(
                                false,
                                true,
                                "(success)"
                            )
                        );
                    }
                }

                // The error list copies every WebSRM error, including those whose NoTrans matched
                // no stored document.
                fiscalResponse = new CanadaResponseProcessResult()
                {
                    ResponseWasError = true,
                    Errors = responseTransaction
                        .LstErreurs.Select(x =>
                        {
                            return new ResponseError()
                            {
                                FiscalDocumentNumber = x.NoTrans,
                                Id = x.Id,
                                Message = x.Mess,
                                ReturnCode = x.CodRetour,
                            };
                        })
                        .ToList(),
                };

                return new AuthorityCommunicationProcessingResult<
                    CanadaResponseProcessResult,
                    object
                >()
                {
                    Result = fiscalResponse,
                    Reasons = statusMap,
                };
            }

            // The full raw reply is logged at Information level before the individual fields.
            this.Logger.LogInformation(rawResponse);
            this.Logger.LogInformation(
                "Next test case : {ReponseTransactionCasEssai}",
                responseTransaction.CasEssai
            );
            this.Logger.LogInformation(
                "NoTrans : {ReponseTransactionNoTrans}",
                responseTransaction.NoTrans
            );
            this.Logger.LogInformation(
                "PsiNoTrans : {ReponseTransactionPsiNoTrans}",
                responseTransaction.PsiNoTrans
            );
            this.Logger.LogInformation(
                "PsiDatTrans : {ReponseTransactionPsiDatTrans}",
                responseTransaction.PsiDatTrans
            );
            this.Logger.LogInformation(
                "noLot : {ReponseTransactionNoLot}",
                responseTransaction.NoLot
            );
            this.Logger.LogInformation(
                "datLot : {ReponseTransactionDatLot}",
                responseTransaction.DatLot
            );
            this.Logger.LogInformation(
                "jsonVersi : {ReponseTransactionJsonVersi}",
                responseTransaction.JsonVersi
            );
            // The QR code comes from the stored first document, not from the reply. Its fields
            // must therefore already hold the signatures and amounts that were sent.
            var (qrCode, concatenatedStr) = GenerateQrCode(documentToProcess);

            // Non-actual entries are included, but only responses that carry a fiscal response
            // signature count, so the counters continue from the last signed document.
            var stateAtLastDocumentSigned =
                this._trustedFiscalModuleCanada.FiscalStorageProvider.DocumentStorageProvider.GetLastDocumentResponse(
                    onlyActual: false,
                    requiresFiscalResponseSignature: true
                );

            // counters start again with every new year
            var lastDocumentSignedInOtherYear =
                stateAtLastDocumentSigned != null
                && (
                    FiscalResponseCanada.SignatureDate(stateAtLastDocumentSigned) == null
                    || FiscalResponseCanada.SignatureDate(stateAtLastDocumentSigned).Length < 4
                    || int.Parse(FiscalResponseCanada.SignatureDate(stateAtLastDocumentSigned).Substring(0, 4)) != DateTime.Now.Year
                );

            // Example: the last signed response in the current year has CountTransactions 41, so
            // the new result gets 42. If there is no previous response, or it was signed in
            // another year, the counter starts from 0 and the result gets 1. A signature date that
            // is null or shorter than four characters also counts as another year.
            var previousYearCounter =
                stateAtLastDocumentSigned != null && !lastDocumentSignedInOtherYear
                    ? FiscalResponseCanada.CountTransactions(stateAtLastDocumentSigned)
                    : 0;

            // The payment counter resets together with the transaction counter but only grows for
            // payment transactions. With a previous value of 7, a payment gives 8 and any other
            // transaction keeps 7.
            var previousYearPaymentCounter =
                stateAtLastDocumentSigned != null && !lastDocumentSignedInOtherYear
                    ? FiscalResponseCanada.CountPaymentTransactions(stateAtLastDocumentSigned)
                    : 0;

            CanadaResponseProcessResult result = new CanadaResponseProcessResult
            {
                ResponseWasError = false,
                QrCode = qrCode,
                ConcatenatedString = concatenatedStr,
                CountTransactions = previousYearCounter + 1,
                CountPaymentTransactions = IsPaymentTransaction(documentToProcess)
                    ? previousYearPaymentCounter + 1
                    : previousYearPaymentCounter,
                CasEssai = responseTransaction.CasEssai,
                NoTrans = responseTransaction.NoTrans,
                PsiNoTrans = responseTransaction.PsiNoTrans,
                PsiDatTrans = responseTransaction.PsiDatTrans,
                NoLot = responseTransaction.NoLot,
                DatLot = responseTransaction.DatLot,
                JsonVersi = responseTransaction.JsonVersi,
            };

            // On success every document in the Id lookup, and so every distinct affected Guid,
            // gets the same success status.
            return new AuthorityCommunicationProcessingResult<
                CanadaResponseProcessResult,
                object
            >()
            {
                Result = result,
                Reasons = contentAndGuidLookup.ToDictionary(
                    kvp => kvp.Value,
                    kvp => new AuthorityCommunicationProcessingStatus<object>(false, true, "(success)")
                ),
            };
        }

        /// <summary>
        /// Only logs the failure and returns a result with all fields at their defaults; no
        /// per-document status is produced here.
        /// </summary>
        public override CanadaResponseProcessResult RespondToConnectionError(
            IEnumerable<Guid> affectedDocumentIdentifiers
        )
        {
            this.Logger.LogError("Error connecting to WebSRM");

            CanadaResponseProcessResult fiscalResponse = new CanadaResponseProcessResult();

            return fiscalResponse;
        }

        /// <summary>
        /// Resolves the SEV certificate, sends the listed documents to WebSRM, and returns the raw
        /// response together with any error response. Server and connection errors also fire the
        /// trusted fiscal module's WebSRM error trigger.
        /// </summary>
        public override CommunicationsResponse SendData(
            DocumentIdentifiersToSend documentIdentifiers,
            Guid currentDocumentIdentifier,
            Guid requestIdentifier
        )
        {
            var deviceId = _clientConfiguration.DeviceIdentifier;
            string response;

            CommunicationsErrorResponse errorResponse = null;

            // The SEV certificate is found by configured serial number; if none is found, a
            // ValidationException is thrown before any connection is opened.
            var sevCert = Utiles.GetCertificate(
                _clientConfiguration.SevCertSerialNumber,
                _iTrustedCertificateStore
            );

            if (sevCert == null)
            {
                throw new ValidationException(
                    "SEV certificate could not be determined from serial number: "
                        + _clientConfiguration.SevCertSerialNumber
                );
            }

            // The same test client and certification flags also choose the QR code URL in
            // GenerateQrCode, so both always target the same environment.
            var connector = new WebSrmConnector(
                sevCert,
                this.Client.TestClient,
                _clientConfiguration.IsCertification,
                _clientConfiguration.WebSrmConnectionTimeout,
                _iTrustedCertificateStore,
                this.Logger
            );

            // One identifier is sent as a plain transaction. Two or more are packed into a wrapper
            // in which the current document becomes CurrentTransaction and the rest form
            // TransactionLot.
            if (documentIdentifiers.DocumentIdentifiers.Count() == 1)
            {
                Transaction documentToProcess = this.ReadTransactionFromFile(
                    documentIdentifiers.DocumentIdentifiers.First()
                );
                response = connector.SendTransactionWithoutProcessing(
                    documentToProcess,
                    this.Client,
                    _clientConfiguration,
                    deviceId,
                    out errorResponse
                );
            }
            else
            {
                // Filled by ReadBatchFromFiles with each transaction Id and its document Guid.
                var sentTransactionIdsAndDocumentIdentifiers = new Dictionary<string, Guid>();

                var batch = this.ReadBatchFromFiles(
                    documentIdentifiers.DocumentIdentifiers,
                    currentDocumentIdentifier,
                    sentTransactionIdsAndDocumentIdentifiers
                );

                response = connector.SendTransactionWithoutProcessing(
                    batch,
                    this.Client,
                    _clientConfiguration,
                    deviceId,
                    out errorResponse
                );
            }

            // Only ServerError and ConnectionError fire the trigger. Any other error type is
            // returned unchanged, and the response and error response are returned together in
            // every case.
            if (errorResponse != null)
            {
                switch (errorResponse.GetErrorType())
                {
                    case AuthorityCommunicationError.ServerError:
                    case AuthorityCommunicationError.ConnectionError:
                        {
                            // No need to set value here. We trigger for a general check.
                            Document d = null;
                            // A null document is passed on purpose, as the comment above says, to
                            // request a general check.
                            this._trustedFiscalModuleCanada.WebSrmErrorTrigger(d);
                            break;
                        }
                }
            }

            return new CommunicationsResponse(response, errorResponse);
        }

        /// <summary>
        /// WebSRM allows a maximum transaction batch size.
        /// This method splits the fiscalisation queue in chunks of easily transmittable hunks.
        /// </summary>
        /// <param name="documentIdentifierList">The identifier list of the fiscalisation queue</param>
        /// <returns>
        /// a set of batches containing all document identifiers.
        /// each batch has a maximum size that fits into the http packet size.
        /// </returns>
        public IOrderedEnumerable<IOrderedEnumerable<Guid>> SplitQueueInChunks(
            IOrderedEnumerable<Guid> documentIdentifierList,
            Guid currentDocumentIdentifier
        )
        {
            // With zero or one identifier the list is returned unchanged as a single chunk, so an
            // empty queue yields one empty chunk rather than none.
            if (documentIdentifierList.Count() <= 1)
            {
                // no need to iterate the entire queue if there is only one document in it
                // also solves a problem: this prevents the batch size of the active document to be padded to maximum batch size when sending single documents
                return new List<IOrderedEnumerable<Guid>> { documentIdentifierList }.OrderBy(_ => 1);
            }

            (
                Guid DocumentIdentifier,
                Transaction DocumentRequestRepresentation
            ) activeTransaction = default;

            // Batches are appended in the order they are closed. After the loop the list of
            // batches is reversed, so the batch closed last, which holds the active transaction,
            // comes first. OrderBy with a constant key is stable, so it keeps each list's order
            // and only supplies the IOrderedEnumerable type.
            var batchedDocumentIdentifiers = new List<List<Guid>>();

            var currentBatch = new List<(
                Guid DocumentIdentifier,
                Transaction DocumentRequestRepresentation
            )>();

            // Mirrors currentBatch as a serializable payload used only to measure size. The active
            // transaction is left out of it until the final size check.
            var wrapperContainingActiveTransaction = new TransactionPayloadWrapper();

            for (var currentQueueEntry = 0; currentQueueEntry < documentIdentifierList.Count(); currentQueueEntry++)
            {
                var currentDocumentGuid = documentIdentifierList.ElementAt(currentQueueEntry);

                var isLastEntry = documentIdentifierList.Count() == currentQueueEntry + 1;

                // Through OrderAndSplitQueue the active document sorts first, so this branch runs
                // on the first iteration and its transaction is held back for the last batch.
                if (currentDocumentGuid == currentDocumentIdentifier)
                {
                    // we remember the transaction, do not process it just yet

                    activeTransaction = (
                        currentDocumentGuid,
                        ReadTransactionFromFile(currentDocumentGuid)
                    );

                    continue;
                }

                // Example: if the lot already serializes to 250,000 bytes and adding this
                // transaction gives 263,000, that exceeds 262,144. The batch is closed without it,
                // and this transaction starts the next batch.
                var queuedTransaction = ReadTransactionFromFile(currentDocumentGuid);

                // we try to include the transaction into the batch
                var currentBatchSize = GetBatchSize(
                    wrapperContainingActiveTransaction,
                    queuedTransaction
                );

                // can batch be extended with the current element anymore without breaking the limit? if not, finish batch beginning by converting the batch into an identifier list
                if (currentBatchSize > maxBatchSize)
                {
                    // The size check includes the candidate, but the closed batch does not, so
                    // each closed batch stayed under the limit when it was last measured.
                    batchedDocumentIdentifiers.Add(currentBatch.Select(x => x.DocumentIdentifier).ToList());

                    // start a new batch
                    currentBatch.Clear();

                    wrapperContainingActiveTransaction = new TransactionPayloadWrapper();
                }

                wrapperContainingActiveTransaction.RequestTransaction.TransactionLot.Add(
                    queuedTransaction
                );
                currentBatch.Add((currentDocumentGuid, queuedTransaction));

                // for last entry also try to fit the active entry in
                if (isLastEntry)
                {
                    // Only at the last entry is the active transaction measured. It is placed as
                    // CurrentTransaction rather than in the lot, the same way ReadBatchFromFiles
                    // places it when sending.
                    var currentBatchSizeWithActiveElement = GetBatchSize(
                        wrapperContainingActiveTransaction,
                        activeTransaction.DocumentRequestRepresentation,
                        includeAsActiveTransaction: true
                    );
                    if (currentBatchSizeWithActiveElement > maxBatchSize)
                    {
                        // if the active element doesn't fit into the current batch without breaking above the size limit, the active element will have to be handled singlehandedly
                        // there is currently no other way to handle it correctly

                        // the active element was always supposed to be the last element of the batch
                        if (currentBatch.Count() <= 1)
                        {
                            // the batch has a size unit, but that unit seems to break the 250kb limit... what witchcraft is this??
                            Logger.LogError(
                                "Error: a transaction batch contains only one transaction, but would be together with the active transaction bigger than 250kb. Please report this to the appropriate authorities."
                            );

                            // A lone queued transaction plus the active one cannot be split
                            // further, so the queue cannot be sent and splitting stops here.
                            throw new ArgumentOutOfRangeException(
                                "A transaction batch contains only one transaction, but would be together with the active transaction bigger than 250kb. Please report this to the appropriate authorities."
                            );
                        }

                        // we will split the last batch from the batched entries, so that the other batches will be more evenly sized

                        // grab current batch without last entry
                        var batch1 = currentBatch.Take(currentBatch.Count() - 1);
                        // grab the last batch entry
                        var batch2 = new List<(Guid, Transaction)>();
                        // The second batch holds the active transaction and the last queued entry,
                        // with the active one listed first. The first batch keeps all earlier
                        // entries.
                        batch2.Add(activeTransaction);
                        batch2.Add(currentBatch[currentBatch.Count() - 1]);

                        batchedDocumentIdentifiers.Add(batch1.Select(x => x.Item1).ToList());
                        batchedDocumentIdentifiers.Add(batch2.Select(x => x.Item1).ToList());
                    }
                    else
                    {
                        // extend current batch with the active transaction
                        currentBatch = currentBatch.Prepend(activeTransaction).ToList();

                        batchedDocumentIdentifiers.Add(currentBatch.Select(x => x.DocumentIdentifier).ToList());
                    }
                }
            }

            // lets return the batches. they come in a reverse order, so we have to reorder them first.
            return batchedDocumentIdentifiers
                .Select(x =>
                {
                    // also reorder each batch locally
                    return x.OrderBy(_ => 1);
                })
                .Reverse()
                .OrderBy(_ => 1);
        }


        /// <summary>
        /// Sorts newest first, with the active document given DateTimeOffset.MaxValue so it always
        /// comes first. Example: A at 10:00, B at 11:00 and active C at 09:00 give C, B, A. Equal
        /// timestamps keep the dictionary's enumeration order.
        /// </summary>
        public IOrderedEnumerable<Guid> OrderQueue(
            IDictionary<Guid, DateTimeOffset> documentList,
            Guid currentDocumentIdentifier)
        {
            // special case
            // all documents except for the active one must be ordered correctly, then the active one should always be the last one that gets sent
            return documentList.Keys.OrderByDescending(x => x == currentDocumentIdentifier ? DateTimeOffset.MaxValue : documentList[x]);
        }

        /// <summary>
        /// The split depends on this ordering: the active document first and the oldest entry last,
        /// which is where the active transaction gets measured.
        /// </summary>
        public override IOrderedEnumerable<IOrderedEnumerable<Guid>> OrderAndSplitQueue(IDictionary<Guid, DateTimeOffset> documentList, Guid currentDocumentIdentifier)
        {
            var orderedQueue = this.OrderQueue(documentList, currentDocumentIdentifier);

            return this.SplitQueueInChunks(orderedQueue, currentDocumentIdentifier);
        }

        /// <summary>
        /// Concatenates selected transaction fields, each through FixedString with a field width,
        /// into one string. It encrypts that string with the WebSRM public key and appends the
        /// URL-encoded Base64 ciphertext to the QR code URL. The plain string is also returned, so
        /// callers keep both forms.
        /// </summary>
        private (string QrCode, string ConcatenatedString) GenerateQrCode(Transaction canadaTransaction)
        {
            // example:
            // 0000000000000000000000001234567899ER701203302202B102483 110 5TQ0004811001 TAXICHELLE    F00000000001700018292381554192000004911230000000000000000047500000016267500812233440000000082500000123700008700000.0000.0000017500650000000000081422
            // this can easily be assembeled with the string builder or string concat functionality provided by c-sharp.
            // In order to do this we need to convert all amounts from the format we use (always a dot as comma separator) into the format quebec wants (always a comma as comma separator and grouping allowed)

            var stringBuilder = new StringBuilder();

            // Field order and widths: thumbprint 40, date 14, four amounts of 13 each, GST id 15,
            // QST id 16, print mode 3, mode 3, two signatures of 88 each, then the Id at 10. Null
            // amounts, tax ids or signatures reach FixedString as null through the ?. operators.
            stringBuilder.Append(
                TrustedFiscalModuleCanada.FixedString(canadaTransaction.SrsCertificateThumbprint, 40)
            );
            stringBuilder.Append(
                TrustedFiscalModuleCanada.FixedString(canadaTransaction.TransactionDate, 14)
            );
            stringBuilder.Append(
                TrustedFiscalModuleCanada.FixedString(canadaTransaction.Amount?.PaidGst, 13)
            );
            stringBuilder.Append(
                TrustedFiscalModuleCanada.FixedString(canadaTransaction.Amount?.PaidQst, 13)
            );
            stringBuilder.Append(
                TrustedFiscalModuleCanada.FixedString(canadaTransaction.Amount?.AfterTaxation, 13)
            );
            stringBuilder.Append(
                TrustedFiscalModuleCanada.FixedString(canadaTransaction.Amount?.Mtdu, 13)
            );
            stringBuilder.Append(
                TrustedFiscalModuleCanada.FixedString(canadaTransaction.RegisteredTaxIds?.GstId, 15)
            );
            stringBuilder.Append(
                TrustedFiscalModuleCanada.FixedString(canadaTransaction.RegisteredTaxIds?.QstId, 16)
            );
            stringBuilder.Append(
                TrustedFiscalModuleCanada.FixedString(canadaTransaction.PrintMode, 3)
            );
            stringBuilder.Append(TrustedFiscalModuleCanada.FixedString(canadaTransaction.Mode, 3));
            stringBuilder.Append(
                TrustedFiscalModuleCanada.FixedString(
                    canadaTransaction.SrsSignatures?.Signature,
                    88
                )
            );
            stringBuilder.Append(
                TrustedFiscalModuleCanada.FixedString(
                    canadaTransaction.SrsSignatures?.PreviousSignature,
                    88
                )
            );

            // yeah, the string consists of two different paddings...
            // https://www.revenuquebec.ca/documents/en//dossiers-thematiques/dtz-cai-dev1-105-autorite-fiscale-2-0-documentation-developpeur-logiciel-caisse.pdf#%5B%7B%22num%22%3A352%2C%22gen%22%3A0%7D%2C%7B%22name%22%3A%22XYZ%22%7D%2C72%2C-61%2C0%5D

            // The request transaction element identifier of the MEV for the transaction of the request received in an input parameter of the web service. Also called “Unique document identification/numbering”.
            stringBuilder.Append(
                TrustedFiscalModuleCanada.FixedString(canadaTransaction.Id.PadLeft(10, '='), 10)
            );

            // The last field is the Id left-padded with '=' to ten characters, so "123" becomes
            // "=======123"; an Id of ten or more characters is left unchanged by PadLeft.
            var concatenatedDataString = stringBuilder.ToString();


            // The first certificate matching the configured WebSRM serial is used; if none is
            // found, an InvalidOperationException is thrown before anything is encrypted.
            var certificates =
                _iTrustedCertificateStore.GetCertificateBySerialNumber(
                    _clientConfiguration.WebSrmCertSerialNumber
                );
            var cert = certificates?.FirstOrDefault();

            if (cert == null)
            {
                throw new InvalidOperationException("No valid certificate found (MEVWEB).");
            }

            // The public key is fetched again by that certificate's own serial number rather than
            // taken from the certificate object.
            var publicRsa = Utiles.GetRSAPublicKeyWEBSRM(
                cert.SerialNumber,
                _iTrustedCertificateStore
            );

            // RSA with PKCS#1 v1.5 padding uses random padding bytes, so the same string gives a
            // different ciphertext, and thus a different QR code, on every call.
            var encryptedBytes = publicRsa.Encrypt(
                Encoding.UTF8.GetBytes(concatenatedDataString),
                RSAEncryptionPadding.Pkcs1
            );

            // Base64 without line breaks can contain '+', '/' and '=', which is why the value is
            // URL-encoded before it is appended.
            var base64Encrypted = Convert.ToBase64String(
                encryptedBytes,
                Base64FormattingOptions.None
            );

            // The URL prefix is chosen from the same test client and certification flags that
            // SendData passes to WebSrmConnector.
            var urls = new WebSrmUrls(this.Client.TestClient, _clientConfiguration.IsCertification);

            var qrCode = urls.UrlQrCode + WebUtility.UrlEncode(base64Encrypted);

            // Both the QR URL and the unencrypted concatenated string are logged at Information
            // level.
            Logger.LogInformation("QR code: {qrCode}", qrCode);
            Logger.LogInformation(
                "Concatenated string: {concatenatedStr}",
                concatenatedDataString
            );

            return (qrCode, concatenatedDataString);
        }

        /// <summary>
        /// Returns the message unchanged when it is null, fits, or maxLength is not positive.
        /// Otherwise it cuts to maxLength - 3 characters and adds "...": "abcdefgh" with limit 5
        /// becomes "ab...".
        /// </summary>
        private string _TrimMessageToMaxLength(string message, int maxLength)
        {
            if (message == null || maxLength <= 0 || message.Length <= maxLength)
            {
                return message;
            }

            return message.Substring(0, maxLength - 3) + "...";
        }

        /// <summary>
        /// Writes one audit entry summarising all WebSRM errors of a reply, using the client's
        /// unique id and the local time.
        /// </summary>
        private void _WriteWebSRMErrorsToAuditLog(
            string response,
            ResponseTransaction responseTransaction
        )
        {
            // Each error becomes "Id|code" joined by ";" with a missing code written as "0", so
            // errors (A, null) and (B, "12") give "A|0;B|12".
            var errorLogInformation = string.Join(
                ";",
                responseTransaction.LstErreurs.Select(x =>
                    x.Id + "|" + (x.CodRetour ?? "0")
                )
            );

            this._trustedFiscalModuleCanada.TrustedFiscalModule.AddAuditLog(
                new AuditLogEntry(
                    uniqueClientId: this.Client.UniqueClientId,
                    auditDateTime: DateTime.Now,
                    logEntryType: LogEntryType.CanadaWebSRMErrorPart,
                    message: errorLogInformation
                ),
                true,
                out bool _
            );
        }

        /// <summary>
        /// Returns the UTF-8 byte count of the JSON a batch would have with the given transaction
        /// added. Because the whole wrapper is serialized, the count covers the request structure
        /// and not just the transactions field.
        /// </summary>
        private int GetBatchSize(
            TransactionPayloadWrapper batch,
            Transaction transactionToInclude,
            bool includeAsActiveTransaction = false
        )
        {
            // The lot list is copied so that measuring never changes the caller's wrapper; the
            // transactions themselves and CurrentTransaction are shared, not copied.
            var batchToEvaluate = new TransactionPayloadWrapper()
            {
                RequestTransaction = new RequestTransaction()
                {
                    CurrentTransaction = batch.RequestTransaction.CurrentTransaction,
                    TransactionLot = new List<Transaction>(
                        batch.RequestTransaction.TransactionLot
                    ),
                },
            };

            // Replaces CurrentTransaction instead of appending to the lot, matching how the active
            // document is sent.
            if (includeAsActiveTransaction)
            {
                batchToEvaluate.RequestTransaction.CurrentTransaction = transactionToInclude;
            }
            else
            {
                batchToEvaluate.RequestTransaction.TransactionLot.Add(transactionToInclude);
            }

            var serializedBatchOutcome = Newtonsoft.Json.JsonConvert.SerializeObject(
                batchToEvaluate
            );

            // http packages have a maximum package size which the quebec servers respond to with error 500 (query too long)
            // therefore it is necessary to check whether the batch will be over that maximum size and only transmit requests batched under the size limit
            return Encoding.UTF8.GetByteCount(serializedBatchOutcome);
        }

        /// <summary>
        /// Reads the stored content for the Guid from AuthorityCommunicationStorage and
        /// deserializes its RawData into a Transaction.
        /// </summary>
        private Transaction ReadTransactionFromFile(Guid fileGuid)
        {
            var documentData = this.AuthorityCommunicationStorage.GetDocumentContent(fileGuid);

            var transaction = Newtonsoft.Json.JsonConvert.DeserializeObject<Transaction>(
                documentData.RawData
            );

            return transaction;
        }

        /// <summary>
        /// Builds the wrapper for a multi-document send and records each transaction Id with its
        /// Guid in the supplied dictionary.
        /// </summary>
        private TransactionPayloadWrapper ReadBatchFromFiles(
            IEnumerable<Guid> documentIdentifiers,
            Guid currentDocumentIdentifier,
            IDictionary<string, Guid> sentTransactionIdsAndDocumentIdentifiers
        )
        {
            var transactions = new TransactionPayloadWrapper()
            {
                RequestTransaction = new RequestTransaction(),
            };

            foreach (var documentIdentifier in documentIdentifiers)
            {
                var documentData = this.AuthorityCommunicationStorage.GetDocumentContent(
                    documentIdentifier
                );
                var transaction = Newtonsoft.Json.JsonConvert.DeserializeObject<Transaction>(
                    documentData.RawData
                );

                // Only the document matching currentDocumentIdentifier becomes CurrentTransaction.
                // If it is not in the list, CurrentTransaction keeps whatever RequestTransaction's
                // constructor gives it.
                if (documentIdentifier == currentDocumentIdentifier)
                {
                    transactions.RequestTransaction.CurrentTransaction = transaction;
                }
                else
                {
                    transactions.RequestTransaction.TransactionLot.Add(transaction);
                }

                // For duplicate Ids the first Guid is kept, as in ProcessResponse's lookup.
                if (!sentTransactionIdsAndDocumentIdentifiers.ContainsKey(transaction.Id))
                {
                    sentTransactionIdsAndDocumentIdentifiers.Add(
                        transaction.Id,
                        documentIdentifier
                    );
                }
            }

            return transactions;
        }

        /// <summary>
        /// Quebec distinguishes between "payment transactions" and normal transactions.
        /// Payment transactions contain an artificial "payment" line, normal transactions do not.
        /// Fiscalisation-Counter and Fiscalisation-Signature is counted independently.
        /// </summary>
        /// <param name="canadaTransaction"></param>
        /// <returns></returns>
        private static bool IsPaymentTransaction(Transaction canadaTransaction)
        {
            // All four must hold: type "RFER", mode "OPE", an after-tax amount whose string
            // differs from zero in Quebec decimal format, and print mode "FAC". A null transaction
            // makes every comparison fail, so it returns false.
            if (
                canadaTransaction?.Type == "RFER" && // These are 2 fixed values. Identification of RFER implies REGULAR
                canadaTransaction?.Mode == "OPE" && // means the payment has its tax counter be incremented.
                canadaTransaction?.Amount?.AfterTaxation != decimal.Zero.ToQuebecDecimalString()
            ) // this was obviously not required if transaction amounts did not contain the comma separator all the way...
            {
                return canadaTransaction?.PrintMode == "FAC";
            }

            return false;
        }

        /// <summary>
        /// Blank or whitespace-only content throws ArgumentException before deserialization;
        /// otherwise the Newtonsoft result is returned as is.
        /// </summary>
        private static Transaction ParseJsonCanadaTransaction(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                throw new ArgumentException($"{nameof(json)} cannot be null or empty", nameof(json));

            return Newtonsoft.Json.JsonConvert.DeserializeObject<Transaction>(json);
        }
    }
}
