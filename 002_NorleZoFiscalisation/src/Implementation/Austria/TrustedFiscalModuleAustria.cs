/*
 * Turns cash documents into signed, chained DEP receipt lines and runs the FinanzOnline calls for
 * the cash register and its certificate. The constructor takes the first configured sign device
 * and builds it, and sets up a file-based DEP store. InitializeClient needs an empty DEP and
 * writes the start receipt, and StoreDocument needs a non-empty DEP. Both go through
 * _SignAndStore, which reads the last stored line and its running turnover under one lock, builds
 * and signs the next line and stores it. The client status comes from whether the DEP is empty and
 * from the sign device state. Each FinanzOnline method opens a new FonServiceClient in a using
 * block, and a successful certificate call records the certificate's activation date in the client
 * configuration and stores it at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Common.Security;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Austria.Dep;
using NorleZo.Fiscalisation.Implementation.Austria.FonService;
using NorleZo.Fiscalisation.Implementation.Austria.Model;
using NorleZo.Fiscalisation.Implementation.Austria.Signing;
using NorleZo.Fiscalisation.Implementation.Austria.Signing.ATrust;
using NorleZo.Fiscalisation.Implementation.Austria.Signing.PrimeSign;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    /// <summary>
    /// Austrian module (RKSV): every cash receipt is signed by the configured signature device
    /// into a chain (each receipt carries a hash of the previous one), carries the turnover
    /// counter encrypted with the cash register's AES key and is written to the DEP. The
    /// FinanzOnline registrations of cash register and certificate go through the vendor cloud.
    /// </summary>
    public partial class TrustedFiscalModuleAustria : TrustedFiscalModuleImplementationBase<ClientConfigurationAustria, AustrianFiscalisationRequiredAttribute, AustrianFiscalProperties>
    {
        /// <summary>
        /// Default separator in the unique cash register id; a separator that the DEP store has
        /// recorded for this store and terminal takes precedence.
        /// </summary>
        public const char UniqueCashRegisterCountrySeparator = '/';
        /// <summary>
        /// Flag on the first line of the chain, written only when InitializeClient calls
        /// _SignAndStore with startReceipt true.
        /// </summary>
        public const string StartReceiptFlag = "S";
        /// <summary>
        /// Flag on lines for DocumentType.NullReceipt; GetMonthReceipts selects lines by this
        /// value.
        /// </summary>
        public const string NullReceiptFlag = "N";

        /// <summary>
        /// Static, so one lock orders signing across every instance in the process. Reading the
        /// last line, numbering, chaining and storing run under it, so two receipts cannot get the
        /// same number or chain to the same predecessor.
        /// </summary>
        private static readonly object _signLock = new object();
        private readonly SignBase _signDevice;
        private readonly IDepStore _depStore;

        public TrustedFiscalModuleAustria(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null)
            : base(client, logger, nameof(TrustedFiscalModuleAustria), storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
            // Only the first sign device configuration is used; any others are ignored.
            var signDeviceConfiguration = ClientConfiguration.SignDeviceConfiguration?.FirstOrDefault();
            if (signDeviceConfiguration == null)
            {
                throw new InvalidOperationException("Sign device not configured.");
            }

            _signDevice = _CreateSignDevice(signDeviceConfiguration);
            // Receipt lines are kept under a "dep" folder in the client storage path.
            _depStore = new FileDepStore(uniqueClientId => Path.Combine(GetClientStoragePath(), "dep"));
        }

        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                var status = GetCountryUnspecificFiscalClientStatus();
                // Initialized means the DEP holds at least one line, which after InitializeClient
                // is the start receipt.
                status.State = _depStore.IsEmpty(Client.UniqueClientId) ? FiscalClientState.NotInitialized : FiscalClientState.Initialized;
                var signDeviceState = _signDevice.SignDeviceState;
                // Online and Alert come from the same device state, so exactly one of them is
                // true.
                status.Online = signDeviceState == SignDeviceState.Connected;
                status.Alert = signDeviceState != SignDeviceState.Connected;
                status.SecurityDeviceStates = new List<SecurityDeviceStateElement>
                {
                    new SecurityDeviceStateElement
                    {
                        // Falls back to the device class name when the device reports no serial.
                        SecurityDeviceIdentifier = _signDevice.Serial ?? _signDevice.GetType().Name,
                        State = signDeviceState == SignDeviceState.Connected ? SecurityDeviceState.Connected : signDeviceState == SignDeviceState.Disconnected ? SecurityDeviceState.NotConnected : SecurityDeviceState.Error
                    }
                };
                return status;
            }
        }

        /// <summary>
        /// Creates the AES key of the cash register (when none is configured) and the start
        /// receipt: a signed null receipt chained to the cash register id.
        /// </summary>
        public override FiscalResponse InitializeClient(Document startDocument)
        {
            if (startDocument == null)
            {
                throw new ArgumentNullException(nameof(startDocument));
            }

            // The start receipt must be the first line of the chain, so initializing a second time
            // is refused.
            if (!_depStore.IsEmpty(Client.UniqueClientId))
            {
                throw new InvalidOperationException("Client is already initialized (dep store contains receipts).");
            }

            // An existing key is kept. A new one is stored in the configuration before signing,
            // because _SignAndStore reads the key from there.
            if (string.IsNullOrEmpty(ClientConfiguration.AesKey))
            {
                ClientConfiguration.AesKey = RevenueEncryption.GenerateBase64Key();
                StoreConfiguration(ClientConfiguration);
            }

            return _SignAndStore(startDocument, true);
        }

        public override FiscalResponse CreateDocument(DocumentType documentType)
        {
            // No receipt is produced here; only an empty response is returned, as in
            // CancelDocument.
            return GetEmptyFiscalResponse();
        }

        public override FiscalResponse StoreDocument(Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // Document types that are not fiscal return an empty response and touch neither the
            // DEP nor the sign device.
            if (!CountryProperties.FiscalDocumentTypes.Contains(document.DocumentType))
            {
                return GetEmptyFiscalResponse();
            }

            // StoreDocument can only chain to an existing line, so InitializeClient must have run
            // first.
            if (_depStore.IsEmpty(Client.UniqueClientId))
            {
                throw new InvalidOperationException("Client is not initialized (no start receipt).");
            }

            return _SignAndStore(document, false);
        }

        public override FiscalResponse CancelDocument(Document document)
        {
            return GetEmptyFiscalResponse();
        }

        public override string GetUniqueCashRegisterId()
        {
            var separator = _depStore.GetCashRegisterCountrySeparator(Client.UniqueClientId, Client.StoreNumber, Client.TerminalNumber) ?? UniqueCashRegisterCountrySeparator;
            return GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber, separator);
        }

        protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            return AustrianValidation.ValidateDocument(document);
        }

        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            // Zero receipt number and empty strings everywhere except the cash register id.
            return FiscalResponseAustria.GetFiscalResponseAustria(0, "", null, 0, "", GetUniqueCashRegisterId(), "", "", "");
        }

        protected override TimeZoneInfo GetTimeZoneInfoForModule()
        {
            // _SignAndStore converts each document's book date into this zone before storing it.
            return TimeZoneInfo.FindSystemTimeZoneById("Europe/Vienna");
        }

        #region DEP

        /// <summary>
        /// The start receipt in compact form.
        /// </summary>
        public string GetStartReceipt()
        {
            // Null when the DEP holds no lines.
            return _depStore.ReadFirstReceiptLine(Client.UniqueClientId)?.ToCompactDepString();
        }

        /// <summary>
        /// The month receipts (the last null receipt of each month) booked in the range, compact.
        /// </summary>
        public List<string> GetMonthReceipts(DateTime? fromDate, DateTime? tillDate)
        {
            // Null bounds leave the range open. Null receipts are grouped by the year and month of
            // their book date, and the last one of each group is taken in the order the store
            // returns them. For example, null receipts on 3 Jan, 31 Jan and 28 Feb give two
            // strings, for 31 Jan and 28 Feb.
            return _depStore.GetReceiptLinesByDate(Client.UniqueClientId, fromDate ?? DateTime.MinValue, tillDate ?? DateTime.MaxValue)
                .Where(w => w.ReceiptFlag == NullReceiptFlag)
                .GroupBy(g => new { g.BookDate.Year, g.BookDate.Month })
                .Select(s => s.Last().ToCompactDepString())
                .ToList();
        }

        /// <summary>
        /// The DEP export (RKSV format) of the receipts booked in the range.
        /// </summary>
        public Dep.Dep ExportDep(DateTime fromDate, DateTime tillDate)
        {
            var certificate = _GetCertificate();
            // The certificate and its authorities are passed with null-conditional access, so the
            // export is built even without them.
            return new Dep.Dep(_depStore.GetReceiptLinesByDate(Client.UniqueClientId, fromDate, tillDate).ToArray(), certificate?.SignatureCertificate, certificate?.CertificateAuthorities);
        }

        /// <summary>
        /// The §131 BAO export of the documents booked in the range.
        /// </summary>
        public void ExportDep131(DateTime fromDate, DateTime tillDate, Stream outputStream)
        {
            FiscalStorageProvider.DocumentStorageProvider.ExportDep131(Client, fromDate, tillDate, outputStream);
        }

        #endregion

        #region FinanzOnline

        public List<SignatureDeviceActivated> GetSecurityCertificatesActivated(bool registerIfNot = false)
        {
            // No serial is passed, so the serial comes from the device certificate; the call
            // throws when there is none.
            var serial = _GetCertificateSerialHex(null);
            bool activated;
            using (var fonServiceClient = _GetFonServiceClient())
            {
                activated = fonServiceClient.GetSecurityCertificateActivated(serial, true).Activated;
                // Registration is tried only when FinanzOnline reports the certificate inactive
                // and the caller asked for it.
                if (!activated && registerIfNot)
                {
                    activated = _IsOk(fonServiceClient.RegisterSecurityCertificate(serial, _signDevice.CertificateType, _signDevice.GetCertificateAuthority(), DateTime.Now));
                }
            }

            // A date is recorded only when the serial is not yet in the configuration, so an
            // earlier activation date is kept.
            if (activated && !(ClientConfiguration.SignDeviceActivated?.ContainsKey(serial) ?? false))
            {
                _SetSignDeviceActivated(serial, DateTime.Now);
            }

            // Always a list with exactly one entry, for the device certificate.
            return new List<SignatureDeviceActivated> { new SignatureDeviceActivated(serial, activated) };
        }

        public bool RegisterSecurityCertificate(string certificateSerial = null)
        {
            var serial = _GetCertificateSerialHex(certificateSerial);
            using (var fonServiceClient = _GetFonServiceClient())
            {
                var registered = _IsOk(fonServiceClient.RegisterSecurityCertificate(serial, _signDevice.CertificateType, _signDevice.GetCertificateAuthority(), DateTime.Now));
                if (registered)
                {
                    _SetSignDeviceActivated(serial, DateTime.Now);
                }

                return registered;
            }
        }

        public bool RecommissioningSecurityCertificate(DateTime recommissionDate, string certificateSerial = null, bool useConfiguration = true)
        {
            // With useConfiguration false the given serial is used as it stands, without a lookup
            // on the device.
            var serial = useConfiguration ? _GetCertificateSerialHex(certificateSerial) : certificateSerial;
            using (var fonServiceClient = _GetFonServiceClient())
            {
                var recommissioned = _IsOk(fonServiceClient.RecommissioningSecurityCertificate(serial, recommissionDate, DateTime.Now));
                if (recommissioned)
                {
                    // The recorded activation date is the recommission date, not the current time.
                    _SetSignDeviceActivated(serial, recommissionDate);
                }

                return recommissioned;
            }
        }

        public bool UnregisterSecurityCertificate(SecurityCertificateDropoutReason reason, string certificateSerial = null, DateTime? fromDate = null)
        {
            // The hex serial is used as the configuration key.
            var serialHex = _GetCertificateSerialHex(certificateSerial);
            // The service takes a numeric serial. Without an argument it is parsed as a decimal
            // number from the device certificate; a given serial is parsed as hex, so "1A" becomes
            // 26.
            var serial = string.IsNullOrEmpty(certificateSerial) ? long.Parse(_GetCertificate().CertificateSerial) : Convert.ToInt64(certificateSerial, 16);
            using (var fonServiceClient = _GetFonServiceClient())
            {
                var unregistered = _IsOk(fonServiceClient.UnregisterSecurityCertificate(serial, reason, fromDate, DateTime.Now));
                if (unregistered)
                {
                    // A null date marks the certificate as no longer active while keeping its
                    // entry.
                    _SetSignDeviceActivated(serialHex, null);
                }

                return unregistered;
            }
        }

        public bool GetCashRegisterActivated(bool expectedResponse)
        {
            using (var fonServiceClient = _GetFonServiceClient())
            {
                return fonServiceClient.GetCashRegisterActivated(GetUniqueCashRegisterId(), expectedResponse).Activated;
            }
        }

        public bool RegisterCashRegister()
        {
            // Registration sends the AES key, so InitializeClient (or a configured key) must come
            // first.
            if (string.IsNullOrEmpty(ClientConfiguration.AesKey))
            {
                throw new InvalidOperationException("Client is not initialized (no AES key).");
            }

            using (var fonServiceClient = _GetFonServiceClient())
            {
                return _IsOk(fonServiceClient.RegisterCashRegister(GetUniqueCashRegisterId(), ClientConfiguration.AesKey, DateTime.Now));
            }
        }

        public bool RecommissioningCashRegister(DateTime recommissionDate)
        {
            using (var fonServiceClient = _GetFonServiceClient())
            {
                return _IsOk(fonServiceClient.RecommissioningCashRegister(GetUniqueCashRegisterId(), recommissionDate, DateTime.Now));
            }
        }

        public bool UnregisterCashRegister(CashRegisterDropoutReason reason, DateTime? fromDate = null)
        {
            using (var fonServiceClient = _GetFonServiceClient())
            {
                return _IsOk(fonServiceClient.UnregisterCashRegister(GetUniqueCashRegisterId(), reason, fromDate, DateTime.Now));
            }
        }

        /// <summary>
        /// Lets FinanzOnline check the last receipt of the DEP.
        /// </summary>
        public bool CheckLastDocumentValidatedOnFon()
        {
            // The stored turnover is discarded; only the line is needed.
            var lastLine = _depStore.ReadLastReceiptLine(Client.UniqueClientId, out _);
            if (lastLine == null)
            {
                throw new InvalidOperationException("Dep store contains no receipts.");
            }

            // The line is sent in the same compact form that GetStartReceipt and GetMonthReceipts
            // return.
            return CheckDocumentValidatedOnFon(lastLine.ToCompactDepString());
        }

        public bool CheckDocumentValidatedOnFon(string depDocument)
        {
            using (var fonServiceClient = _GetFonServiceClient())
            {
                return fonServiceClient.CheckDocumentValidation(depDocument).Activated;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Builds the next line from the last stored line: its number is the last one plus one, its
        /// chaining value is taken over the last line's compact string, and its encrypted turnover
        /// is the stored running total plus this document's gross. It then signs the line, marks it
        /// on device failure, stores it with the new total and returns the response with the
        /// machine-readable code.
        /// </summary>
        private FiscalResponse _SignAndStore(Document document, bool startReceipt)
        {
            // Null tax positions become an empty list, so every amount and the turnover increase
            // are 0.
            var taxPositions = document.GetTaxPositions(true, null, CountryProperties.NetValuePositionCalculation)?.ToList() ?? new List<DocumentTaxPosition>();
            var aesKey = RevenueEncryption.FromBase64Key(ClientConfiguration.AesKey);

            lock (_signLock)
            {
                var cashRegisterId = GetUniqueCashRegisterId();
                decimal turnover = 0;
                // For the start receipt nothing is read: turnover stays 0, the number becomes 1,
                // and the chaining value is taken over the cash register id.
                var lastLine = startReceipt ? null : _depStore.ReadLastReceiptLine(Client.UniqueClientId, out turnover);

                // The stored receipt number must parse as an int; for example, a last line "41"
                // gives 42.
                var receiptNumber = lastLine == null ? 1 : int.Parse(lastLine.ReceiptNumber) + 1;
                var receiptLine = new ReceiptLine
                {
                    CashRegisterId = cashRegisterId,
                    ReceiptNumber = receiptNumber.ToString(),
                    BookDate = TimeZoneInfo.ConvertTime(document.BookDate, GetTimeZoneInfoForModule()).DateTime,
                    AmountNormal = _GetAmount(taxPositions, 1),
                    AmountReduced1 = _GetAmount(taxPositions, 2),
                    AmountReduced2 = _GetAmount(taxPositions, 3),
                    AmountZero = _GetAmount(taxPositions, 4),
                    AmountSpecial = _GetAmount(taxPositions, 5, 6),
                    PreviousSignature = ReceiptLine.GetChainingValue(lastLine == null ? cashRegisterId : lastLine.ToCompactDepString()),
                    ReceiptFlag = startReceipt ? StartReceiptFlag : document.DocumentType == DocumentType.NullReceipt ? NullReceiptFlag : ""
                };

                // Training receipts neither add to the turnover nor encrypt it, so the running
                // total passed to the store stays as it was.
                if (document.IsTraining)
                {
                    receiptLine.EncryptedTurnover = ReceiptLine.TrainingTurnover;
                }
                else
                {
                    turnover += taxPositions.Sum(s => s.GrossAmount);
                    // The running total is encrypted in cents, rounded with decimal Math.Round
                    // (ties to even). For example, 100.00 plus 12.35 gives 11235, and 112.345
                    // gives 11234. The cash register id and the receipt number are encryption
                    // inputs, so a line cannot be renumbered afterwards.
                    receiptLine.EncryptedTurnover = RevenueEncryption.EncryptBase64((long)Math.Round(turnover * 100M), cashRegisterId, receiptLine.ReceiptNumber, aesKey);
                }

                string printMessage = "";
                try
                {
                    // A signing failure is logged and not rethrown, so the line is still stored
                    // and chained.
                    _signDevice.Sign(receiptLine);
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, "Signature device failed signing receipt '{ReceiptNumber}'.", receiptLine.ReceiptNumber);
                    // Only fields the device left null are filled: the device serial (or empty)
                    // and the A-Trust issuer string.
                    receiptLine.Certificate ??= _signDevice.Serial ?? "";
                    receiptLine.CertificateIssuer ??= SignBase.GetCertificateIssuerString(SecurityCertificateIssuer.ATrust);
                }

                // Any line whose signature is not valid, whether signing threw or not, gets the
                // failure marker and a message to print on the receipt.
                if (!receiptLine.SignatureValid)
                {
                    receiptLine.Signature = ReceiptLine.SignatureDeviceFailed;
                    printMessage = "Sicherheitseinrichtung ausgefallen";
                }

                // The new running total is stored with the line, and the next call reads it back
                // through ReadLastReceiptLine.
                _depStore.StoreReceiptLine(Client.UniqueClientId, receiptLine, turnover, receiptLine.ReceiptFlag);

                return FiscalResponseAustria.GetFiscalResponseAustria(receiptNumber, receiptLine.ReceiptNumber, taxPositions, 0, receiptLine.Signature, cashRegisterId, printMessage, "", receiptLine.ToMachineReadableCode());
            }
        }

        private static decimal _GetAmount(List<DocumentTaxPosition> taxPositions, params int[] vatIdentifications)
        {
            // Sums the gross amount of positions whose VatIdentification is any of the given ids;
            // no match gives 0.
            return taxPositions.Where(w => vatIdentifications.Contains(w.VatIdentification)).Sum(s => s.GrossAmount);
        }

        private SignBase _CreateSignDevice(SignDeviceConfiguration signDeviceConfiguration)
        {
            // A missing parameter yields null. Encrypted values are decrypted with the client's
            // parameter helper, and plain values pass through unchanged.
            string Parameter(string name)
            {
                var value = signDeviceConfiguration.SignDeviceParameter?.FirstOrDefault(f => f.ParameterName == name)?.ParameterValue;
                return PasswordEncryption.IsEncryptedPasswordString(value) ? PasswordEncryption.DecryptPasswordString(value, TrustedFiscalModule.GetParameterSecHelper(Client.UniqueClientId), "") : value;
            }

            // An unsupported driver throws here, which fails the constructor.
            switch (signDeviceConfiguration.SignDeviceDriver)
            {
                case SignDeviceDriver.ATrustHsm:
                    return new ATrustHsm(_logger, Parameter("username"), Parameter("password"), Parameter("testUrl"), CloudService?.ProxyConfiguration);
                case SignDeviceDriver.ATrustHsmLocal:
                    return new ATrustHsmLocal(_logger, Parameter("baseUrl"), Parameter("keyLabel"), Parameter("username"), Parameter("password"), CloudService?.ProxyConfiguration);
                case SignDeviceDriver.PrimeSignHsm:
                    return new PrimeSignHsm(_logger, Parameter("baseUrl"), Parameter("keyId"), Parameter("username"), Parameter("password"), CloudService?.ProxyConfiguration);
                default:
                    throw new NotImplementedException($"Sign device driver '{signDeviceConfiguration.SignDeviceDriver}' not implemented.");
            }
        }

        private string _GetCertificateSerialHex(string certificateSerial)
        {
            if (!string.IsNullOrEmpty(certificateSerial))
            {
                return certificateSerial;
            }

            // A given serial wins; otherwise the device certificate's hex serial is used, and the
            // call throws when no certificate is available.
            return _GetCertificate()?.CertificateSerialHex ?? throw new InvalidOperationException("Cannot get certificate from signature device.");
        }

        /// <summary>
        /// The signature device's certificate, read from the device when it has none yet.
        /// </summary>
        private Certificate _GetCertificate()
        {
            // The cached certificate is used first; only when it is null is the certificate read
            // from the device.
            return _signDevice.Certificate ?? _signDevice.GetCertificate(true);
        }

        private void _SetSignDeviceActivated(string certificateSerial, DateTime? activated)
        {
            // The dictionary is created on first use, an existing serial is overwritten, and the
            // configuration is stored after every change.
            ClientConfiguration.SignDeviceActivated ??= new Dictionary<string, DateTime?>();
            ClientConfiguration.SignDeviceActivated[certificateSerial] = activated;
            StoreConfiguration(ClientConfiguration);
        }

        private FonServiceClient _GetFonServiceClient()
        {
            // A new client is created for each call; every caller disposes it with a using block.
            var fonServiceClient = new FonServiceClient(Client.UniqueClientId, new CloudConnector(_logger, _logSource, CloudService?.ProxyConfiguration), CloudApiKey, CloudApiSecret, Client.TestClient);
            if (!fonServiceClient.AccessAllowed)
            {
                throw new InvalidOperationException("FinanzOnline access not allowed (no cloud credentials or FinanzOnline not activated for the client).");
            }

            return fonServiceClient;
        }

        private static bool _IsOk(Cloud.Implementation.Austria.ResultResponse response)
        {
            // Success means a non-null response with an empty message; any message counts as
            // failure.
            return response != null && string.IsNullOrEmpty(response.Message);
        }

        #endregion
    }
}
