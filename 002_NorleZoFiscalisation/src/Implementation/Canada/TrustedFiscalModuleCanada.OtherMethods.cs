/*
 * Turns a Canadian fiscal document and the authority's reply into the key/value printing fields
 * for the receipt, and writes audit-log entries around each transmission to the authority.
 * StoreDocument and ReprintDocument call PopulatePrintingFields after DoStoreDocument, passing it
 * the reply and the communication error from that call. DoStoreDocument calls
 * ExecuteBeforeSendingTransaction just before it enqueues the document and
 * ExecuteAfterSendingTransaction just after. The three WebSrm trigger methods each add one
 * automatic audit entry, for a connection going down, coming back, or failing, and they accept a
 * null document. Document validation uses IsPostalCodeValid for partner addresses.
 */
using NorleZo.Fiscalisation.Implementation.Canada.Communication;
using NorleZo.Fiscalisation.Implementation.Canada.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorleZo.Fiscalisation.Implementation.Canada
{
    public partial class TrustedFiscalModuleCanada
    {
        /// <summary>
        /// Validates the Postal code in Canadian format (A9A9A9).
        /// </summary>
        /// <param name="postalCode">Postal code to be validated.</param>
        /// <returns></returns>
        public static bool IsPostalCodeValid(string postalCode)
        {
            // Matches exactly six characters that alternate between an upper-case letter and a
            // digit, with no space. For example, "H2X1Y4" passes, while "h2x1y4" and "H2X 1Y4"
            // fail. Regex.IsMatch throws ArgumentNullException for a null input, so callers test
            // for null or empty first, as ValidateDocumentImplementation does.
            return Regex.IsMatch(postalCode, @"^[A-Z]\d[A-Z]\d[A-Z]\d$");
        }

        /// <summary>
        /// Keys are added with Dictionary.Add, which throws on a duplicate key, so each key appears
        /// in at most one branch below. responseProcessResult must not be null; DoStoreDocument
        /// replaces a missing reply with an empty result before this is reached.
        /// CheckCertificateValidity throws ValidationException when either configured certificate
        /// is not in the store, so this method also fails for an uninitialized client.
        /// skipPrintingFieldClient is a by-value parameter, so setting it below affects only later
        /// checks within this call.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> PopulatePrintingFields(NorleZo.Fiscalisation.Model.Document.Document document, ReprintType? reprintType, CanadaResponseProcessResult responseProcessResult, CommunicationsErrorResponse error, bool skipPrintingFieldClient = false)
        {
            NorleZo.Fiscalisation.Model.Document.Document lastDocument = this.TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.GetLastDocument(true);

            Dictionary<string, string> printingFields = new Dictionary<string, string>();
            // Added on every call, before any of the conditional fields.
            printingFields.Add("Lp_Separator", "=");

            // Payment method
            var paymentMethodNote = "SANS OBJEC";
            // Holds the type of the previous typed payment, so that a change of type between
            // neighbouring payments marks the payment as mixed.
            PaymentType? lastPaymentType = null;
            bool isMixedPayment = false;
            // Payments with a null type are skipped entirely: they neither set the label nor take
            // part in the mixed-payment check.
            foreach (var payment in document.Payments.Where(x => x.PaymentType != null))
            {
                // Each matching check overwrites the label, so the last typed payment decides it.
                // A type with no check here, such as CreditNote, keeps the label set by an earlier
                // payment, or the "SANS OBJEC" default if it comes first.
                if (payment.PaymentType == PaymentType.Cash)
                    paymentMethodNote = "ARGENT COMPTANT";
                if (payment.PaymentType == PaymentType.EcCard)
                    paymentMethodNote = "CARTE DE DÉBIT";
                if (payment.PaymentType == PaymentType.CreditCard)
                    paymentMethodNote = "CARTE DE CRÉDIT";
                if (payment.PaymentType == PaymentType.Coupon)
                    paymentMethodNote = "COUPON";
                if (payment.PaymentType == PaymentType.papierCadeaux)  
                    paymentMethodNote = "CERTIFICAT-CADEAU";
                if (payment.PaymentType == PaymentType.PortefeuilleElectronique)
                    paymentMethodNote = "PORTFEUILLE ÉLECTRONIQUE"; 
                if (payment.PaymentType == PaymentType.None)
                    paymentMethodNote = "AUCUN PAIEMENT";
                if (payment.PaymentType == PaymentType.Crypto)
                    paymentMethodNote = "CRYPTOMONNAIE";
                if (payment.PaymentType == PaymentType.portefeuilleElectroniqueClient)
                    paymentMethodNote = "PORTFEUILLE ÉLECTRONIQUE";
                if (payment.PaymentType == PaymentType.fundsTransfer)
                    paymentMethodNote = "TRANSFER DE FONDS";
                if (payment.PaymentType == PaymentType.Other)
                    paymentMethodNote = "AUTRE";
                if (payment.PaymentType == PaymentType.MembershipLoyalty)
                    paymentMethodNote = "PROGRAMME DE FIDÉLISATION";
                if (payment.PaymentType == PaymentType.Cheque)
                    paymentMethodNote = "CHÉQUE";
                if (payment.PaymentType == PaymentType.Unknown)
                    paymentMethodNote = "INCONNU";

                // We can consider a mix of payment if the types of payment are different between documentPayments
                if (lastPaymentType != null && payment.PaymentType != lastPaymentType)
                {
                    // For example, Cash followed by Cash keeps "ARGENT COMPTANT", while Cash
                    // followed by CreditCard sets this flag and the label becomes "PAIEMENT MIXTE"
                    // below. Once set, the flag stays set even if later payments repeat an earlier
                    // type.
                    isMixedPayment = true;
                }

                // Update last payment type
                lastPaymentType = payment.PaymentType;
            }

            if (isMixedPayment)
                paymentMethodNote = "PAIEMENT MIXTE";
            
            printingFields.Add("Np_PaymentMethod", paymentMethodNote);

            // Commande par une plateforme numérique
            if ((document.DocumentType == DocumentType.Receipt || document.DocumentType == DocumentType.Bill || document.DocumentType == DocumentType.Transfer)
                && (document.ServiceType == "DeliveryByOperator" || document.ServiceType == "OrderThroughDigitalPlatform"))
            {
                // The digital-order line is printed for receipts, bills and transfers with those
                // two service types. It appears on originals and on customer or merchant reprints,
                // but never on cancellation documents or unpaid ones.
                if ((reprintType == null
                    || reprintType == ReprintType.Customer
                    || reprintType == ReprintType.Merchant)
                    && !document.CancellationDocument
                    && !document.FailedToPay)
                {
                    printingFields.Add("Np_DigitalOrder", "COMMANDE PAR UNE PLATEFORME NUMÉRIQUE");
                }
            }

            if (document.DocumentType == DocumentType.Receipt)
            {
                // FACTURE ANNULÉE
                if (document.CancellationDocument)
                {
                    // Receipts and bills use separate keys for the same text, so the print layout
                    // can place each one on its own.
                    printingFields.Add("Np_VoidReceipt", "FACTURE ANNULÉE");
                }
            }

            if (document.DocumentType == DocumentType.Bill)
            {
                // FACTURE ANNULÉE
                if (document.CancellationDocument)
                {
                    printingFields.Add("Np_VoidInvoice", "FACTURE ANNULÉE");
                }
            }            

            if (document.FailedToPay)
            {
                // Applies to every document type, independently of the cancellation lines above.
                printingFields.Add("Np_PaymentFailed", "PAIEMENT NON REÇU");
            }
            
            // NOTE DE CRÉDIT
            if (document.DocumentType == DocumentType.Receipt || document.DocumentType == DocumentType.Bill)
            {
                // Checking if there is at least one document payment with PaymentType of CreditNote
                if (document.Payments.Any(x => x.PaymentType != null && x.PaymentType == PaymentType.CreditNote))
                {
                    // Added only once even when several payments are credit notes, because Any
                    // stops at the first match.
                    printingFields.Add("Np_CreditNote", "NOTE DE CRÉDIT");
                }
            }

            if (document.CancelledDocument)
            {
                // An abandoned transaction is printed as the merchant copy. Setting
                // skipPrintingFieldClient afterwards stops the invalid-certificate and training
                // blocks from printing the "NE PAS REMETTRE AU CLIENT" line a second time.
                printingFields.Add("Np_TransactionAbandonned01", "TRANSACTION ABANDONNÉE");
                printingFields.Add("Np_TransactionAbandonned02", "*** COPIE DU COMMERÇANT ***");
                if (!skipPrintingFieldClient)
                {
                    printingFields.Add("Np_TransactionAbandonned03", "NE PAS REMETTRE AU CLIENT");
                }
                skipPrintingFieldClient = true;
            }

            // The document refers to a previous document (revised document)
            if (document != null && document.DocumentReference != null)
            {
                // A revised document that has sales positions is marked as charged to account; one
                // without sales positions is marked as payment received. Document types other than
                // receipt and bill add nothing here.
                if (document.GetBusinessTransactionTypePositions(BusinessTransactionType.Sales).Any())
                {
                    if (document.DocumentType == DocumentType.Receipt)
                    {
                        printingFields.Add("Np_RevisedReceiptAccount01", "PORTÉ AU COMPTE");
                        printingFields.Add("Np_RevisedReceiptAccount02", "Facture corrigée");
                    }

                    if (document.DocumentType == DocumentType.Bill)
                    {
                        printingFields.Add("Np_RevisedInvoiceAccount01", "PORTÉ AU COMPTE");
                        printingFields.Add("Np_RevisedInvoiceAccount02", "Facture corrigée");
                    }
                }
                else
                {
                    if (document.DocumentType == DocumentType.Receipt)
                    {
                        printingFields.Add("Np_RevisedReceiptPaid01", "PAIEMENT REÇU");
                        printingFields.Add("Np_RevisedReceiptPaid02", "Facture corrigée");
                    }

                    if (document.DocumentType == DocumentType.Bill)
                    {
                        printingFields.Add("Np_RevisedInvoicePaid01", "PAIEMENT REÇU");
                        printingFields.Add("Np_RevisedInvoicePaid02", "Facture corrigée");
                    }
                }
            }

            // Reprinted copies are marked as electronic copies
            if (reprintType != null)
            {
                // The electronic-copy marker needs both a reprint type and a copy or duplicate
                // issue type.
                if (document.DocumentIssueType == DocumentIssueType.Copy 
                    || document.DocumentIssueType == DocumentIssueType.Duplicate)
                {
                    printingFields.Add("Np_DigitalReceiptCopy", "Copie électronique");
                }
            }

            // Checks both configured certificates against the current UTC time; the result is
            // false when either one is outside its validity period.
            if (!CheckCertificateValidity())
            {
                printingFields.Add("Np_CertificateInvalide01", "*** CERTIFICAT INVALIDE ***");
                if (!skipPrintingFieldClient)
                {
                    printingFields.Add("Np_CertificateInvalide02", "NE PAS REMETTRE AU CLIENT");
                }
                skipPrintingFieldClient = true;
            }

            // The training block reads skipPrintingFieldClient but does not set it, because no
            // later field depends on it.
            if (document.IsTraining)
            {
                printingFields.Add("Np_TrainingDocument01", "*** DOCUMENT DE FORMATION ***");
                if (!skipPrintingFieldClient)
                {
                    printingFields.Add("Np_TrainingDocument02", "NE PAS REMETTRE AU CLIENT");
                }
            }

            // The authority counts as offline when this call's error is a connection or server
            // error, or when the communication service already reports itself offline. This way, a
            // document sent while offline is flagged even if the call itself returned no such
            // error.
            bool isAuthorityOffline = (error != null && (error.GetErrorType() == AuthorityCommunicationError.ConnectionError || error.GetErrorType() == AuthorityCommunicationError.ServerError)) ||
                                       this._authorityCommunication.IsServiceOffline();

            if (isAuthorityOffline)
            {
                printingFields.Add("Np_OfflineFromAuthorities", "PROBLÈME DE COMMUNICATION");
            }

            // Added on every call. The value comes from the authority reply, which is an empty
            // result when nothing came back.
            printingFields.Add("Np_AssignedFiscalUniqueId", responseProcessResult.PsiNoTrans);

            if (document.DocumentIssueType == DocumentIssueType.Copy
                    || document.DocumentIssueType == DocumentIssueType.Duplicate)
            {
                // For copies and duplicates, the QR-code value is wrapped in an HTML anchor,
                // whether or not a reprint type was given.
                printingFields.Add("Np_TransactionLink", "<a href=\"" + responseProcessResult.QrCode + "\">Consulter la transaction en ligne</a>");
            }

            return printingFields;
        }

        /// <summary>
        /// Writes the mode-change and item-removal audit entries before the document is enqueued.
        /// The training/normal decision compares the document with the last stored document fetched
        /// at the start.
        /// </summary>
        public void ExecuteBeforeSendingTransaction(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            NorleZo.Fiscalisation.Model.Document.Document lastDocument = this.TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.GetLastDocument(true);

            // Identify as training
            if (document.IsTraining == true)
            {
                // A training document logs training mode on every call, not only when training
                // begins.
                this.TrustedFiscalModule.AddAuditLog(new AuditLogEntry(
                        this.Client.UniqueClientId,
                        DateTime.Now,
                        LogEntryType.SRS_TrainingMode,
                        "AUTO",
                        document.DocumentGuid,
                        document.User
                    ), true, out bool _);
            }
            // Identify as back from training
            else if (lastDocument == null || lastDocument.IsTraining == true)
            {
                // A non-training document logs normal mode when there is no earlier document or
                // the earlier one was a training document, which marks the return from training.
                this.TrustedFiscalModule.AddAuditLog(new AuditLogEntry(
                        this.Client.UniqueClientId,
                        DateTime.Now,
                        LogEntryType.SRS_NormalMode,
                        "AUTO",
                        document.DocumentGuid,
                        document.User
                    ), true, out bool _);
            }

            // Handle item cancellation
            foreach (var position in document.Positions)
            {
                // At most one item-removal entry is written per document, however many positions
                // are deleted, because the loop breaks after the first one.
                if (position.DeletedPosition)
                {
                    this.TrustedFiscalModule.AddAuditLog(new AuditLogEntry(
                        this.Client.UniqueClientId,
                        DateTime.Now,
                        LogEntryType.SVS_ItemRemoval,
                        "AUTO",
                        document.DocumentGuid,
                        document.User
                    ), true, out bool _);

                    // End loop at first found
                    break;
                }
            }
        }

        /// <summary>
        /// DoStoreDocument calls this after the document is enqueued; the body is empty, so the
        /// call has no effect.
        /// </summary>
        public void ExecuteAfterSendingTransaction(NorleZo.Fiscalisation.Model.Document.Document document)
        {
        }

        public void WebSrmOnlineToOfflineTrigger(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            // The document may be null, in which case the entry carries no document GUID and no
            // user. DoStoreDocument calls this only when a connection or server error follows an
            // online state.
            this.TrustedFiscalModule.AddAuditLog(new AuditLogEntry(
                        this.Client.UniqueClientId,
                        DateTime.Now,
                        LogEntryType.SAF_T_PowerDown,
                        "AUTO",
                        document?.DocumentGuid,
                        document?.User
                    ), true, out bool _);
        }
        public void WebSrmOfflineToOnlineTrigger(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            // DoStoreDocument calls this when a call without a connection or server error follows
            // an offline state.
            this.TrustedFiscalModule.AddAuditLog(new AuditLogEntry(
                        this.Client.UniqueClientId,
                        DateTime.Now,
                        LogEntryType.SAF_T_PowerUp,
                        "AUTO",
                        document?.DocumentGuid,
                        document?.User
                    ), true, out bool _);
        }
        public void WebSrmErrorTrigger(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            // Logged when initialization, decommissioning, or adding or removing a user fails,
            // before the exception propagates to the caller.
            this.TrustedFiscalModule.AddAuditLog(new AuditLogEntry(
                        this.Client.UniqueClientId,
                        DateTime.Now,
                        LogEntryType.SRS_SystemError,
                        "AUTO",
                        document?.DocumentGuid,
                        document?.User
                    ), true, out bool _);
        }

    }
}
