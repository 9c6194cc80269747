/*
 * Connects the Canadian fiscal module to the Quebec WEB-SRM service. It registers the terminal,
 * signs and sends fiscal documents, builds the printing fields and fiscal responses, and produces
 * the yearly user report. The terminal counts as initialized only when both the SEV and the
 * WEB-SRM certificate serial numbers are set in ClientConfiguration, and most entry points check
 * this first. StoreDocument and ReprintDocument work in a fixed order: take the next fiscal
 * number, build a Transaction whose signature also covers the previous signature, enqueue it
 * through _authorityCommunication, then record a document reference that later validations look
 * up. GetCertificates, ReplaceCertificates and RemoveCertificates keep the certificate store, the
 * saved configuration and the cloud terminal-insights entry in step.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using NorleZo.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Canada.Communication;
using NorleZo.Fiscalisation.Implementation.Canada.Models;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Signing;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Implementation.Canada.WebSrm;
using NorleZo.Fiscalisation.Implementation.Canada.Model;
using NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Model;
using NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Utils;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication;
using NorleZo.Fiscalisation.Implementation.Canada;
using NorleZo.Fiscalisation.Implementation.Canada.TransactionStore;
using System.Globalization;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Canada
{
    public partial class TrustedFiscalModuleCanada : TrustedFiscalModuleImplementationBase<ClientConfigurationCanada, CanadaFiscalisationRequiredAttribute, CanadianFiscalProperties>
    {
        /// <summary>
        /// The shared certificate store that holds the SEV and WEB-SRM certificates. Certificates
        /// are found through the serial numbers saved in ClientConfiguration.
        /// </summary>
        private ITrustedCertificateStore _iTrustedCertificateStore;
        /// <summary>
        /// Created on first use by _GetDocumentStore; always go through that method rather than
        /// reading this field directly.
        /// </summary>
        private DocumentReferenceFileStoreCanada _documentStore;

        /// <summary>
        /// Queues and sends transactions to the authority and reports whether the service is
        /// offline. The same object is exposed to the base class as the communication status
        /// report.
        /// </summary>
        private IAuthorityCommunication<CanadaResponseProcessResult> _authorityCommunication;

        /// <summary>
        /// The authority communication comes from AuthorityCommunicationCreator, which passes its
        /// own storage into the factory lambda. The Canadian implementation built there receives
        /// GetExternalCertificate, this module, the certificate store and the configuration.
        /// </summary>
        public TrustedFiscalModuleCanada(NorleZo.Fiscalisation.Configuration.FiscalClient client, ILogger logger,
            Action<IFiscalImplementationConfiguration> storeConfiguration,
            FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null)
            :base(client, logger, "TrustedFiscalModuleCanada", storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
            // Every instance uses the same static store, so certificates saved by one instance can
            // be found by another instance that has the same serial numbers.
            _iTrustedCertificateStore = StaticTrustedCertificateStore.TrustedCertificateStore;

            _authorityCommunication = AuthorityCommunicationCreator.CreateAuthorityCommunication(
                    logger, this.Client, storageProvider, this.GetClientStoragePath(), this.CloudApiKey, this.CloudApiSecret, this.CloudService, communicationStorage =>
                        new AuthorityCommunicationCanadaImplementation(this.Client, communicationStorage, GetExternalCertificate, this, this._iTrustedCertificateStore, this.ClientConfiguration, logger)
                    );
        }

        protected override void OnCloudCredentialsSet()
        {
            // The authority communication copied the cloud credentials when it was created, so new
            // credentials must be pushed to it here.
            _authorityCommunication.UpdateCloudCredentials(this.CloudApiKey, this.CloudApiSecret);
        }

        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                var clientStatus = GetCountryUnspecificFiscalClientStatus();

                // Uses the same test as the guards in StoreDocument, ReprintDocument and the
                // endpoint methods: if either serial number is missing, the client is not
                // initialized.
                if (this.ClientConfiguration.SevCertSerialNumber == null ||
                    this.ClientConfiguration.WebSrmCertSerialNumber == null)
                {
                    clientStatus.State = FiscalClientState.NotInitialized;
                }
                else 
                {
                    clientStatus.State = FiscalClientState.Initialized;
                }

                return clientStatus;
            }
        }

        public override NorleZo.Fiscalisation.Model.Document.Document GetStartDocument(DateTimeOffset? bookDate = null, User user = null)
        {
            // Adds nothing to the base start document.
            NorleZo.Fiscalisation.Model.Document.Document startDocument = base.GetStartDocument(bookDate, user);

            return startDocument;
        }

        /// <summary>
        /// There are three outcomes. An uninitialized client gets certificates, then registers the
        /// main user, and AddUser's response is returned. An initialized client whose certificates
        /// are missing from the store or past half their validity gets new certificates, without
        /// registering a new user. Otherwise, only a response carrying the device identifier is
        /// returned.
        /// </summary>
        public override FiscalResponse InitializeClient(NorleZo.Fiscalisation.Model.Document.Document startDocument)
        {
            FiscalResponse fiscalResponse;
            try
            {
                //Check first if the client is already initialized
                if (this.ClientConfiguration.SevCertSerialNumber == null ||
                this.ClientConfiguration.WebSrmCertSerialNumber == null)
                {
                    fiscalResponse = this.GetCertificates(startDocument, startDocument.TestCaseNumber, startDocument.FriendlyName);
                    _logger.LogInformation("Terminal has been initialized.");
                    // GetCertificates must run before this call, because AddUser needs the serial
                    // numbers and device identifier that GetCertificates saves.
                    return this.AddUser(startDocument, null);
                }
                else
                {
                    X509Certificate2 sevCertificate = WebSrm.Utils.Utiles.GetCertificate(this.ClientConfiguration.SevCertSerialNumber, this._iTrustedCertificateStore);
                    X509Certificate2 webSrmCertificate = WebSrm.Utils.Utiles.GetCertificate(this.ClientConfiguration.WebSrmCertSerialNumber, this._iTrustedCertificateStore);

                    // A certificate that cannot be found in the store also triggers replacement,
                    // because ReplaceCertificates only needs the serial numbers kept in the
                    // configuration.
                    if (sevCertificate == null || CertificateUtils.IsCertificatePastHalfValidity(sevCertificate) ||
                        webSrmCertificate == null || CertificateUtils.IsCertificatePastHalfValidity(webSrmCertificate))
                    {
                        FiscalResponse replaceCertResponse = this.ReplaceCertificates(startDocument, startDocument.TestCaseNumber, startDocument.FriendlyName);
                        this._logger.LogInformation("Terminal has already been initialized.");
                        this._logger.LogInformation("Certificates have been replaced because they were past half of validity.");
                        return replaceCertResponse;
                    }
                    else
                    {
                        this._logger.LogInformation("Terminal has already been initialized.");
                        fiscalResponse = this._getFiscalResponse(this.ClientConfiguration.DeviceIdentifier, null, null, null, null);
                    }
                }
                
            }
            catch (Exception)
            {
                // Any failure writes a system-error audit entry, then the exception is rethrown
                // unchanged.
                this.WebSrmErrorTrigger(startDocument);
                throw;
            }
            return fiscalResponse;
        }

        /// <summary>
        /// Removes the user, then the certificates. Both network calls need the SEV serial number,
        /// so the check is made once up front; the user goes first, as its removal is authenticated
        /// with the SEV certificate that RemoveCertificates revokes and clears from the configuration.
        /// </summary>
        public override FiscalResponse DecommissionClient(NorleZo.Fiscalisation.Model.Document.Document endDocument)
        {
            try
            {
                // Both RemoveUser and RemoveCertificates also require the WEB-SRM serial number
                // and throw ValidationException when it is missing. The response returned is
                // RemoveUser's; RemoveCertificates only returns an empty response.
                if (this.ClientConfiguration.SevCertSerialNumber != null)
                {
                    FiscalResponse removeUserResponse = this.RemoveUser(endDocument, null);
                    this.RemoveCertificates(endDocument, null);
                    return removeUserResponse;
                }
                else
                {
                    this._logger.LogInformation("Terminal is already decommissioned.");
                    return this.GetEmptyFiscalResponse();
                }
            }
            catch (Exception)
            {
                this.WebSrmErrorTrigger(endDocument);
                throw;
            }
        }

        public override FiscalResponse CreateDocument(DocumentType documentType)
        {
            // Creating a document does no Canadian work; an empty response is returned.
            return this.GetEmptyFiscalResponse();
        }

        public override FiscalResponse StoreDocument(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            // Documents are refused until InitializeClient has stored both certificate serial
            // numbers.
            if (this.ClientConfiguration.SevCertSerialNumber == null ||
                this.ClientConfiguration.WebSrmCertSerialNumber == null)
            {
                throw new InvalidOperationException("System must be initialized first.");
            }

            // Only the document types listed in FiscalDocumentTypes are signed and sent; any other
            // type gets an empty response. The order of the steps matters. The fiscal number is
            // read from the last signed response before the new transaction is built. The printing
            // fields need the reply and the error from DoStoreDocument. The document reference is
            // stored only after sending, so later documents can refer to this one.
            if (document.DocumentType.In(this.CountryProperties.FiscalDocumentTypes.ToArray()))
            {
                // Get new fiscal document number
                string newFiscalDocumentNumber = _GetNewFiscalDocumentNumber(this.TrustedFiscalModule);

                (Transaction transaction, CanadaResponseProcessResult responseProcessResult, CommunicationsErrorResponse error) = this.DoStoreDocument(document, newFiscalDocumentNumber, null);

                // Populate printing fields
                var printingFields = this.PopulatePrintingFields(document, null, responseProcessResult, error);

                string newQuNoci = _GetNewFiscalDocumentNumber(this.TrustedFiscalModule);

                // Item1 of the amount tuple is the rounding adjustment, which is returned as
                // lastPositionNetValueAdjustment.
                decimal lastPositionNetValueAdjustment = _CalculateAmounts(document).Item1;

                // Records the document so that ValidateDocumentImplementation can later accept
                // references to it.
                _GetDocumentStore().StoreDocumentReference(document);

                // Tax positions, the TPS and TVQ numbers, the error description and the
                // transaction date stay empty. The signature, signature date and thumbprint come
                // from the locally built transaction; the remaining values come from the authority
                // reply.
                var fiscalResponse = this._getFiscalResponse(
                    transaction.SrsSignatures.Signature,
                    responseProcessResult.QrCode,
                    responseProcessResult.ConcatenatedString,
                    responseProcessResult.CountTransactions,
                    responseProcessResult.CountPaymentTransactions,
                    responseProcessResult.CasEssai,
                    responseProcessResult.NoTrans,
                    responseProcessResult.PsiNoTrans,
                    responseProcessResult.PsiDatTrans,
                    responseProcessResult.NoLot,
                    responseProcessResult.DatLot,
                    string.Empty,
                    string.Empty,
                    responseProcessResult.JsonVersi,
                    new List<DocumentTaxPosition>(),
                    string.Empty,
                    string.Empty,
                    printingFields,
                    this.ClientConfiguration.DeviceIdentifier,
                    transaction.SrsSignatures.SignatureDate,
                    transaction.SrsCertificateThumbprint,
                    null,
                    newFiscalDocumentNumber,
                    lastPositionNetValueAdjustment,
                    responseProcessResult.Errors
                );

                return fiscalResponse;
            }
            else
            {
                return this.GetEmptyFiscalResponse();
            }
        }

        /// <summary>
        /// Follows the same flow as StoreDocument. The difference is that the reprint type is
        /// passed into the transaction print mode and the printing fields, and an audit entry
        /// records which kind of copy was produced.
        /// </summary>
        public override FiscalResponse ReprintDocument(NorleZo.Fiscalisation.Model.Document.Document document, string reason, ReprintType? reprintType = null)
        {
            if (this.ClientConfiguration.SevCertSerialNumber == null ||
                this.ClientConfiguration.WebSrmCertSerialNumber == null)
            {
                throw new InvalidOperationException("System must be initialized first.");
            }

            // Non-fiscal document types are neither sent nor logged; they get an empty response.
            if (document.DocumentType.In(this.CountryProperties.FiscalDocumentTypes.ToArray()))
            {
                // Get new fiscal document number
                string newFiscalDocumentNumber = _GetNewFiscalDocumentNumber(this.TrustedFiscalModule);

                (Transaction transaction, CanadaResponseProcessResult responseProcessResult, CommunicationsErrorResponse error) = this.DoStoreDocument(document, newFiscalDocumentNumber, reprintType);

                // Populate printing fields
                var printingFields = this.PopulatePrintingFields(document, reprintType, responseProcessResult, error);

                LogEntryType logEntryType;
                // Later checks override earlier ones. A receipt or bill reprinted for the customer
                // or the merchant gets its specific copy type, a void document gets the
                // cancellation-voided type, and everything else stays a normal copy.
                logEntryType = LogEntryType.SRS_NormalCopyPrintingTransaction;
                if (document.DocumentType == DocumentType.Void)
                {
                    logEntryType = LogEntryType.SRS_CancellationVoided;
                }
                if (document.DocumentType == DocumentType.Receipt && reprintType == ReprintType.Customer)
                {
                    logEntryType = LogEntryType.SRS_ClientCopyReceipt;
                }
                if (document.DocumentType == DocumentType.Bill && reprintType == ReprintType.Customer)
                {
                    logEntryType = LogEntryType.SRS_ClientCopyBill;
                }
                if (document.DocumentType == DocumentType.Receipt && reprintType == ReprintType.Merchant)
                {
                    logEntryType = LogEntryType.SRS_CopyMerchantReceipt;
                }
                if (document.DocumentType == DocumentType.Bill && reprintType == ReprintType.Merchant)
                {
                    logEntryType = LogEntryType.SRS_CopyMerchantBill;
                }
                this.TrustedFiscalModule.AddAuditLog(new AuditLogEntry(
                        this.Client.UniqueClientId,
                        DateTime.Now,
                        logEntryType,
                        "AUTO",
                        document.DocumentGuid,
                        document.User
                    ), true, out bool addLogResult);

                decimal lastPositionNetValueAdjustment = _CalculateAmounts(document).Item1;

                // As in StoreDocument, the reference is recorded after sending; documents that are
                // already known are recorded again.
                _GetDocumentStore().StoreDocumentReference(document);

                var fiscalResponse = this._getFiscalResponse(
                    transaction.SrsSignatures.Signature,
                    responseProcessResult.QrCode,
                    responseProcessResult.ConcatenatedString,
                    responseProcessResult.CountTransactions,
                    responseProcessResult.CountPaymentTransactions,
                    responseProcessResult.CasEssai,
                    responseProcessResult.NoTrans,
                    responseProcessResult.PsiNoTrans,
                    responseProcessResult.PsiDatTrans,
                    responseProcessResult.NoLot,
                    responseProcessResult.DatLot,
                    string.Empty,
                    string.Empty,
                    responseProcessResult.JsonVersi,
                    new List<DocumentTaxPosition>(),
                    string.Empty,
                    string.Empty,
                    printingFields,
                    this.ClientConfiguration.DeviceIdentifier,
                    transaction.SrsSignatures.SignatureDate,
                    transaction.SrsCertificateThumbprint,
                    reprintType,
                    newFiscalDocumentNumber,
                    lastPositionNetValueAdjustment,
                    responseProcessResult.Errors
                );

                return fiscalResponse;
            }
            else
            {
                return this.GetEmptyFiscalResponse();
            }
        }

        public override string GetUniqueCashRegisterId()
        {
            // The id is built from the client's store number and terminal number through the
            // static overload of GetUniqueCashRegisterId.
            return GetUniqueCashRegisterId(this.Client.StoreNumber, this.Client.TerminalNumber);
        }

        protected override List<DocumentValidationError> ValidateDocumentImplementation(NorleZo.Fiscalisation.Model.Document.Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            // Every rule adds its own error rather than stopping at the first failure. Several
            // rules protect the transaction builders: AllocationGroups feeds the table number,
            // ServiceType and CustomerCount feed the activity sector, and Partner feeds the client
            // address.
            List<DocumentValidationError> errors = new List<DocumentValidationError>();

            // User documents are exempt from the ApplicationVersion rule.
            if (document.DocumentType != DocumentType.UserDocument && string.IsNullOrEmpty(document.ApplicationVersion))
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Document ApplicationVersion must be set.", ""));
            }
            // Only one allocation group is allowed.
            if (document.AllocationGroups != null)
            {
                // A single over-long group can produce both this error and the length error below.
                // The five-character limit matches the five-character table number that
                // CreateActivitySector pads to.
                if (document.AllocationGroups.Count > 1)
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Document AllocationGroups can contain only 1 entry.", ""));
                }
                // An allocation group can have at most 5 characters.
                document.AllocationGroups.ForEach(group =>
                {
                    if (group.Length > 5)
                    {
                        errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Document AllocationGroup can contain only up to 5 characters. The AllocationGroup: " + group, ""));
                    }
                });
            }

            // A reverse document must point at the document it reverses.
            if (document.DocumentIssueType == DocumentIssueType.Reverse && document.DocumentReference == null)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Reverse transactions have to have a reference", ""));
            }
            
            // Service type and customer count are required for these document types.
            if (document.DocumentType == DocumentType.UserDocument 
            || document.DocumentType == DocumentType.Bill
            || document.DocumentType == DocumentType.Transfer)
            {
                // ServiceType must be a key of AllowedServiceTypes, because CreateActivitySector
                // looks it up with the indexer, which throws on an unknown key.
                if (string.IsNullOrEmpty(document.ServiceType))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Document ServiceType must be set.", ""));
                }
                else if (!CanadaValidation.AllowedServiceTypes.ContainsKey(document.ServiceType))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Document ServiceType contains an invalid value.", ""));
                }

                // The valid range is 1 to 999 inclusive, which fits the three-digit value RqNumber
                // produces for NrOfClients.
                if (document.CustomerCount < 1 || document.CustomerCount > 999)
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Customer count must be from 1 to 999", ""));
                }
            }

            // Referenced documents must have been signed by this client.
            if (document.DocumentReference != null 
                && document.DocumentGuid != document.DocumentReference.DocumentGuid
                && document.DocumentNumber != document.DocumentReference.DocumentNumber)
            {
                // The store lookup runs only when both the GUID and the number differ from the
                // reference. A document that refers to itself by GUID or by number is not checked
                // against the store.
                if (!_GetDocumentStore().FindDocumentReference(document.DocumentReference.DocumentGuid))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Document reference does not exist", ""));
                }
            }

            // Item positions are fetched once here and reused for the sign check further down.
            var positions = document.GetItemPositions();

            foreach (var position in positions)
            {
                // For each deleted position, the first position whose reference points at its
                // position number is taken as its minus pendant. The pendant's reference must be
                // of type Cancellation. The value check below passes only when the pendant's net
                // value and gross value equal those of the deleted position.
                if (position.DeletedPosition)
                {
                    // Find the valid minus pendant for the deleted position
                    var minusPendant = positions
                        .Where(p => p.PositionReference != null && p.PositionReference.PositionNumber == position.PositionNumber)
                        .FirstOrDefault();
                    // A minus position doesn't exist
                    if (minusPendant == null)
                    {
                        errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "There is no corresponding minus position for this cancelled position", ""));
                    }
                    else
                    {
                        // The minus position is not Cancellation
                        if (minusPendant.PositionReference.ReferenceType != ReferenceType.Cancellation)
                        {
                            errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "The reference to a deleted position has to be of type 'Cancellation'", ""));
                        }
                        // The deleted position and the minus position do not cancel each other out
                        if (position.NetValue - minusPendant.NetValue != 0 || position.GrossValue - minusPendant.GrossValue != 0)
                        {
                            errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "The deleted position and the corresponding minus position do not cancel each other out", ""));
                        }
                    }
                }

                // The caption is required because CreateTransactionItem turns it into the item
                // description.
                if (string.IsNullOrEmpty(position.ItemCaption))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "ItemCaption must be set for DocumentPositionItem.", ""));
                }

                if (position.Discounts != null)
                {
                    foreach (var discount in position.Discounts)
                    {
                        // Discount captions become the descriptions of the synthetic sub items
                        // that CreateTransactionItems builds for discounts.
                        if (string.IsNullOrEmpty(discount.Caption))
                        {
                            errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Caption must be set for DocumentPositionItem discount.", ""));
                        }
                    }
                }
            }

            // Check that either all positions are positive or negative
            bool hasNegative = positions.Any(position => position.NetValue < 0 || position.GrossValue < 0);
            // A position with zero net and gross value counts as neither positive nor negative.
            // For example, net values 5 and -5 give an error, while 5 and 0 do not.
            bool hasPositive = positions.Any(position => position.NetValue > 0 || position.GrossValue > 0);
            if (hasNegative && hasPositive)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "All positions must have the same monetary sign", ""));
            }

            // Each missing partner field adds its own error. The postal-code format is checked
            // only once a value is present, because IsPostalCodeValid cannot take null.
            if (document.Partner != null)
            {
                // Partner must have an address type
                if (document?.Partner?.AddressType == null)
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "If partner is set, its address type must be set.", ""));
                }

                if (string.IsNullOrEmpty(document?.Partner?.Street))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "If partner is set, its street must be set.", ""));
                }

                if (string.IsNullOrEmpty(document?.Partner?.StreetNumber))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "If partner is set, its street number must be set.", ""));
                }

                if (string.IsNullOrEmpty(document?.Partner?.City))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "If partner is set, its city must be set.", ""));
                }

                if (string.IsNullOrEmpty(document?.Partner?.PostalCode))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "If partner is set, its postal code must be set.", ""));
                }
                // Postal code must be in canadian format
                else if (!IsPostalCodeValid(document.Partner.PostalCode))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Postal code for partner must be in canadian format (A9A9A9).\"));", ""));
                }
            }


            // Without positions, CreateTransactionItems would send a placeholder item; a
            // cancellation document must instead carry at least one real position.
            if (document.CancellationDocument && document.GetItemPositions().Count() == 0)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "A cancellation document requires at least one position. Please add an item with 'SOB' values", ""));
            }

            return errors;
        }

        public override FiscalResponse CancelDocument(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            // Cancelling a document only writes an audit entry; nothing is sent to the authority.
            this.TrustedFiscalModule.AddAuditLog(new AuditLogEntry(
                    this.Client.UniqueClientId,
                    DateTime.Now,
                    LogEntryType.SRS_DocumentCancellation,
                    "AUTO",
                    document.DocumentGuid,
                    document.User
                ), true, out bool _);

            return this.GetEmptyFiscalResponse();
        }

        #region Private methods

        // WebSrm API Endpoints Implementation (8.13)

        // 8.13.1 GetCertificates()
        /// <summary>
        /// Endpoint <em>GetCertificates</em> allows the Trusted Sales Recording System (TSRS) to register itself with the WEB-SRM and get a SEV and a UFE certificate.
        /// Calling this methods causes the terminal to register where no certificate were assigned yet.
        /// Any subsequent calls to this methond will result in an error.
        /// </summary>
        public FiscalResponse GetCertificates(NorleZo.Fiscalisation.Model.Document.Document document, string testCaseNumber = null, string friendlyName = null)
        {
            // The connector gets no client certificate, because none exists before registration.
            WebSrmConnector connector = new WebSrmConnector(null, this.Client.TestClient, this.ClientConfiguration.IsCertification, this.ClientConfiguration.WebSrmConnectionTimeout, this._iTrustedCertificateStore, this._logger);
            (X509Certificate2 sevCertificate, X509Certificate2 webSrmCertificate, string IdDevice, string casEssai, string jsonVersi) = 
                connector.GetCertificates(document, this.Client, this.ClientConfiguration, testCaseNumber, friendlyName);

            // Certificate couldnt be retrieved
            if (sevCertificate == null || webSrmCertificate == null)
            {
                // Both certificates and the device identifier must come back. Otherwise nothing is
                // stored and the configuration stays uninitialized.
                this._logger.LogError("Certificates could not be retrieved from RQ.");
                throw new ValidationException("Certificates could not be retrieved from RQ.");
            }

            // Device identifier couldn't be retrieved
            if (string.IsNullOrEmpty(IdDevice))
            {
                this._logger.LogError("Device identifier could not be retrieved from RQ.");
                throw new ValidationException("Device identifier could not be retrieved from RQ.");
            }

            // Both certificates are exported as PFX with an empty password and added to the
            // trusted store. The serial numbers saved next are the only way to find them again.
            this._iTrustedCertificateStore.StoreCertificate(sevCertificate.Export(X509ContentType.Pfx, string.Empty), string.Empty);
            this._iTrustedCertificateStore.StoreCertificate(webSrmCertificate.Export(X509ContentType.Pfx, string.Empty), string.Empty);
            this.ClientConfiguration.SevCertSerialNumber = sevCertificate.SerialNumber;
            this.ClientConfiguration.WebSrmCertSerialNumber = webSrmCertificate.SerialNumber;
            this.ClientConfiguration.DeviceIdentifier = IdDevice;
            // Saves the configuration through the callback given to the constructor, so the
            // initialized state is kept after a restart.
            this.StoreConfiguration(this.ClientConfiguration);

            // TerminalInsights
            this._StoreToTerminalInsights(IdDevice);

            // The response carries casEssai and jsonVersi from the registration call; the two
            // middle slots stay null.
            return _getFiscalResponse(IdDevice, casEssai, null, null, jsonVersi);
        }

        // 8.13.2 ReplaceCertificates()
        /// <summary>
        /// Endpoint <em>ReplaceCertificates</em> allows the Trusted Sales Recording System (TSRS) to get new SEV and UFE certificates.
        /// Calling this method will invalidate old certificates.
        /// </summary>
        public FiscalResponse ReplaceCertificates(NorleZo.Fiscalisation.Model.Document.Document document, string testCaseNumber = null, string friendlyName = null)
        {
            // Check certificates first
            if (this.ClientConfiguration.SevCertSerialNumber == null ||
                this.ClientConfiguration.WebSrmCertSerialNumber == null)
            {
                // Both current serial numbers are needed to find and remove the old certificates
                // after the new ones arrive.
                throw new ValidationException("Certificates do not exist so nothing can be replaced.");
            }

            WebSrmConnector connector = new WebSrmConnector(null, this.Client.TestClient, this.ClientConfiguration.IsCertification, this.ClientConfiguration.WebSrmConnectionTimeout, this._iTrustedCertificateStore, this._logger);
            (X509Certificate2 sevCertificate, X509Certificate2 webSrmCertificate, string IdDevice, string casEssai, string jsonVersi) = 
                connector.ReplaceCertificates(document, this.Client, this.ClientConfiguration, testCaseNumber, friendlyName);

            // Certificate couldnt be retrieved
            if (sevCertificate == null || webSrmCertificate == null)
            {
                this._logger.LogError("Certificates could not be replaced at RQ.");
                throw new ValidationException("Certificates could not be replaced at RQ.");
            }

            // Device identifier couldn't be retrieved
            if (string.IsNullOrEmpty(IdDevice))
            {
                this._logger.LogError("Device identifier could not be replaced at RQ.");
                throw new ValidationException("Device identifier could not be replaced at RQ.");
            }

            // Remove the old certs from certstore
            X509Certificate2 oldSevCertificate = WebSrm.Utils.Utiles.GetCertificate(this.ClientConfiguration.SevCertSerialNumber, this._iTrustedCertificateStore);
            // The old certificates are found through the serial numbers still held in the
            // configuration, so they must be removed before those numbers are overwritten below.
            // If the new certificates cannot be obtained, the method throws before anything is
            // removed, and the old certificates stay in place.
            if (oldSevCertificate != null)
            {
                this._iTrustedCertificateStore.RemoveCertificate(oldSevCertificate);
            }
            X509Certificate2 oldWebSrmCertificate = WebSrm.Utils.Utiles.GetCertificate(this.ClientConfiguration.WebSrmCertSerialNumber, this._iTrustedCertificateStore);
            if (oldWebSrmCertificate != null)
            {
                this._iTrustedCertificateStore.RemoveCertificate(oldWebSrmCertificate);
            }

            // Replace certificates
            this._iTrustedCertificateStore.StoreCertificate(sevCertificate.Export(X509ContentType.Pfx, string.Empty), string.Empty);
            // Uses the same storage and persistence steps as GetCertificates, followed by the same
            // terminal-insights update.
            this._iTrustedCertificateStore.StoreCertificate(webSrmCertificate.Export(X509ContentType.Pfx, string.Empty), string.Empty);
            this.ClientConfiguration.SevCertSerialNumber = sevCertificate.SerialNumber;
            this.ClientConfiguration.WebSrmCertSerialNumber = webSrmCertificate.SerialNumber;
            this.ClientConfiguration.DeviceIdentifier = IdDevice;
            this.StoreConfiguration(this.ClientConfiguration);

            // TerminalInsights
            this._StoreToTerminalInsights(IdDevice);

            return _getFiscalResponse(IdDevice, casEssai, null, null, jsonVersi);
        }

        // Get certificates, or replace them if they already exist
        public FiscalResponse GetOrReplaceCertificates(NorleZo.Fiscalisation.Model.Document.Document startDocument, string testCaseNumber = null, string friendlyName = null)
        {
            // Registers when either serial number is missing; otherwise replaces the existing
            // certificates.
            return ((this.ClientConfiguration.SevCertSerialNumber == null || this.ClientConfiguration.WebSrmCertSerialNumber == null) ?
                        GetCertificates(startDocument, testCaseNumber, friendlyName) :
                        ReplaceCertificates(startDocument, testCaseNumber, friendlyName));
        }

        // 8.13.3 RemoveCertificates()
        /// <summary>
        /// Endpoint <em>RemoveCertificates</em> allow the Trusted Sales Recording System (TSRS) to remove itself from the WEB-SRM.
        /// </summary>
        public FiscalResponse RemoveCertificates(NorleZo.Fiscalisation.Model.Document.Document endDocument, string testCaseNumber = null)
        {
            // Check certificates first
            if (this.ClientConfiguration.SevCertSerialNumber == null ||
                this.ClientConfiguration.WebSrmCertSerialNumber == null)
            {
                throw new ValidationException("Certificates do not exist so nothing can be removed.");
            }

            WebSrmConnector connector = new WebSrmConnector(null, this.Client.TestClient, this.ClientConfiguration.IsCertification, this.ClientConfiguration.WebSrmConnectionTimeout, this._iTrustedCertificateStore, this._logger);
            // The removal is done remotely first. The local certificates and the configuration are
            // cleared only when the service reports success.
            bool succeeded = connector.RemoveCertificates(endDocument, this.Client, this.ClientConfiguration, testCaseNumber);

            if(!succeeded)
            {
                this._logger.LogError("Error while deleting certificates.");
                throw new ValidationException("Error while deleting certificates.");
            }

            var sevCertificate = WebSrm.Utils.Utiles.GetCertificate(this.ClientConfiguration.SevCertSerialNumber, this._iTrustedCertificateStore);
            if (sevCertificate != null)
            {
                this._iTrustedCertificateStore.RemoveCertificate(sevCertificate);
            }
            var webSrmCertificate = WebSrm.Utils.Utiles.GetCertificate(this.ClientConfiguration.WebSrmCertSerialNumber, this._iTrustedCertificateStore);
            if (webSrmCertificate != null)
            {
                this._iTrustedCertificateStore.RemoveCertificate(webSrmCertificate);
            }
            // Clearing the serial numbers returns the client to the uninitialized state that
            // FiscalClientStatus and the document guards check.
            this.ClientConfiguration.SevCertSerialNumber = null;
            this.ClientConfiguration.WebSrmCertSerialNumber = null;
            this.ClientConfiguration.DeviceIdentifier = null;
            this.StoreConfiguration(this.ClientConfiguration);

            // TerminalInsights
            this._RemoveFromTerminalInsights();

            // This point is reached only after the terminal-insights entry has been deleted; a
            // failure there throws after the configuration has already been saved.
            return this.GetEmptyFiscalResponse();
        }

        // 8.13.4 AddUser()
        /// <summary>
        /// Endpoint <em>AddUser</em> allows the Trusted Sales Recoding System (TSRS) to add an authorized user as an authorized TSRS operator.
        /// </summary>
        public FiscalResponse AddUser(NorleZo.Fiscalisation.Model.Document.Document startDocument,
            string testCaseNumber = null)
        {
            // Check certificates first
            if (this.ClientConfiguration.SevCertSerialNumber == null ||
                this.ClientConfiguration.WebSrmCertSerialNumber == null)
            {
                throw new ValidationException("Certificates do not exist but are required to add relation to user.");
            }

            // The SEV certificate found by serial number authenticates the user call. When the
            // store has no match, the connector receives null.
            var trustedCertificates = _iTrustedCertificateStore.GetCertificateBySerialNumber(this.ClientConfiguration.SevCertSerialNumber);
            var sevCertificate = trustedCertificates != null ? trustedCertificates.FirstOrDefault() : null;
            
            var connector = new WebSrmConnector(sevCertificate, this.Client.TestClient, this.ClientConfiguration.IsCertification, this.ClientConfiguration.WebSrmConnectionTimeout, this._iTrustedCertificateStore, this._logger);
            (bool succeeded, string adminno, string successcd, string facilityid, string usertoken) =
                connector.AddRemoveUser(false, startDocument, this.Client, this.ClientConfiguration, this.ClientConfiguration.MainUserName, this.ClientConfiguration.GstNumberUser, this.ClientConfiguration.QstNumberUser, this.ClientConfiguration.DeviceIdentifier, testCaseNumber);

            // A failed call writes a system-error audit entry before the exception is thrown.
            if (!succeeded)
            {
                // OfflineToOnline trigger
                this.WebSrmErrorTrigger(startDocument);

                throw new ValidationException("Error while creating relation between device and user.");
            }

            // The four endpoint results are passed in the casEssai, noTPS, noTVQ and jsonVersi
            // slots of the short response overload, in that order.
            return this._getFiscalResponse(this.ClientConfiguration.DeviceIdentifier, adminno, successcd, facilityid, usertoken);
        }

        // 8.13.5 RemoveUser()
        /// <summary>
        /// Endpoint <em>RemoveUser</em> allows the Trusted Sales Recoding System (TSRS) to remove an authorized user as an authorized TSRS operator.
        /// </summary>
        public FiscalResponse RemoveUser(NorleZo.Fiscalisation.Model.Document.Document endDocument,
            string testCaseNumber = null)
        {
            // Check certificates first
            if (this.ClientConfiguration.SevCertSerialNumber == null ||
                this.ClientConfiguration.WebSrmCertSerialNumber == null)
            {
                throw new ValidationException("Certificates do not exist but are required to remove relation to user.");
            }

            var trustedCertificates = _iTrustedCertificateStore.GetCertificateBySerialNumber(this.ClientConfiguration.SevCertSerialNumber);
            var sevCertificate = trustedCertificates != null ? trustedCertificates.FirstOrDefault() : null;

            // Identical to AddUser except that AddRemoveUser receives true to remove the user.
            var connector = new WebSrmConnector(sevCertificate, this.Client.TestClient, this.ClientConfiguration.IsCertification, this.ClientConfiguration.WebSrmConnectionTimeout, this._iTrustedCertificateStore, this._logger);
            (bool succeeded, string adminno, string successcd, string facilityid, string usertoken) =
                connector.AddRemoveUser(true, endDocument, this.Client, this.ClientConfiguration, this.ClientConfiguration.MainUserName, this.ClientConfiguration.GstNumberUser, this.ClientConfiguration.QstNumberUser, this.ClientConfiguration.DeviceIdentifier, testCaseNumber);

            if (!succeeded)
            {
                // OfflineToOnline trigger
                this.WebSrmErrorTrigger(endDocument);

                throw new ValidationException("Error while deleting relation between device and user.");
            }

            // The decommission message is logged here, before DecommissionClient removes the
            // certificates.
            this._logger.LogInformation("Terminal has been decommissioned.");
            return this._getFiscalResponse(this.ClientConfiguration.DeviceIdentifier, adminno, successcd, facilityid, usertoken);
        }
        #endregion

        // WebSrm API Endpoints Implementation (8.13)

        #region UserRUT report (8.13.16)

        /// <summary>
        /// UserRUT report (8.13.16)
        /// </summary>
        public UserReportCanada GetUserReportCanada(int selectedYear, string testCaseNumber = null)
        {
            // The check fails when the configuration is null or of another type.
            ClientConfigurationCanada clientConfigurationCA = this.ClientConfiguration as ClientConfigurationCanada;

            if (clientConfigurationCA == null)
            {
                throw new ValidationException("Client configuration is not from Canada.");
            }

            // Check certificates first
            if (this.ClientConfiguration.SevCertSerialNumber == null ||
                this.ClientConfiguration.WebSrmCertSerialNumber == null)
            {
                throw new ValidationException("Certificates do not exist but are required for user report.");
            }

            // Get sev cert
            var sevCertificate = WebSrm.Utils.Utiles.GetCertificate(this.ClientConfiguration.SevCertSerialNumber, this._iTrustedCertificateStore);

            // The certificate authenticates the report request and its thumbprint goes into the
            // report, so it must be found.
            if (sevCertificate == null)
                throw new ValidationException("SEV certificate could not be determined from serial number: " + this.ClientConfiguration.SevCertSerialNumber);

            // Build report information to request

            NorleZo.Fiscalisation.Model.Document.Document lastDocument = null;
            FiscalResponse lastFiscalResponse = null;

            // Running totals over every document booked in the selected year. For each document,
            // the adjusted amount is its gross total minus its base gross total.
            decimal totalNetValue = 0.0M;
            decimal totalTaxValue = 0.0M;
            decimal totalTaxValue2 = 0.0M;
            decimal totalGrossValue = 0.0M;
            decimal totalAdjustedValue = 0.0M;

            // The window runs in local time from midnight on the first day of the year to the last
            // millisecond of the last day.
            DateTime yearStart = new DateTime(selectedYear, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
            DateTime yearEnd = new DateTime(selectedYear, 12, 31, 23, 59, 59, 999, DateTimeKind.Local);

            // Stored documents in the window are processed first. For past years, they alone
            // supply the last fiscal response.
            IEnumerable<StoredDocument> actualDocuments = this.TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.FetchStoredDocuments(yearStart, yearEnd);
            foreach (var document in actualDocuments)
            {
                NorleZo.Fiscalisation.Model.Document.Document actualDocument = document.Document;

                // Calculate totals
                totalNetValue += actualDocument.GetTotalNetAmount();
                totalTaxValue += actualDocument.GetTotalTaxAmount();
                totalTaxValue2 += actualDocument.GetTotalTaxAmount2();
                totalGrossValue += actualDocument.GetTotalGrossAmount();
                totalAdjustedValue += actualDocument.GetTotalGrossAmount() - actualDocument.GetTotalBaseGrossAmount();

                // The document with the latest BookDate wins, and a document with an equal book
                // date does not replace the earlier one. The response is updated only when the
                // newer document has one, so lastFiscalResponse can belong to an older document
                // than lastDocument.
                if (lastDocument == null || actualDocument.BookDate > lastDocument.BookDate)
                {
                    lastDocument = actualDocument;
                    if (actualDocument.FiscalResponse != null)
                        lastFiscalResponse = actualDocument.FiscalResponse;
                }

            }

            // Also take the actual documents of the selected year into account
            IEnumerable<NorleZo.Fiscalisation.Model.Document.Document> allDocuments = this.TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.GetActualDocuments();
            // Actual documents are filtered here by their book date converted to local time,
            // because GetActualDocuments is not limited to the year.
            foreach (var document in allDocuments)
            {
                if (document.BookDate.ToLocalTime().DateTime.Between(yearStart, yearEnd))
                {
                    // Calculate totals
                    totalNetValue += document.GetTotalNetAmount();
                    totalTaxValue += document.GetTotalTaxAmount();
                    totalTaxValue2 += document.GetTotalTaxAmount2();
                    totalGrossValue += document.GetTotalGrossAmount();
                    totalAdjustedValue += document.GetTotalGrossAmount() - document.GetTotalBaseGrossAmount();

                    // These documents can update lastDocument but never lastFiscalResponse.
                    if (lastDocument == null || document.BookDate > lastDocument.BookDate)
                    {
                        lastDocument = document;
                    }
                }
            }

            // Keeps the latest login-trace time within the year; it stays null when the year has
            // no login.
            DateTime? lastUserLogin = null;
            var auditLogEntries = this.TrustedFiscalModule.GetAuditLog(yearStart, yearEnd);
            foreach (var auditLogEntry in auditLogEntries)
            {
                if (auditLogEntry.LogEntryType == LogEntryType.SAF_T_TraceLogin)
                {
                    if (lastUserLogin != null && auditLogEntry.RecordDateTime <= lastUserLogin.GetValueOrDefault())
                        continue;

                    lastUserLogin = auditLogEntry.RecordDateTime;
                }
            }

            // For the current year, the live last document and last signed response are used. For
            // any other year, the latest ones found in the loops above are used.
            NorleZo.Fiscalisation.Model.Document.Document lastFiscalDocument = (selectedYear == DateTime.Now.Year) ? this.TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.GetLastDocument(true) : lastDocument;
            FiscalResponse lastFiscalResponseForReport = (selectedYear == DateTime.Now.Year) ? this.TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.GetLastDocumentResponse(onlyActual: false, requiresFiscalResponseSignature: true) : lastFiscalResponse;

            var report = new UserReportCanada();
            // Missing GST and QST numbers become empty strings rather than null.
            report.BusinessIdentificationNumber = clientConfigurationCA.GstNumberUser ?? "";
            report.TaxNumber = clientConfigurationCA.QstNumberUser ?? "";
            // RqString converts the company name to ASCII and caps it at 64 characters.
            report.CompanyName = RqString(clientConfigurationCA.MainUserName, 64);
            // The last fiscal number is the text number of lastFiscalResponseForReport; the gross of
            // the last document and its book date come from lastFiscalDocument. When there is none,
            // the number and date are empty and the gross is "+000000000.00".
            report.LastFiscalDocumentNumber = lastFiscalResponseForReport?.FiscalDocumentNumber ?? "";
            report.SumGrossValue = FixedDecimal(lastFiscalDocument != null ? lastFiscalDocument.GetTotalGrossAmount() : 0.0M);
            report.BookDate = _FixedDateTime(lastFiscalDocument?.BookDate);
            // FixedString pads or cuts the year to exactly four characters.
            report.Year = FixedString(selectedYear.ToString(), 4);
            // Both counters are read from the last fiscal response, or are zero when there is
            // none.
            report.CountTransactions = lastFiscalResponseForReport != null ? FiscalResponseCanada.CountTransactions(lastFiscalResponseForReport) : 0;
            report.CountPaymentTransactions = lastFiscalResponseForReport != null ? FiscalResponseCanada.CountPaymentTransactions(lastFiscalResponseForReport) : 0;
            report.TotalNetValue = FixedDecimal(totalNetValue);
            report.TotalTaxValue = FixedDecimal(totalTaxValue);
            report.TotalTaxValue2 = FixedDecimal(totalTaxValue2);
            report.TotalGrossValue = FixedDecimal(totalGrossValue);
            report.TotalAdjustedAmount = FixedDecimal(totalAdjustedValue);
            report.TotalGrossValueWithRounding = FixedDecimal(totalGrossValue + totalAdjustedValue); // GrossValue + AdjustedAmount
            report.MultiSrs = "A"; // Single register client
            report.DeviceId = clientConfigurationCA.DeviceIdentifier ?? "";
            report.MultiUser = "Tous";
            report.DeviceIdentifier = clientConfigurationCA.DeviceIdentifier ?? "";
            report.SrsIdentifier = clientConfigurationCA.SrsId ?? "";
            // "N/A" is used when no software version is configured.
            string srsVersion = (!string.IsNullOrEmpty(Client?.CashRegister?.Software?.Version)) ? Client.CashRegister.Software.Version : "N/A";
            report.SrsVersion = srsVersion ?? "";
            // Without a login during the year, the start of the current year is used in its place.
            report.LastUserLogin = _FixedDateTime(lastUserLogin ?? new DateTime(DateTime.Now.Year, 1, 1, 0, 0, 0, DateTimeKind.Local));
            report.ReportCreatedAt = _FixedDateTime(DateTime.Now);
            report.DigitalSignature = "";
            report.Fingerprint = sevCertificate.Thumbprint;
            // "N/A" is used when the client has no company address.
            report.CompanyAddress = Client?.CompanyAddress != null ? _GetFullAddressCanada(Client.CompanyAddress) : "N/A";

            // Request UserReport
            var connector = new WebSrmConnector(sevCertificate, this.Client.TestClient, this.ClientConfiguration.IsCertification, this.ClientConfiguration.WebSrmConnectionTimeout, this._iTrustedCertificateStore, this._logger);
            // Every field goes through _GetUserReportString, which turns null into an empty string
            // and removes semicolons. SI starts out as the empty DigitalSignature.
            DocumentRUT documentRUT =
                new DocumentRUT
                {
                    RT = _GetUserReportString(report.BusinessIdentificationNumber),
                    TQ = _GetUserReportString(report.TaxNumber),
                    UT = _GetUserReportString(report.CompanyName),
                    NO = _GetUserReportString(report.LastFiscalDocumentNumber),
                    MT = _GetUserReportString(report.SumGrossValue),
                    DF = _GetUserReportString(report.BookDate),
                    AN = _GetUserReportString(report.Year),
                    SN = _GetUserReportString(Convert.ToString(report.CountTransactions)),
                    SV = _GetUserReportString(Convert.ToString(report.CountPaymentTransactions)),
                    SS = _GetUserReportString(report.TotalNetValue),
                    SF = _GetUserReportString(report.TotalTaxValue),
                    SP = _GetUserReportString(report.TotalTaxValue2),
                    ST = _GetUserReportString(report.TotalGrossValue),
                    SA = _GetUserReportString(report.TotalAdjustedAmount),
                    SD = _GetUserReportString(report.TotalGrossValueWithRounding),
                    TS = _GetUserReportString(report.MultiSrs),
                    SR = _GetUserReportString(report.DeviceId),
                    CM = _GetUserReportString(report.MultiUser),
                    IA = _GetUserReportString(report.DeviceIdentifier),
                    IS = _GetUserReportString(report.SrsIdentifier),
                    VR = _GetUserReportString(report.SrsVersion),
                    DC = _GetUserReportString(report.LastUserLogin),
                    DR = _GetUserReportString(report.ReportCreatedAt),
                    SI = _GetUserReportString(report.DigitalSignature),
                    EM = _GetUserReportString(report.Fingerprint),
                    AD = _GetUserReportString(report.CompanyAddress)
                };
                                        
            connector.SendUserReport(documentRUT, Client, clientConfigurationCA, testCaseNumber);
            // DigitalSignature is read back from documentRUT.SI after sending, so any value the
            // connector writes there reaches the returned report.
            report.DigitalSignature = documentRUT.SI;

            // Make SAF_T_Log for UserReport (8.13.16)
            this.TrustedFiscalModule.AddAuditLog(new AuditLogEntry(
                    this.Client.UniqueClientId,
                    DateTime.Now,
                    LogEntryType.SRS_UserReport,
                    "AUTO",
                    null,
                    null
                ), true, out bool _);

            return report;
        }

        #endregion


        #region Certificate handling
        /// <summary>
        /// Returns true only when the current UTC time lies between NotBefore and NotAfter,
        /// inclusive, for both certificates. When either certificate is missing from the store, it
        /// throws ValidationException instead of returning false. In that case printing stops
        /// rather than showing the invalid-certificate warning.
        /// </summary>
        private bool CheckCertificateValidity()
        {
            // Validate: date and emitter is in the certificate storage
            var sevCertificate = WebSrm.Utils.Utiles.GetCertificate(this.ClientConfiguration.SevCertSerialNumber, this._iTrustedCertificateStore);
            if (sevCertificate == null)
                throw new ValidationException("SEV certificate could not be determined from serial number: " + this.ClientConfiguration.SevCertSerialNumber);

            var uniteFacturationCertificate = WebSrm.Utils.Utiles.GetCertificate(this.ClientConfiguration.WebSrmCertSerialNumber, this._iTrustedCertificateStore);
            if (uniteFacturationCertificate == null)
                throw new ValidationException("WEB-SRM certificate could not be determined from serial number: " + this.ClientConfiguration.WebSrmCertSerialNumber);

            DateTime now = DateTime.UtcNow;
            bool sevValidity = now >= sevCertificate.NotBefore.ToUniversalTime() && now <= sevCertificate.NotAfter.ToUniversalTime();
            bool uniteFacturationValidity = now >= uniteFacturationCertificate.NotBefore.ToUniversalTime() && now <= uniteFacturationCertificate.NotAfter.ToUniversalTime();
            return sevValidity && uniteFacturationValidity;
        }
        #endregion
        
        /// <summary>
        /// The base class reads communication status from the same object that sends the documents.
        /// </summary>
        protected override IAuthorityCommunicationStatusReport AuthorityCommunicationStatusReport => this._authorityCommunication;

        /// <summary>
        /// Creates one store per module instance, keyed by the client's unique id. StoreDocument,
        /// ReprintDocument and validation all use this store.
        /// </summary>
        private DocumentReferenceFileStoreCanada _GetDocumentStore()
        {
            if (this._documentStore == null)
            {
                this._documentStore = new DocumentReferenceFileStoreCanada(this._logger, this.Client.UniqueClientId, this.TrustedFiscalModule);
            }

            return this._documentStore;
        }

        #region FileQueue

        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            // Every string field is empty, counters are zero, the fiscal number is "0", and the
            // printing fields and error list are empty. Used for operations and document types
            // that send nothing.
            return FiscalResponseCanada.GetFiscalResponseCanada(
                fiscalisationDocumentNumber: 0,
                taxPositions: null,
                fiscalDocumentStartTime: 0,
                signature: "",
                cashRegisterId: this.GetUniqueCashRegisterId(),
                printingFields: new Dictionary<string, string>(),
                errorDescription: string.Empty,
                qrCode: string.Empty,
                concatenatedString: string.Empty,
                countTransactions: 0,
                countPaymentTransactions: 0,
                casEssai: string.Empty,
                noTrans: string.Empty,
                psiNoTrans: string.Empty,
                psiDatTrans: string.Empty,
                noLot: string.Empty,
                datLog: string.Empty,
                noTPS: string.Empty,
                noTVQ: string.Empty,
                jsonVersi: string.Empty,
                datTrans: string.Empty,
                deviceIdentifier: string.Empty,
                signatureDate: string.Empty,
                thumbprint: string.Empty,
                reprintType: null,
                fiscalDocumentNumber: "0",
                lastPositionNetValueAdjustment: 0.00M,
                errors: new List<ResponseError>()
            );
        }

        /// <summary>
        /// Short form used by the registration and user endpoints. Everything is empty except the
        /// cash register id, the device identifier (null becomes empty) and four strings chosen by
        /// the caller.
        /// </summary>
        private FiscalResponse _getFiscalResponse(string deviceIdentifier, string casEssai, string noTPS, string noTVQ, string jsonVersi)
        {
            return FiscalResponseCanada.GetFiscalResponseCanada(
                fiscalisationDocumentNumber: 0,
                taxPositions: null,
                fiscalDocumentStartTime: 0,
                signature: "",
                cashRegisterId: this.GetUniqueCashRegisterId(),
                printingFields: new Dictionary<string, string>(),
                errorDescription: string.Empty,
                qrCode: string.Empty,
                concatenatedString: string.Empty,
                countTransactions: 0,
                countPaymentTransactions: 0,
                casEssai: casEssai,
                noTrans: string.Empty,
                psiNoTrans: string.Empty,
                psiDatTrans: string.Empty,
                noLot: string.Empty,
                datLog: string.Empty,
                noTPS: noTPS,
                noTVQ: noTVQ,
                jsonVersi: jsonVersi,
                datTrans: string.Empty,
                deviceIdentifier: deviceIdentifier != null ? deviceIdentifier : string.Empty,
                signatureDate: string.Empty,
                thumbprint: string.Empty,
                reprintType: null,
                fiscalDocumentNumber: "0",
                lastPositionNetValueAdjustment: 0.00M,
                errors: new List<ResponseError>()
            );
        }

        /// <summary>
        /// Full form used for signed documents. It forwards every argument by name, with the
        /// fiscalisation document number and start time fixed at 0; datLot is passed as datLog.
        /// </summary>
        private FiscalResponse _getFiscalResponse(
            string signature,
            string qrCode,
            string concatenatedString,
            int countTransactions,
            int countPaymentTransactions,
            string casEssai,
            string noTrans,
            string psiNoTrans,
            string psiDatTrans,
            string noLot,
            string datLot,
            string noTPS,
            string noTVQ,
            string jsonVersi,
            List<DocumentTaxPosition> taxPositions,
            string errorDescription,
            string datTrans,
            Dictionary<string, string> printingFields,
            string deviceIdentifier,
            string signatureDate = "",
            string thumbprint = "",
            ReprintType? reprintType = null,
            string fiscalDocumentNumber = "",
            decimal lastPositionNetValueAdjustment = 0.00M,
            List<ResponseError> errors = null
        )
        {
            return FiscalResponseCanada.GetFiscalResponseCanada(
                fiscalisationDocumentNumber: 0,
                taxPositions: taxPositions,
                fiscalDocumentStartTime: 0,
                signature: signature,
                cashRegisterId: this.GetUniqueCashRegisterId(),
                printingFields: printingFields,
                errorDescription: errorDescription,
                qrCode: qrCode,
                concatenatedString: concatenatedString,
                countTransactions: countTransactions,
                countPaymentTransactions: countPaymentTransactions,
                casEssai: casEssai,
                noTrans: noTrans,
                psiNoTrans: psiNoTrans,
                psiDatTrans: psiDatTrans,
                noLot: noLot,
                datLog: datLot,
                noTPS: noTPS,
                noTVQ: noTVQ,
                jsonVersi: jsonVersi,
                datTrans: datTrans,
                deviceIdentifier: deviceIdentifier,
                signatureDate: signatureDate,
                thumbprint: thumbprint,
                reprintType: reprintType,
                fiscalDocumentNumber: fiscalDocumentNumber,
                lastPositionNetValueAdjustment: lastPositionNetValueAdjustment,
                errors: errors
            );
        }

        #endregion

        /// <summary>
        /// Increments the number of the last signed response; for example, "41" gives "42". Without
        /// a previous signed response, or when its number is empty or not a valid long, the result
        /// is "1".
        /// </summary>
        private string _GetNewFiscalDocumentNumber(TrustedFiscalModule trustedFiscalModule)
        {
            var lastFiscalResponse = trustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.GetLastDocumentResponse(onlyActual: false, requiresFiscalResponseSignature: true);
            var lastFiscalDocumentNumber = lastFiscalResponse != null ? lastFiscalResponse.FiscalDocumentNumber : "TODO";

            string newFiscalDocumentNumber = "1";
            if (!string.IsNullOrEmpty(lastFiscalDocumentNumber) && long.TryParse(lastFiscalDocumentNumber, out long lastFiscalDocumentNumberInt))
            {
                newFiscalDocumentNumber = (lastFiscalDocumentNumberInt + 1).ToString();
            }

            return newFiscalDocumentNumber;
        }

        /// <summary>
        /// Pads on the right with spaces, or truncates, to exactly length characters; null counts
        /// as empty. For example, ("AB", 4) gives "AB  " and ("ABCDEF", 4) gives "ABCD".
        /// </summary>
        internal static string FixedString(string input, int length)
        {
            if (input == null)
            {
                input = string.Empty;
            }

            if (input.Length > length)
            {
                return input.Substring(0, length);
            }
            else
            {
                return input.PadRight(length);
            }
        }

        private static string FixedDecimal(decimal value)
        {
            // Always shows the sign, with at least nine integer digits and two decimals, using the
            // invariant culture. For example, 12.5 gives "+000000012.50", -3 gives "-000000003.00"
            // and zero gives "+000000000.00". Values with more than nine integer digits print all
            // their digits.
            return value.ToString("+000000000.00;-000000000.00", CultureInfo.InvariantCulture);
        }

        private static string _FixedDateTime(DateTime? value)
        {
            // Formats as fourteen digits without separators, year first and down to the second;
            // null gives an empty string.
            return value == null ? "" : value.Value.ToString("yyyyMMddHHmmss");
        }

        private static string _FixedDateTime(DateTimeOffset? value)
        {
            // Converts to local time before formatting, so the report shows the local wall-clock
            // time.
            return value == null ? "" : _FixedDateTime(value.Value.ToLocalTime().DateTime);
        }

        private string _GetPreviousSignature()
        {
            // Chains each new signature to the last response that carries a signature; when there
            // is none, the fixed placeholder below is used.
            var lastFiscalResponse = this.TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.GetLastDocumentResponse(onlyActual: false, requiresFiscalResponseSignature: true);

            // RQ info about the first document: "Avoir la chaine à 88 caractère Numérique (0 à 9) ou alpha (Espace à_)."
            var nullString = "========================================================================================";
            var previousSignature = lastFiscalResponse != null ? lastFiscalResponse.Signature : nullString;

            return previousSignature;
        }

        /// <summary>
        /// Joins the street number, street and city, each followed by ", ", and then the postal
        /// code; empty parts are left out. An address with only a city therefore ends in ", ", and
        /// a null address gives "N/A".
        /// </summary>
        private static string _GetFullAddressCanada(Address address)
        {
            if (address == null)
                return "N/A";

            StringBuilder stringBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(address?.StreetNumber))
            {
                stringBuilder.Append(address.StreetNumber + ", ");
            }
            if (!string.IsNullOrEmpty(address?.Street))
            {
                stringBuilder.Append(address.Street + ", ");
            }
            if (!string.IsNullOrEmpty(address?.City))
            {
                stringBuilder.Append(address.City + ", ");
            }
            if (!string.IsNullOrEmpty(address?.PostalCode))
            {
                stringBuilder.Append(address.PostalCode);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Removes every semicolon from a report field; null becomes an empty string.
        /// </summary>
        private static string _GetUserReportString(string inputStr)
        {
            if (inputStr == null)
                return "";
            return inputStr.Replace(";", "");
        }

        /// <summary>
        /// Registers the device identifier in the cloud terminal-insights configuration under the
        /// client's unique id. CloudService must be set, because its proxy configuration is read.
        /// Any failure is logged and rethrown as ValidationException. That exception fails the
        /// calling certificate method after its certificates and configuration have already been
        /// saved.
        /// </summary>
        private void _StoreToTerminalInsights(string deviceIdentifier)
        {
            TerminalInsightsCanada terminalInsights =
                new TerminalInsightsCanada()
                {
                    DeviceIdentifier = deviceIdentifier
                };

            try
            {
                var cloudConnector = new CloudConnector(this._logger, "FiscalModulCreator", this.CloudService.ProxyConfiguration);
                cloudConnector.Authenticate(this.CloudApiKey, this.CloudApiSecret);
                cloudConnector.Post<bool>($"configuration/ca/terminalInsights/{this.Client.UniqueClientId}", terminalInsights);

                // Clean up
                cloudConnector.SignOut();
            }
            catch(Exception e)
            {
                this._logger.LogError(e, "Could not store terminal with device identifier to terminal insights.");
                throw new ValidationException("Could not store terminal with device identifier to terminal insights.");
            }
        }

        /// <summary>
        /// Deletes this client's terminal-insights entry. Failures are logged and rethrown as
        /// ValidationException, after RemoveCertificates has already cleared and saved the
        /// configuration.
        /// </summary>
        private void _RemoveFromTerminalInsights()
        {
            try
            {
                var cloudConnector = new CloudConnector(this._logger, "FiscalModulCreator", this.CloudService.ProxyConfiguration);
                cloudConnector.Authenticate(this.CloudApiKey, this.CloudApiSecret);
                cloudConnector.Delete<bool>($"configuration/ca/terminalInsights/{this.Client.UniqueClientId}", this.Client.UniqueClientId);

                // Clean up
                cloudConnector.SignOut();
            }
            catch (Exception e)
            {
                this._logger.LogError(e, "Could not remove terminal from terminal insights.");
                throw new ValidationException("Could not remove terminal from terminal insights.");
            }
        }

        /// <summary>
        /// Builds and signs the transaction, serializes it to JSON with Newtonsoft.Json, and
        /// enqueues it under the document GUID. The audit hooks run around the send, and the
        /// error's offline state drives the transition logs. The result returned in the tuple is
        /// never null.
        /// </summary>
        private (Transaction, CanadaResponseProcessResult, CommunicationsErrorResponse) DoStoreDocument(NorleZo.Fiscalisation.Model.Document.Document document, string newFiscalDocumentNumber, ReprintType? reprintType)
        {
            // The previous signature is read before the send, so the new signature chains to the
            // last signed response on record.
            var transaction = TrustedFiscalModuleCanada.CreateTransaction(
                document, newFiscalDocumentNumber, this.Client, this.ClientConfiguration, _GetPreviousSignature(), this._iTrustedCertificateStore, this.ClientConfiguration.SevCertSerialNumber, reprintType);

            // Serialize document to JSON
            string documentJSON = Newtonsoft.Json.JsonConvert.SerializeObject(transaction);
            AuthorityCommunicationTransferData transferData = new AuthorityCommunicationTransferData(documentJSON);

            // Execute actions before sending the request
            this.ExecuteBeforeSendingTransaction(document);

            // Communicates with WebSrm webservice
            CanadaResponseProcessResult responseProcessResult = this._authorityCommunication.EnqueueDocument(document.DocumentGuid, transferData, out var error);

            // OnlineToOffline trigger
            var responseError = error.GetErrorType();
            // A transition is logged only when the state changes. An error after an online state
            // logs going offline, and a call without a connection or server error after an offline
            // state logs coming back. An error while already offline, or a success while online,
            // logs nothing.
            if (responseError == AuthorityCommunicationError.ServerError || responseError == AuthorityCommunicationError.ConnectionError)
            {
                if (!error.ServiceWasOfflineBefore)
                {
                    this.WebSrmOnlineToOfflineTrigger(document);
                }
            }

            // OfflineToOnline trigger
            if (!(responseError == AuthorityCommunicationError.ServerError || responseError == AuthorityCommunicationError.ConnectionError)
                && error.ServiceWasOfflineBefore)
            {
                this.WebSrmOfflineToOnlineTrigger(document);
            }

            // Without a response (e.g. connection issue) an empty result is used.
            if (responseProcessResult == null)
            {
                // Replaced with an empty result, so PopulatePrintingFields and the response
                // builder can read its properties.
                responseProcessResult = new CanadaResponseProcessResult();
            }

            // Execute actions after sending the request
            this.ExecuteAfterSendingTransaction(document);

            return (transaction, responseProcessResult, error);
        }

        /// <summary>
        /// Static, so a transaction can be built from explicit inputs without a module instance.
        /// The signatures are computed last, because they read Id, TransactionDate, Amount,
        /// RegisteredTaxIds, PrintMode and Mode, which must already be set.
        /// </summary>
        public static Transaction CreateTransaction(NorleZo.Fiscalisation.Model.Document.Document document, string newFiscalDocumentNumber, FiscalClient fiscalClient, ClientConfigurationCanada clientConfigurationCanada, string previousSignature, ITrustedCertificateStore iTrustedCertificateStore, string srsCertificateSerialNumber, ReprintType? reprintType)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // Get SEV cert
            var sevCertificate = WebSrm.Utils.Utiles.GetCertificate(srsCertificateSerialNumber, iTrustedCertificateStore);

            if (sevCertificate == null)
                throw new ValidationException("SEV certificate could not be determined from serial number: " + srsCertificateSerialNumber);

            // The SEV thumbprint is stored in the transaction as its certificate reference.
            var transaction = TrustedFiscalModuleCanada.CreateTransactionWithBasicProperties(document, newFiscalDocumentNumber, fiscalClient, clientConfigurationCanada, sevCertificate.Thumbprint, reprintType);

            transaction.Amount = TrustedFiscalModuleCanada.CreateAmount(document);
            // Compares formatted strings: a total that formats the same as zero switches the
            // payment method to "AUC", overriding the value taken from the document.
            if (transaction.Amount.Mtdu == 0.0M.ToQuebecDecimalString(9, 2))
            {
                transaction.PaymentMethod = "AUC";
            }
            transaction.ActivitySector = TrustedFiscalModuleCanada.CreateActivitySector(document, fiscalClient);
            transaction.BusinessAddress = TrustedFiscalModuleCanada.CreateBusinessAddress(fiscalClient);
            transaction.ClientInfo = TrustedFiscalModuleCanada.CreateClientInfo(document);
            transaction.Items = TrustedFiscalModuleCanada.CreateTransactionItems(document, clientConfigurationCanada);
            transaction.References = TrustedFiscalModuleCanada.CreateReferences(document);
            transaction.RegisteredTaxIds = TrustedFiscalModuleCanada.CreateRegisteredTaxIds(clientConfigurationCanada);
            transaction.SalesRecordingSystem = TrustedFiscalModuleCanada.CreateSalesRecordingSystem(fiscalClient, clientConfigurationCanada);
            // Must remain the last assignment; GetDataForSignature lists the fields it covers.
            transaction.SrsSignatures = TrustedFiscalModuleCanada.CreateSrsSignatures(transaction, previousSignature, sevCertificate);

            return transaction;
        }

        private static Transaction CreateTransactionWithBasicProperties(NorleZo.Fiscalisation.Model.Document.Document document, string newFiscalDocumentNumber, FiscalClient fiscalClient, ClientConfigurationCanada clientConfigurationCanada, string sevCertThumbprint, ReprintType? reprintType)
        {
            // A null partner, or one that is not a business, gives "B2C". The e-commerce flag
            // gives "O" only when it is true, otherwise "N". The fiscal number becomes the
            // transaction Id.
            Transaction transaction = new Transaction
            {
                BillCreatorName = RqString(clientConfigurationCanada.MainUserName, 64),
                BillingFileNr = clientConfigurationCanada.BillingFileNumber,
                BusinessOperatorName = RqString(fiscalClient.CompanyName, 64),
                BusinessRelationType = document.Partner?.IsBusiness == true ? "B2B" : "B2C",
                EcommerceId = document.IsEcommerceTransaction == true ? "O" : "N",
                Id = newFiscalDocumentNumber,
                PrintOption = document.DocumentIssueType.ToQuebecDocumentIssueType(),
                PrintMode = document.ToQuebecPrintMode(reprintType),
                Mode = document.IsTraining.ToQuebecMode(),
                PaymentMethod = document.ToQuebecPaymentType(),
                SrsCertificateThumbprint = sevCertThumbprint,
                TransactionDate = document.BookDate.DateTime.ToQuebecFormattedDateTime(),
                Type = document.ToQuebecDocumentType(),
                Utc = document.ToUtcIndicator(clientConfigurationCanada)
            };
            
            return transaction;
        }

        /// <summary>
        /// Returns, in this tuple order: adjustment, after taxation, before taxation, total, GST,
        /// QST and tip. CreateAmount and the callers' Item1 depend on that order. Only positions
        /// that are DocumentPositionItemBase contribute.
        /// </summary>
        private static (decimal, decimal, decimal, decimal, decimal, decimal, decimal) _CalculateAmounts(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            decimal amountBeforeTaxation = 0;
            decimal afterTaxation = 0;
            decimal beforeTaxation = 0;
            decimal mtdu = 0;
            decimal paidGst = 0;
            decimal paidQst = 0;
            decimal tip = 0;

            // Only AmountDecimalPlaces is read from the country properties.
            IFiscalCountryProperties fiscalCountryProperties = FiscalCountryPropertiesBase<RequiredAttribute>.GetFiscalCountryProperties(Configuration.FiscalCountry.Canada);
            
            foreach (var documentPositionBase in document.GetItemPositions())
            {
                if (documentPositionBase is DocumentPositionItemBase position)
                {
                    // Tax positions are derived per item, following the document's automatic VAT
                    // setting. VatAmount is summed as GST, and VatAmount2 as QST, with null
                    // counted as zero.
                    IEnumerable<DocumentTaxPosition> taxPositions = DocumentExtension.GetTaxPositionsFromSinglePosition(position, document.AutomaticVatCalculation);

                    afterTaxation += taxPositions.Sum(s => s.GrossAmount);
                    beforeTaxation += taxPositions.Sum(s => s.NetAmount);
                    paidGst += taxPositions.Sum(s => s.VatAmount);
                    paidQst += taxPositions.Sum(s => s.VatAmount2.GetValueOrDefault());
                }
            }

            // The adjustment is the difference between the rounded parts and the rounded gross,
            // using Math.Round's default rounding to even. For example, with two decimal places,
            // net 1.004, GST 0.054, QST 0.104 and gross 1.162 give 1.00 + 0.10 + 0.05 - 1.16 =
            // -0.01. Mtdu then adds the unrounded gross, giving 1.152 before formatting.
            amountBeforeTaxation =
                Math.Round(beforeTaxation, fiscalCountryProperties.AmountDecimalPlaces) +
                Math.Round(paidQst, fiscalCountryProperties.AmountDecimalPlaces) +
                Math.Round(paidGst, fiscalCountryProperties.AmountDecimalPlaces) -
                Math.Round(afterTaxation, fiscalCountryProperties.AmountDecimalPlaces);

            // TotalAmount = TotalGrossAmount + Adjusted
            mtdu = amountBeforeTaxation + afterTaxation;

            // The tip is the sum of the net values of the cash-payment positions; a null list
            // leaves it at zero.
            var payments = document.GetBusinessTransactionTypePositions(BusinessTransactionType.CashPayment)?.ToList();
            if (payments != null)
            foreach (var payment in payments)
            {
                tip += payment.NetValue;
            }

            return (
                amountBeforeTaxation,
                afterTaxation,
                beforeTaxation,
                mtdu,
                paidGst,
                paidQst,
                tip
            );
        }

        private static TransactionAmount CreateAmount(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            (decimal amountBeforeTaxation, decimal afterTaxation, decimal beforeTaxation, decimal mtdu, decimal paidGst, decimal paidQst, decimal tip) = TrustedFiscalModuleCanada._CalculateAmounts(document);

            // Every amount is formatted by ToQuebecDecimalString with nine integer digits and two
            // decimals.
            TransactionAmount transactionAmount = new TransactionAmount
            {
                Adjustment = amountBeforeTaxation.ToQuebecDecimalString(9, 2),
                AfterTaxation = afterTaxation.ToQuebecDecimalString(9, 2),
                BeforeTaxation = beforeTaxation.ToQuebecDecimalString(9, 2),
                Mtdu = mtdu.ToQuebecDecimalString(9, 2),
                PaidGst = paidGst.ToQuebecDecimalString(9, 2),
                PaidQst = paidQst.ToQuebecDecimalString(9, 2),
                Tip = tip.ToQuebecDecimalString(9, 2)
            };

            return transactionAmount;
        }

        private static TransactionActivitySector CreateActivitySector(NorleZo.Fiscalisation.Model.Document.Document document, FiscalClient fiscalClient)
        {
            // The table number is the first allocation group, left-padded with '=' to five
            // characters, so "12" gives "===12"; without groups it is null. ServiceType must be a
            // key of AllowedServiceTypes, because the indexer throws otherwise. The customer count
            // is formatted to three digits, so 4 gives "004".
            TransactionActivitySector transactionActivitySector = new TransactionActivitySector
            {
                Abbreviation = fiscalClient.BusinessSector.ToQuebecBusinessSector(),
                TableNr = document.AllocationGroups?.FirstOrDefault()?.ToString().PadLeft(5, '='),
                Type = CanadaValidation.AllowedServiceTypes[document.ServiceType],
                NrOfClients = RqNumber(document.CustomerCount, 3, true) // Number of customers served, 3 digits
            };

            return transactionActivitySector;
        }

        private static TransactionBusinessAddress CreateBusinessAddress(FiscalClient fiscalClient)
        {
            // An empty street number becomes "-", capped at 16 characters. The postal code is
            // taken unchanged and requires CompanyAddress to be set.
            TransactionBusinessAddress transactionBusinessAddress = new TransactionBusinessAddress
            {
                StreetNr = RqString(fiscalClient?.CompanyAddress?.StreetNumber, 16, "-"),
                PostalCode = fiscalClient.CompanyAddress.PostalCode
            };

            return transactionBusinessAddress;
        }

        private static TransactionClientInfo CreateClientInfo(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            var hasPartner = document.Partner != null;

            // Without a partner, the transaction carries no client info.
            if (!hasPartner)
            {
                return null;
            }

            // Email and both phone numbers are always null. The name is the partner caption,
            // capped at 64 characters, and a blank tax number is sent as null.
            TransactionClientInfo transactionClientInfo = new TransactionClientInfo
            {
                Addresses = new List<TransactionClientAddress>
                {
                    new TransactionClientAddress
                    {
                        // An empty city or street becomes "-", while an empty street number or
                        // postal code becomes null. A missing address type is sent as "ERROR";
                        // validation rejects a partner without one beforehand.
                        City = RqString(document?.Partner?.City, 128, "-"),
                        HouseNr = RqString(document?.Partner?.StreetNumber, 16),
                        PostalCode = RqString(document?.Partner?.PostalCode, 6),
                        Street = RqString(document?.Partner?.Street, 128, "-"),
                        Type = document?.Partner?.AddressType is null ? "ERROR" : document.Partner.AddressType.ToQuebecAddressType()
                    }
                },
                Email = null,
                Name = RqString(document?.Partner?.Caption, 64),
                PhoneNr1 = null,
                PhoneNr2 = null,
                QstRegistrationNr = !string.IsNullOrWhiteSpace(document.Partner.TaxNumber) ? document.Partner.TaxNumber : null
            };

            return transactionClientInfo;
        }

        /// <summary>
        /// Builds one transaction line for an item or a sub item. Sub items and synthetic discount
        /// lines receive the parent item's tax indicator; top-level items compute their own.
        /// </summary>
        private static TransactionItem CreateTransactionItem(
            DocumentPositionBase position, 
            NorleZo.Fiscalisation.Model.Document.Document document, 
            ClientConfigurationCanada clientConfigurationCanada,
            bool isSubItem = false,
            bool hasDiscounts = false,
            string taxIndicator = null)
        {
            // Only items and sub items are accepted; any other position type throws.
            if (!(position is DocumentPositionItem) && !(position is DocumentPositionSubItem))
            {
                throw new InvalidOperationException($"Position: {position.PositionNumber} cannot be cast to DocumentPositionItem or DocumentPositionSubItem");
            }

            var itemPosition = position as DocumentPositionItemBase;

            string description = RqString(itemPosition?.ItemCaption, 128);
            // A one-character caption is padded with '-', so "A" becomes "A-" and the description
            // has at least two characters.
            if (description != null && description.Length < 2)
            {
                description = description.PadRight(2, '-');
            }

            // A cancellation document sends "SOB" as the description. The quantity uses five
            // integer digits and two decimals.
            TransactionItem transactionItem = new TransactionItem
            {
                ActivitySubsector = clientConfigurationCanada.ActivitySubSector,
                Description = document.CancellationDocument ? "SOB" : description,
                Quantity = itemPosition.Quantity.ToQuebecDecimalString(5, 2)
            };

            if (taxIndicator != null)
            {
                transactionItem.TaxIndicator = taxIndicator;                
            }
            else
            {
                transactionItem.TaxIndicator = TrustedFiscalModuleCanada.ComposeTaxIndicator(itemPosition);
                if (document.CancellationDocument && string.IsNullOrEmpty(transactionItem.TaxIndicator))
                {
                    transactionItem.TaxIndicator = "SOB";
                }
            }
            // With discounts the main item carries the value before discount; the discounts are listed as sub items.
            decimal totalPrice = (!isSubItem && hasDiscounts) 
                ? itemPosition.BaseNetValue
                : itemPosition.NetValue;

            // With discounts, the main line carries the pre-discount value. For example, base
            // 10.00 with a 2.00 discount and net 8.00 gives a main line of 10.00 and a discount
            // line of -2.00.
            transactionItem.TotalPrice = totalPrice.ToQuebecDecimalString(9,2);
            // A zero total replaces the configured activity subsector with "SOB".
            if (totalPrice == 0.0M)
            {
                transactionItem.ActivitySubsector = "SOB";
            }
            // Both fields are cleared here; CreateTransactionItems sets PrecisionItems afterwards
            // when the item has sub items or discounts.
            transactionItem.UnitPrice = null;
            transactionItem.PrecisionItems = null;

            return transactionItem;
        }

        /// <summary>
        /// The foreach casts each item position to DocumentPositionItem, so any other type throws
        /// InvalidCastException. Among the precision items, sub items come first, followed by
        /// discounts.
        /// </summary>
        private static List<TransactionItem> CreateTransactionItems(NorleZo.Fiscalisation.Model.Document.Document document, ClientConfigurationCanada clientConfigurationCanada)
        {
            List<TransactionItem> transactionItems = new List<TransactionItem>();

            var items = document.GetItemPositions();
            foreach (DocumentPositionItem item in items)
            {
                var hasDiscounts = item.Discounts?.Count > 0;

                TransactionItem transactionItem = TrustedFiscalModuleCanada.CreateTransactionItem(
                    position: item, 
                    document, clientConfigurationCanada, isSubItem: false, hasDiscounts, taxIndicator: null);
                var transactionItemPrecisionItems = new List<TransactionPrecisionItem>();

                if (item.SubItems != null && item.SubItems.Count > 0)
                {
                    foreach (var subItem in item.SubItems)
                    {
                        transactionItemPrecisionItems.Add(
                            new TransactionPrecisionItem(
                                TrustedFiscalModuleCanada.CreateTransactionItem(
                                    position: subItem, 
                                    document, clientConfigurationCanada, isSubItem: true, hasDiscounts: false, taxIndicator: transactionItem.TaxIndicator)));
                    }
                }
                if (hasDiscounts)
                {
                    // Each discount becomes a one-unit sub item with the negated discount value,
                    // so 2.00 off gives -2.00.
                    foreach (Discount discount in item.Discounts)
                    {
                        var syntheticSubItemPosition = new DocumentPositionSubItem
                        {
                            ItemCaption = discount.Caption,
                            Quantity = 1,
                            NetValue = discount.DiscountValue * -1
                        };
                        transactionItemPrecisionItems.Add(
                            new TransactionPrecisionItem(
                                TrustedFiscalModuleCanada.CreateTransactionItem(
                                    position: syntheticSubItemPosition, 
                                    document, clientConfigurationCanada, isSubItem: true, hasDiscounts: false, taxIndicator: transactionItem.TaxIndicator)));
                    }
                }
                // An empty list is not attached, so items without sub items or discounts keep
                // PrecisionItems null.
                if (transactionItemPrecisionItems.Count > 0)
                {
                    transactionItem.PrecisionItems = transactionItemPrecisionItems;
                }

                transactionItems.Add(transactionItem);
            }

            // A document without items still sends one zero-valued "SOB" line with tax indicator
            // "NON".
            if (transactionItems.Count == 0)
            {
                transactionItems.Add(
                    new TransactionItem
                    {
                        UnitPrice = 0.00M.ToQuebecDecimalString(9, 2),
                        ActivitySubsector = "SOB",
                        Description = "SOB", 
                        Quantity = 0.00M.ToQuebecDecimalString(5, 2),
                        TaxIndicator = "NON",
                        TotalPrice = 0.00M.ToQuebecDecimalString(9, 2)
                    }
                );
            }

            return transactionItems;
        }

        /// <summary>
        /// Letters are joined in a fixed order: "F" for a non-zero first rate, "P" for a non-zero
        /// second rate, and "S" for a non-zero additional tax. For example, first and second rates
        /// with no additional tax give "FP", and no rate at all gives "NON".
        /// </summary>
        private static string ComposeTaxIndicator(DocumentPositionVatPosition vatPosition)
        {
            string groupIndicatorA = vatPosition.VatPercent != 0.00M ? "F" : string.Empty;
            string groupIndicatorB = vatPosition.VatPercent2.HasValue && vatPosition.VatPercent2.Value != 0.00M ? "P" : string.Empty;
            string groupIndicatorC = vatPosition.AdditionalTax?.TaxPercent != null && vatPosition.AdditionalTax.TaxPercent.Value != 0.00M ? "S" : string.Empty;

            string indicator = $"{groupIndicatorA}{groupIndicatorB}{groupIndicatorC}";
            if (string.IsNullOrWhiteSpace(indicator))
            {
                indicator = "NON";
            }

            return indicator;
        }

        private static List<TransactionReference> CreateReferences(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            List<TransactionReference> transactionReferences = null;

            // Null when the document has no reference. The amount is the current document's net
            // total; the date and number come from the reference, and the number is converted to
            // ASCII without a length limit.
            if (document.DocumentReference != null)
            {
                transactionReferences = new List<TransactionReference>
                {
                    new TransactionReference
                    {
                        AmountBeforeTaxation = document.GetTotalNetAmount().ToQuebecDecimalString(9, 2),
                        TransactionDate = document.DocumentReference.DocumentBookDate.DateTime.ToQuebecFormattedDateTime(),
                        TransactionNr = document.DocumentReference.DocumentNumber.ToAsciiString(maxLength: -1)
                    }
                };
            }

            return transactionReferences;
        }

        private static TransactionRegisteredTaxIdentifiers CreateRegisteredTaxIds(ClientConfigurationCanada clientConfigurationCanada)
        {
            TransactionRegisteredTaxIdentifiers transactionRegisteredTaxIdentifiers = null;

            // A null configuration gives no tax identifiers, which also leaves them out of the
            // signed data.
            if (clientConfigurationCanada != null)
            {
                transactionRegisteredTaxIdentifiers = new TransactionRegisteredTaxIdentifiers
                {
                    GstId = clientConfigurationCanada.GstNumberUser,
                    QstId = clientConfigurationCanada.QstNumberUser
                };
            }

            return transactionRegisteredTaxIdentifiers;
        }

        private static TransactionSalesRecordingSystem CreateSalesRecordingSystem(FiscalClient fiscalClient, ClientConfigurationCanada clientConfigurationCanada)
        {
            // Defaults when unset: the version id is sixteen zeros, the version is "N/A" and the
            // parent version is "0".
            string verId = !string.IsNullOrEmpty(clientConfigurationCanada?.ApplicationVersionId) ? clientConfigurationCanada.ApplicationVersionId : "0000000000000000";
            string version = !string.IsNullOrEmpty(fiscalClient?.CashRegister?.Software?.Version) ? fiscalClient.CashRegister.Software.Version : "N/A";
            string parentVersion = !string.IsNullOrEmpty(clientConfigurationCanada?.ApplicationVersionPrevious) ? clientConfigurationCanada.ApplicationVersionPrevious : "0";

            TransactionSalesRecordingSystem transactionSalesRecordingSystem = new TransactionSalesRecordingSystem
            {
                CertificationCode = clientConfigurationCanada.CertificationCode,
                NameId = clientConfigurationCanada.SrsId,
                ParentVersion = parentVersion,
                PartnerId = clientConfigurationCanada.RqPartnerId,
                Version = version,
                VersionId = verId
            };

            return transactionSalesRecordingSystem;
        }

        private static TransactionSrsSignatures CreateSrsSignatures(Transaction transaction, string previousSignature, X509Certificate2 sevCertificate)
        {
            // The string to sign is built from fields already set on the transaction. It is signed
            // with the SEV certificate by UtilesECDSA.GetSignature and Base64-encoded. The
            // signature date is the local time at signing, not the transaction date.
            string serializedContent = TrustedFiscalModuleCanada.GetDataForSignature(transaction, previousSignature);
            byte[] signature = UtilesECDSA.GetSignature(serializedContent, sevCertificate);
            string sigString = Convert.ToBase64String(signature);
            string signatureDate = UtilesFormatterDonnees.GetDateHeureFormatté(DateTime.Now);

            TransactionSrsSignatures transactionSrsSignatures = new TransactionSrsSignatures
            {
                PreviousSignature = previousSignature,
                Signature = sigString,
                SignatureDate = signatureDate
            };

            return transactionSrsSignatures;
        }

        private static string  GetDataForSignature(Transaction transaction, string previousSignature)
        {
            // Plain concatenation without separators, in this fixed order; null parts add nothing.
            // Changing the order, the covered fields or their formatting changes the signed
            // string, so signatures made before and after such a change would be computed over
            // different data.
            string serializedContent = 
                transaction.Id +
                transaction.TransactionDate +
                transaction.Amount?.PaidGst +
                transaction.Amount?.PaidQst +
                transaction.Amount?.AfterTaxation +
                transaction.RegisteredTaxIds?.GstId +
                transaction.RegisteredTaxIds?.QstId +
                transaction.PrintMode +
                transaction.Mode +
                previousSignature; // Already in base64

            return serializedContent;
        }

        // Helper functions 

        /// <summary>
        /// Remove conforming but unaccepted characters, then apply the padding and trimming necessary according to placeholder.
        /// </summary>
        /// <param name="inputStr">The string on which to perform a canadian ASCII transformation.</param>
        /// <param name="length">The maximum output length or -1 for infinite.</param>
        /// <param name="placeholder">An ASCII replacement for a null/empty input string.</param>
        private static string RqString(string inputStr, int length, string placeholder = null)
        {
            // Null or empty input returns the placeholder, which is null when none is given.
            if (string.IsNullOrEmpty(inputStr))
            {
                return placeholder; // Or null for the validation to catch it as absolutely required
            }

            return inputStr.ToAsciiString(
                maxLength: length
            );
        }

        /// <summary>
        /// An overlong input will raise an exception rather than being trimmed.
        /// </summary>
        /// <param name="input">The number to format.</param>
        /// <param name="length">The maximum output string length.</param>
        /// <param name="padZeros">Whether to left pad zeros. Defaults to true.</param>
        private static string RqNumber(int? input, int length, bool padZeros = true)
        {
            // Null counts as 0, which gives "000" for length 3. For example, 7 gives "007", 1000
            // with length 3 throws ArgumentException, and padZeros false returns "7" unpadded. For
            // a negative number, the minus sign counts toward the length.
            int number = input ?? 0;

            string noZero = number.ToString();

            if (noZero.Length > length)
            {
                throw new ArgumentException($"Input '{number}' exceeds max length {length}.");
            }

            if (!padZeros)
            {
                return noZero;
            }

            return noZero.PadLeft(length, '0');
        }
    }
}
