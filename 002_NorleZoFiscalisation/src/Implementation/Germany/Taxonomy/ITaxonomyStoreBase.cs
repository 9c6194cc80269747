/*
 * Declares the persistence contract for German taxonomy data, keyed per client by a Guid and
 * mostly by cash point closing number. It covers the open closing's header, security data and
 * transactions; finished closings, which are queried by a start and end date; the client's
 * transaction references; and TSE tar exports labelled with serial, implementation type and
 * version.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    /// <summary>
    /// Store of the taxonomy data of a client: the open cash point closing (head, security and
    /// transactions), the finished closings, the transaction references and the TSE tar exports.
    /// </summary>
    public interface ITaxonomyStoreBase
    {
        int GetOpenCashPointClosingNumber(Guid uniqueClientId);

        /// <summary>
        /// The nullable return lets an implementation report that the closing has no transaction
        /// head number yet.
        /// </summary>
        long? GetLastTransactionHeadNumber(Guid uniqueClientId, int cashPointClosingNr);

        List<Transaction> LoadTransactions(Guid uniqueClientId, int cashPointClosingNr);

        void StoreTransaction(Guid uniqueClientId, int cashPointClosingNr, Transaction transaction);

        void StoreCashPointClosing(Guid uniqueClientId, CashPointClosing cashPointClosing);

        /// <summary>
        /// The range is given as two DateTime values; whether the bounds are inclusive is left to
        /// the implementation.
        /// </summary>
        List<CashPointClosing> LoadCashPointClosings(Guid uniqueClientId, DateTime startDate, DateTime endDateTime);

        CashPointClosingHead LoadCashPointClosingHeader(Guid uniqueClientId, int cashPointClosingNr);

        CashPointClosingSecurity LoadCashPointClosingSecurity(Guid uniqueClientId, int cashPointClosingNr);

        void StoreCashPointClosingHeader(Guid uniqueClientId, int cashPointClosingNr, CashPointClosingHead header);

        void StoreCashPointClosingSecurity(Guid uniqueClientId, int cashPointClosingNr, CashPointClosingSecurity security);

        void CleanCashPointClosing(Guid uniqueClientId, int cashPointClosingNr);

        List<Reference> LoadTransactionReferences(Guid uniqueClientId);

        /// <summary>
        /// Takes the whole list in one call, unlike AddDocumentReference, which adds a single
        /// reference.
        /// </summary>
        void StoreTransactionReferences(Guid uniqueClientId, List<Reference> references);

        void AddDocumentReference(Guid uniqueClientId, Reference reference);

        void StoreTseTar(Guid uniqueClientId, int cashPointClosingNr, string tseSerial, Stream stream, string tseImplementationType, string tseImplementationVersion);

        /// <summary>
        /// Unlike StoreTseTar, no source stream is passed in; a Stream is handed back to the caller
        /// instead.
        /// </summary>
        Stream StoreTseTarGetStream(Guid uniqueClientId, int cashPointClosingNr, string tseSerial, string tseImplementationType, string tseImplementationVersion);
    }
}
