// Stands in for Lithuania's security module (the i.EKA USB stick): answers the commands the Lithuanian module sends
// through SecurityModule/SmMethodCallProxy when it finds the stick, initializes a client (stick data, key pair and
// certificates, registration with i.EKA, the start Z report), signs receipts, non-fiscal documents and Z reports, and
// serves the management routes (parameters, reset, certificate update). Every answer is computed from the request and
// the stick's state; a command whose precondition fails is refused with the module's error code, as a stick would.
//
// Cryptography (RSA 2048, the key pair generated on the module's command; its certificate request goes to the cloud):
//   signature       RSA PKCS#1 v1.5 SHA-256 with the active key over the info block (DER, see _InfoBlock)
//   receipt codes   HMAC-SHA256 with the receipt symmetric key over the info block: bytes 0-7 hex = document code,
//                   bytes 8-13 hex = slip signature
//   symmetric keys  32 random bytes, RSA-OAEP-SHA256 encrypted for i.EKA (the i.EKA data signing certificate's key),
//                   signed with the active key
//   settings to i.EKA      DER (see _Settings), encrypted and signed the same way
//   settings from i.EKA    a settings cryptogram: RSA-OAEP-SHA256 under the security module certificate's key of
//                          DER SEQUENCE { UTF8String cashRegisterRegistrationNo, INTEGER offlineDuration (seconds),
//                          INTEGER offlineFiscalMaxQuantity, INTEGER offlineNonFiscalMaxQuantity,
//                          INTEGER offlineZMaxQuantity }, its signature RSA PKCS#1 v1.5 SHA-256 over the cryptogram by
//                          the key of the i.EKA data signing certificate; it registers the cash register on the stick
using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace LithuaniaSecurityModule;

internal sealed class SecurityModule
{
    // certificate slots (the module's CertificateTypeCode numbers)
    private const byte IekaSecurityModuleRoot = 1;
    private const byte IekaDataRoot = 2;
    private const byte IekaDataSign = 3;
    private const byte Partner = 4;
    private const byte SecurityModuleCertificate = 5;

    // document types as the module signs them
    private const uint Receipt = 0;
    private const uint ZReport = 1;
    private const uint NonFiscalDocument = 2;

    // parameter value types (the module's ParamTypeCode numbers)
    private const uint Uint = 1;
    private const uint Ulong = 2;
    private const uint String = 3;
    private const uint ByteArray = 4;

    private const uint FirmwareVersion = (2 << 16) | 30; // 2.30

    private readonly string _path;
    private readonly Dictionary<string, X509Certificate2> _certificates = new();
    private StickState _state;

    /// <summary>
    /// The request's timestamp: the host's wall clock in seconds since 1970, the stick's time.
    /// </summary>
    private uint _now;

    public SecurityModule(string path)
    {
        _path = path;
        _state = StickState.Load(path);
        _state.Save(path);
    }

    public string SerialNumber => _state.SerialNumber;

    /// <summary>
    /// The answer frame to one request frame.
    /// </summary>
    public byte[] Answer(byte[] frame)
    {
        var command = (Command)frame[3];
        _now = BitConverter.ToUInt32(frame, 5);
        var protocolError = ErrorCode.OK;
        byte[] answerData;
        string detail;
        try
        {
            if (Frame.Crc32(frame.AsSpan(0, frame.Length - 4)) != BitConverter.ToUInt32(frame, frame.Length - 4))
            {
                protocolError = ErrorCode.Crc;
                throw new Refusal(ErrorCode.Crc, "CRC of the request does not match");
            }

            var answer = new AnswerWriter().U32((uint)ErrorCode.OK);
            detail = _Handle(command, new Parameters(frame), answer, out var changed);
            answerData = answer.ToArray();
            if (changed)
            {
                _state.Save(_path);
            }
        }
        catch (Exception exception)
        {
            var code = exception is Refusal refusal ? refusal.Code : ErrorCode.InternalError;
            answerData = _Refused(command, frame, code);
            detail = $"refused {code}: {exception.Message}";
        }

        Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {command} #{frame[4]}: {detail}");
        return Frame.Answer(frame[3], frame[4], answerData, _Status(), protocolError);
    }

    private string _Handle(Command command, Parameters parameters, AnswerWriter answer, out bool changed)
    {
        changed = true;
        switch (command)
        {
            case Command.GetStatus:
                parameters.U16();
                changed = false;
                answer.U32(_state.DaySalesAmount).U32(_state.DaySalesTaxAmount).U32(_state.DayPayoutAmount)
                    .U64(_state.GtSalesAmount).U64(_state.GtSalesTaxAmount).U64(_state.GtPayoutAmount).U32(_state.RegistrationNr)
                    .U32(_Available(_state.OfflineFiscalMaxQuantity, _state.IekaFiscalDocQuantity))
                    .U32(_Available(_state.OfflineNonFiscalMaxQuantity, _state.IekaNonFiscalDocQuantity))
                    .U32(_Available(_state.OfflineZMaxQuantity, _state.IekaZDocQuantity))
                    .U32(_state.CryptogramProvisionDate == 0 ? 0 : (uint)Math.Max(0L, (long)_state.CryptogramProvisionDate + _state.OfflineDuration - _now))
                    .U8(0);
                return _state.Registered ? "registered" : "not registered";

            case Command.SignDocument:
                return _SignDocument(parameters, answer);

            case Command.GenerateSmrsaKeyPair:
                return _GenerateKeyPair(parameters.Text(), answer);

            case Command.GenerateSymmetricKey:
            case Command.GetSymmetricKey:
            {
                var isOrder = parameters.U8() != 0;
                var key = isOrder ? _state.OrderKey : _state.ReceiptKey;
                if (command == Command.GenerateSymmetricKey)
                {
                    key = RandomNumberGenerator.GetBytes(32);
                }
                else if (key == null)
                {
                    throw new Refusal(ErrorCode.KeyNotGeneratedOrLoaded, "no symmetric key generated yet");
                }

                _EncryptedForIeka(key, answer);
                if (isOrder)
                {
                    _state.OrderKey = key;
                }
                else
                {
                    _state.ReceiptKey = key;
                }

                changed = command == Command.GenerateSymmetricKey;
                return (isOrder ? "order" : "receipt") + " key";
            }

            case Command.SetCertificate:
            {
                var slot = parameters.U8();
                return _SetCertificate(slot, Encoding.ASCII.GetString(parameters.Block()));
            }

            case Command.ActivateSmCertificate:
                parameters.U8();
                return _ActivateCertificate();

            case Command.GetSettings:
                parameters.U8();
                changed = false;
                answer.U32(_state.RegistrationNr).Text(_state.IdentificationNr).U64(_state.OwnerVatId).Text(_state.SerialNumber)
                    .Text(_state.CashRegisterRegistrationNo).U32(_state.IekaHardwareVersionId);
                return $"identification {_state.IdentificationNr}, cash register {_state.CashRegisterRegistrationNo}";

            case Command.GetParam:
            {
                changed = false;
                var id = parameters.U32();
                var (type, value) = _Param(id);
                answer.U32(type);
                switch (value)
                {
                    case uint number:
                        answer.U32(number);
                        break;
                    case ulong number:
                        answer.U64(number);
                        break;
                    case string text:
                        answer.Text(text);
                        break;
                    default:
                        answer.Block((byte[])value);
                        break;
                }

                return $"param {id} = {(value is byte[] bytes ? Convert.ToHexString(bytes) : value)}";
            }

            case Command.GetCertificate:
            {
                changed = false;
                var slot = parameters.U8();
                if (slot is < IekaSecurityModuleRoot or > SecurityModuleCertificate)
                {
                    throw new Refusal(ErrorCode.CertInvalidType, $"no certificate slot {slot}");
                }

                if (!_state.Certificates.TryGetValue(slot, out var pem))
                {
                    throw new Refusal(ErrorCode.CertNotAvailable, $"certificate slot {slot} is empty");
                }

                answer.Text(pem);
                return $"certificate {slot}";
            }

            case Command.GetSettingsCrypto:
                changed = false;
                if (parameters.U32() != 1)
                {
                    throw new Refusal(ErrorCode.BadParameter, "only DER is supported");
                }

                _EncryptedForIeka(_Settings(), answer);
                return "settings";

            case Command.SetSettingsCrypto:
                return _SetSettingsCryptogram(parameters, answer);

            case Command.GetSerialNo:
                changed = false;
                answer.Text(_state.SerialNumber);
                return _state.SerialNumber;

            case Command.SetSecurityModuleRegistrationNo:
                _state.RegistrationNr = parameters.U32();
                return $"registration {_state.RegistrationNr}";

            case Command.SetSecurityModuleIdentificationNo:
            {
                var identification = parameters.Text();
                if (_state.IdentificationNr != "N/A")
                {
                    throw new Refusal(ErrorCode.ParamReadOnly, $"identification number already {_state.IdentificationNr}");
                }

                if (!uint.TryParse(identification, out _))
                {
                    throw new Refusal(ErrorCode.InvalidParamValue, $"identification number {identification} is not a number");
                }

                _state.IdentificationNr = identification;
                return $"identification {identification}";
            }

            case Command.SetOwnerCode:
                _state.OwnerCode = parameters.U64();
                return $"owner code {_state.OwnerCode}";

            case Command.SetTaxPayersId:
                _state.OwnerVatId = parameters.U64();
                return $"VAT id {_state.OwnerVatId}";

            case Command.SetCashRegisterRegistrationNo:
                _state.CashRegisterRegistrationNo = _NotEmpty(parameters.Text());
                return $"cash register {_state.CashRegisterRegistrationNo}";

            case Command.SetCashRegisterRegistrationId:
                _state.CashRegisterRegistrationId = _NotEmpty(parameters.Text());
                return $"cash register id {_state.CashRegisterRegistrationId}";

            case Command.SetSecurityModuleIekaFirmwareVersionId:
                _state.IekaSoftVersionId = parameters.U32();
                return $"i.EKA software version id {_state.IekaSoftVersionId}";

            case Command.SetSecurityModuleIekaHardwareVersionId:
                _state.IekaHardwareVersionId = parameters.U32();
                return $"i.EKA hardware version id {_state.IekaHardwareVersionId}";

            case Command.GetSecurityModuleIekaHardwareVersionId:
                changed = false;
                answer.U32(_state.IekaHardwareVersionId);
                return $"i.EKA hardware version id {_state.IekaHardwareVersionId}";

            case Command.GetCustomMemory:
                changed = false;
                if (parameters.U32() != 1)
                {
                    throw new Refusal(ErrorCode.BadParameter, "only custom memory segment 1 exists");
                }

                answer.Block(Encoding.ASCII.GetBytes(_state.CustomMemory));
                return "custom memory";

            case Command.SetInitParam:
                if (parameters.U32() != 1)
                {
                    throw new Refusal(ErrorCode.BadParameter, "only init parameter 1 (delete all) exists");
                }

                _state = _state.Blank();
                return "deleted all";

            default:
                throw new Refusal(ErrorCode.UnknownCommand, $"command 0x{(byte)command:x2} is not known");
        }
    }

    /// <summary>
    /// Checks the document against the stick's counters, signs it and counts it.
    /// </summary>
    private string _SignDocument(Parameters parameters, AnswerWriter answer)
    {
        var cashRegisterNr = parameters.Text();
        var ownerVatId = parameters.U64();
        var identificationNr = parameters.U32();
        var generalDocNr = parameters.U32();
        var type = parameters.U32();
        var dateTime = parameters.U32();
        var hash = parameters.Block();
        var docNr = parameters.U32();
        var positive = parameters.U32();
        var vatPositive = parameters.U32();
        var negative = parameters.U32();

        using var key = _SigningKey();
        if (_state.ActiveCertificate == null)
        {
            throw new Refusal(ErrorCode.SmNotActive, "no security module certificate activated");
        }

        if (!_state.Registered)
        {
            throw new Refusal(ErrorCode.InvalidCashRegStatus, "cash register not registered (no settings cryptogram of i.EKA)");
        }

        if (cashRegisterNr != _state.CashRegisterRegistrationNo)
        {
            throw new Refusal(ErrorCode.InvalidCashRegNr, $"cash register {cashRegisterNr}, stick has {_state.CashRegisterRegistrationNo}");
        }

        if (ownerVatId != _state.OwnerVatId)
        {
            throw new Refusal(ErrorCode.InvalidVatId, $"VAT id {ownerVatId}, stick has {_state.OwnerVatId}");
        }

        if (!uint.TryParse(_state.IdentificationNr, out var ownIdentificationNr) || identificationNr != ownIdentificationNr)
        {
            throw new Refusal(ErrorCode.InvalidParamValue, $"identification number {identificationNr}, stick has {_state.IdentificationNr}");
        }

        var (last, wrongNumber) = type switch
        {
            Receipt => (_state.Fiscal, ErrorCode.InvalidFiscalDocNr),
            ZReport => (_state.Z, ErrorCode.InvalidZDocNr),
            NonFiscalDocument => (_state.NonFiscal, ErrorCode.InvalidNonFiscalDocNr),
            _ => throw new Refusal(ErrorCode.InvalidDocType, $"document type {type}")
        };
        if (type != ZReport && _state.Z.DocNr == 0)
        {
            throw new Refusal(ErrorCode.FirstMustBeZ, "no Z report opened a fiscal day yet");
        }

        if (generalDocNr != _state.GeneralDocNr + 1)
        {
            throw new Refusal(ErrorCode.InvalidGeneralDocNr, $"general number {generalDocNr}, next is {_state.GeneralDocNr + 1}");
        }

        if (docNr != last.DocNr + 1)
        {
            throw new Refusal(wrongNumber, $"number {docNr}, next is {last.DocNr + 1}");
        }

        if (dateTime < _state.LastDocDateTime)
        {
            throw new Refusal(ErrorCode.InvalidDocTime, $"document time {dateTime} before the last document's {_state.LastDocDateTime}");
        }

        if (hash.Length != 32)
        {
            throw new Refusal(ErrorCode.BadParameter, $"hash of {hash.Length} bytes");
        }

        if (type == ZReport && (positive != (uint)_state.GtSalesAmount || vatPositive != (uint)_state.GtSalesTaxAmount))
        {
            throw new Refusal(ErrorCode.InvalidParamValue, $"Z report totals {positive}/{vatPositive}, stick has {_state.GtSalesAmount}/{_state.GtSalesTaxAmount}");
        }

        var (offline, offlineMax) = type switch
        {
            Receipt => (_state.IekaFiscalDocQuantity, _state.OfflineFiscalMaxQuantity),
            ZReport => (_state.IekaZDocQuantity, _state.OfflineZMaxQuantity),
            _ => (_state.IekaNonFiscalDocQuantity, _state.OfflineNonFiscalMaxQuantity)
        };
        if (offlineMax > 0 && offline >= offlineMax)
        {
            throw new Refusal(ErrorCode.OfflineDocLimit, $"{offline} documents not confirmed by i.EKA (limit {offlineMax})");
        }

        if (type == Receipt && _state.ReceiptKey == null)
        {
            throw new Refusal(ErrorCode.KeyNotGeneratedOrLoaded, "no receipt symmetric key");
        }

        var entry = new JournalEntry
        {
            GeneralDocNr = generalDocNr, DocumentType = type, DocNr = docNr, DateTime = dateTime, PositiveAmount = positive, VatPositiveAmount = vatPositive,
            NegativeAmount = negative, Hash = hash, CertificateSerialNr = _Parsed(_state.ActiveCertificate).SerialNumber
        };
        entry.InfoBlock = _InfoBlock(entry, cashRegisterNr, ownerVatId, identificationNr, last.Hash);
        entry.Signature = key.SignData(entry.InfoBlock, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        if (type == Receipt)
        {
            var code = HMACSHA256.HashData(_state.ReceiptKey, entry.InfoBlock);
            entry.DocumentCode = Convert.ToHexString(code, 0, 8);
            entry.SlipSignature = Convert.ToHexString(code, 8, 6);
        }

        last.DocNr = docNr;
        last.GeneralDocNr = generalDocNr;
        last.DateTime = dateTime;
        last.Hash = hash;
        switch (type)
        {
            case Receipt:
                last.SalesAmount = positive;
                last.SalesTaxAmount = vatPositive;
                last.PayoutAmount = negative;
                _state.DaySalesAmount += positive;
                _state.DaySalesTaxAmount += vatPositive;
                _state.DayPayoutAmount += negative;
                _state.GtSalesAmount += positive;
                _state.GtSalesTaxAmount += vatPositive;
                _state.GtPayoutAmount += negative;
                _state.IekaFiscalDocQuantity++;
                break;
            case NonFiscalDocument:
                _state.IekaNonFiscalDocQuantity++;
                break;
            case ZReport:
                // the Z report closes the fiscal day: its totals move to the Z report, the day's counters restart
                last.SalesAmount = _state.DaySalesAmount;
                last.SalesTaxAmount = _state.DaySalesTaxAmount;
                last.PayoutAmount = _state.DayPayoutAmount;
                _state.DaySalesAmount = _state.DaySalesTaxAmount = _state.DayPayoutAmount = 0;
                _state.Fiscal.DocNr = 0;
                _state.NonFiscal.DocNr = 0;
                _state.IekaZDocQuantity++;
                break;
        }

        _state.GeneralDocNr = generalDocNr;
        _state.LastDocDateTime = dateTime;

        answer.Text(entry.CertificateSerialNr).Block(entry.Signature).Block(entry.InfoBlock);
        if (type == Receipt)
        {
            answer.Text(entry.SlipSignature).Text(entry.DocumentCode);
        }

        return $"signed type {type} number {docNr} (general {generalDocNr})";
    }

    /// <summary>
    /// A new key pair (kept as pending until its certificate is activated) and its certificate request (DER) for the
    /// subject the module names ("C=..,ST=..,L=..,O=..,CN=..").
    /// </summary>
    private string _GenerateKeyPair(string subject, AnswerWriter answer)
    {
        var name = new X500DistinguishedNameBuilder();
        try
        {
            foreach (var part in subject.Split(','))
            {
                var separator = part.IndexOf('=');
                var value = separator > 0 ? part[(separator + 1)..].Trim() : throw new FormatException(part);
                switch (part[..separator].Trim())
                {
                    case "C":
                        name.AddCountryOrRegion(value);
                        break;
                    case "ST":
                        name.AddStateOrProvinceName(value);
                        break;
                    case "L":
                        name.AddLocalityName(value);
                        break;
                    case "O":
                        name.AddOrganizationName(value);
                        break;
                    case "CN":
                        name.AddCommonName(value);
                        break;
                    default:
                        throw new FormatException(part);
                }
            }
        }
        catch (Exception exception) when (exception is FormatException or ArgumentException)
        {
            throw new Refusal(ErrorCode.CsrFailed, $"subject {subject}: {exception.Message}");
        }

        using var key = RSA.Create(2048);
        answer.Block(new CertificateRequest(name.Build(), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSigningRequest());
        _state.PendingKey = key.ExportPkcs8PrivateKey();
        return $"key pair for {subject}";
    }

    /// <summary>
    /// Stores a certificate in its slot: it must be valid now and chain to the stick's i.EKA root of its kind; the
    /// security module certificate must certify the stick's own key.
    /// </summary>
    private string _SetCertificate(byte slot, string pem)
    {
        if (slot is < IekaSecurityModuleRoot or > SecurityModuleCertificate)
        {
            throw new Refusal(ErrorCode.CertInvalidType, $"no certificate slot {slot}");
        }

        X509Certificate2 certificate;
        try
        {
            certificate = X509Certificate2.CreateFromPem(pem);
        }
        catch (CryptographicException exception)
        {
            throw new Refusal(ErrorCode.CertInvalidBody, exception.Message);
        }

        if (DateTime.UtcNow < certificate.NotBefore.ToUniversalTime() || DateTime.UtcNow > certificate.NotAfter.ToUniversalTime())
        {
            throw new Refusal(ErrorCode.CertInvalidTime, $"valid {certificate.NotBefore:u} to {certificate.NotAfter:u}");
        }

        var (root, intermediate) = slot switch
        {
            IekaDataSign => (_Certificate(IekaDataRoot, ErrorCode.CertVmiNotAvailable), null),
            Partner => (_Certificate(IekaSecurityModuleRoot, ErrorCode.CertVmiNotAvailable), null),
            SecurityModuleCertificate => (_Certificate(IekaSecurityModuleRoot, ErrorCode.CertVmiNotAvailable), _Certificate(Partner, ErrorCode.CertVmiNotAvailable)),
            _ => (certificate, null)
        };
        using (var chain = new X509Chain())
        {
            chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
            chain.ChainPolicy.CustomTrustStore.Add(root);
            if (intermediate != null)
            {
                chain.ChainPolicy.ExtraStore.Add(intermediate);
            }

            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            if (!chain.Build(certificate))
            {
                throw new Refusal(ErrorCode.CertNotTrusted, string.Join("; ", chain.ChainStatus.Select(s => s.StatusInformation.Trim())));
            }
        }

        if (slot == SecurityModuleCertificate)
        {
            if (_state.ActiveKey == null && _state.PendingKey == null)
            {
                throw new Refusal(ErrorCode.KeySmNotExists, "no key pair generated");
            }

            if (_KeyOf(certificate) == null)
            {
                throw new Refusal(ErrorCode.CertPubKeyDoNotMatch, "the certificate is not for the stick's key");
            }
        }

        _state.Certificates[slot] = pem;
        return $"certificate {slot}: {certificate.Subject}";
    }

    /// <summary>
    /// The stick signs under the security module certificate from now on (with the key it certifies); not while the
    /// fiscal day has documents. A new key is not yet known to i.EKA: the cash register waits for its next settings
    /// cryptogram.
    /// </summary>
    private string _ActivateCertificate()
    {
        var pem = _state.Certificates.GetValueOrDefault(SecurityModuleCertificate) ?? throw new Refusal(ErrorCode.CertNotAvailable, "no security module certificate");
        var key = _KeyOf(_Parsed(pem)) ?? throw new Refusal(ErrorCode.CertPubKeyDoNotMatch, "the certificate is not for the stick's key");
        if (_state.Fiscal.DocNr > 0 || _state.NonFiscal.DocNr > 0)
        {
            throw new Refusal(ErrorCode.KeyChangeAndZConflict, "documents since the last Z report");
        }

        if (_state.ActiveKey == null || !key.AsSpan().SequenceEqual(_state.ActiveKey))
        {
            _state.ActiveKey = key;
            _state.PendingKey = null;
            _state.Registered = false;
        }

        _state.ActiveCertificate = pem;
        return "security module certificate activated";
    }

    /// <summary>
    /// Applies i.EKA's settings cryptogram: signed by i.EKA's data signing key, for this stick's key and cash register.
    /// </summary>
    private string _SetSettingsCryptogram(Parameters parameters, AnswerWriter answer)
    {
        var format = parameters.U32();
        var cryptogram = parameters.Block();
        var signature = parameters.Block();
        if (format != 1)
        {
            throw new Refusal(ErrorCode.BadParameter, "only DER is supported");
        }

        using var dataSign = _Certificate(IekaDataSign, ErrorCode.CertVmiNotAvailable).GetRSAPublicKey();
        if (!dataSign.VerifyData(cryptogram, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
        {
            throw new Refusal(ErrorCode.HashVerifyFailed, "the cryptogram's signature is not i.EKA's");
        }

        using var key = _SigningKey();
        byte[] settings;
        try
        {
            settings = key.Decrypt(cryptogram, RSAEncryptionPadding.OaepSHA256);
        }
        catch (CryptographicException exception)
        {
            throw new Refusal(ErrorCode.DecryptFailed, exception.Message);
        }

        string cashRegisterNo;
        uint duration, fiscalMax, nonFiscalMax, zMax;
        try
        {
            var reader = new AsnReader(settings, AsnEncodingRules.DER).ReadSequence();
            cashRegisterNo = reader.ReadCharacterString(UniversalTagNumber.UTF8String);
            duration = _ReadUint(reader);
            fiscalMax = _ReadUint(reader);
            nonFiscalMax = _ReadUint(reader);
            zMax = _ReadUint(reader);
        }
        catch (Exception exception) when (exception is AsnContentException or OverflowException)
        {
            throw new Refusal(ErrorCode.DerDecodeFail, exception.Message);
        }

        if (cashRegisterNo != _state.CashRegisterRegistrationNo)
        {
            throw new Refusal(ErrorCode.InvalidCashRegNr, $"cryptogram for cash register {cashRegisterNo}, stick has {_state.CashRegisterRegistrationNo}");
        }

        _state.Registered = true;
        _state.CryptogramProvisionDate = _now;
        _state.OfflineDuration = duration;
        _state.OfflineFiscalMaxQuantity = fiscalMax;
        _state.OfflineNonFiscalMaxQuantity = nonFiscalMax;
        _state.OfflineZMaxQuantity = zMax;
        _state.IekaFiscalDocQuantity = _state.IekaNonFiscalDocQuantity = _state.IekaZDocQuantity = 0;
        _state.IekaLastDocDate = _state.LastDocDateTime;
        answer.U8(1);
        return $"settings cryptogram for cash register {cashRegisterNo} applied";
    }

    /// <summary>
    /// A parameter's value type and value (the module's ParamIdCode numbers and EnumHelper types).
    /// </summary>
    private (uint Type, object Value) _Param(uint id) => id switch
    {
        1 => (String, _state.IdentificationNr),
        2 => (Uint, _state.RegistrationNr),
        3 => (Ulong, _state.OwnerVatId),
        4 => (String, _state.SerialNumber),
        5 => (String, _state.CashRegisterRegistrationNo),
        6 => (Uint, FirmwareVersion),
        7 => (Uint, _state.IekaSoftVersionId),
        8 => (Ulong, _state.OwnerCode),
        9 => (String, _state.CashRegisterRegistrationId),
        10 => (Uint, _state.IekaFiscalDocQuantity),
        11 => (Uint, _state.IekaNonFiscalDocQuantity),
        12 => (Uint, _state.IekaZDocQuantity),
        13 => (Uint, _state.IekaLastDocDate),
        14 => (Uint, _state.CryptogramProvisionDate),
        15 => (Uint, _state.OfflineDuration),
        16 => (Uint, _state.OfflineFiscalMaxQuantity),
        17 => (Uint, _state.OfflineZMaxQuantity),
        18 => (Uint, _state.OfflineNonFiscalMaxQuantity),
        19 => (Uint, _state.Fiscal.DocNr),
        20 => (Uint, _state.NonFiscal.DocNr),
        21 => (Uint, _state.Fiscal.PayoutAmount),
        22 => (Uint, _state.Fiscal.SalesAmount),
        23 => (Uint, _state.Fiscal.SalesTaxAmount),
        24 => (Uint, _state.Fiscal.DateTime),
        25 => (Uint, _state.Fiscal.DocNr),
        26 => (Uint, _state.Fiscal.GeneralDocNr),
        27 => (ByteArray, _state.Fiscal.Hash),
        28 => (Uint, _state.NonFiscal.DateTime),
        29 => (Uint, _state.NonFiscal.DocNr),
        30 => (Uint, _state.NonFiscal.GeneralDocNr),
        31 => (ByteArray, _state.NonFiscal.Hash),
        32 => (Ulong, _state.GtPayoutAmount),
        33 => (Ulong, _state.GtSalesTaxAmount),
        34 => (Ulong, _state.GtSalesAmount),
        35 => (Uint, _state.Z.PayoutAmount),
        36 => (Uint, _state.Z.SalesAmount),
        37 => (Uint, _state.Z.SalesTaxAmount),
        38 => (Uint, _state.Z.DateTime),
        39 => (Uint, _state.Z.DocNr),
        40 => (Uint, _state.Z.GeneralDocNr),
        41 => (ByteArray, _state.Z.Hash),
        42 => (Uint, _SystemParamsStatus()),
        43 => (Uint, _state.LastDocDateTime),
        44 => (Uint, _state.DayPayoutAmount),
        45 => (Uint, _state.DaySalesTaxAmount),
        46 => (Uint, _state.DaySalesAmount),
        _ => throw new Refusal(ErrorCode.UnknownParamId, $"no parameter {id}")
    };

    /// <summary>
    /// Bits: identification number set, registration number set, cash register set, certificate activated, registered.
    /// </summary>
    private uint _SystemParamsStatus() =>
        (_state.IdentificationNr != "N/A" ? 1u : 0) | (_state.RegistrationNr != 0 ? 2u : 0) | (_state.CashRegisterRegistrationNo != "" ? 4u : 0)
        | (_state.ActiveCertificate != null ? 8u : 0) | (_state.Registered ? 16u : 0);

    /// <summary>
    /// The answer data of a refused command: the error code and the command's fields empty (the module reads some
    /// answers' fields whatever the error).
    /// </summary>
    private byte[] _Refused(Command command, byte[] frame, ErrorCode code)
    {
        var answer = new AnswerWriter().U32((uint)code);
        switch (command)
        {
            case Command.GetStatus:
                answer.U32(0).U32(0).U32(0).U64(0).U64(0).U64(0).U32(0).U32(0).U32(0).U32(0).U32(0).U8(0);
                break;
            case Command.GetSettings:
                answer.U32(0).Text("").U64(0).Text("").Text("").U32(0);
                break;
            case Command.GetParam:
                uint type;
                try
                {
                    type = _Param(new Parameters(frame).U32()).Type;
                }
                catch (Refusal)
                {
                    type = Uint;
                }

                _ = type switch
                {
                    Uint => answer.U32(Uint).U32(0),
                    Ulong => answer.U32(Ulong).U64(0),
                    _ => answer.U32(type).Block(null)
                };
                break;
            case Command.GenerateSymmetricKey:
            case Command.GetSymmetricKey:
            case Command.GetSettingsCrypto:
                answer.Block(null).Block(null);
                break;
            case Command.SetSettingsCrypto:
                answer.U8(0);
                break;
            case Command.GetSecurityModuleIekaHardwareVersionId:
                answer.U32(0);
                break;
        }

        return answer.ToArray();
    }

    /// <summary>
    /// The status block every answer ends with: certificate status, general status, cash register status, document
    /// counters (all documents, the fiscal day's receipts and non-fiscal documents, Z reports).
    /// </summary>
    private byte[] _Status() => new AnswerWriter().U16(21).U16(_CertificateStatus()).U16(0).U8(_state.Registered ? (byte)1 : (byte)0)
        .U32(_state.GeneralDocNr).U32(_state.Fiscal.DocNr).U32(_state.NonFiscal.DocNr).U32(_state.Z.DocNr).ToArray();

    /// <summary>
    /// Three bits per certificate (expires within 30 days, exists, valid now) in the order security module root,
    /// partner, security module, data root, data signing; bit 15: the security module certificate is the activated one
    /// (it counts as valid only then).
    /// </summary>
    private ushort _CertificateStatus()
    {
        var active = _state.ActiveCertificate != null && _state.ActiveCertificate == _state.Certificates.GetValueOrDefault(SecurityModuleCertificate);
        var status = active ? 1 << 15 : 0;
        var bit = 0;
        foreach (var slot in new[] { IekaSecurityModuleRoot, Partner, SecurityModuleCertificate, IekaDataRoot, IekaDataSign })
        {
            if (_state.Certificates.TryGetValue(slot, out var pem))
            {
                var certificate = _Parsed(pem);
                var now = DateTime.UtcNow;
                status |= (certificate.NotAfter.ToUniversalTime() < now.AddDays(30) ? 1 : 0) << bit;
                status |= 1 << (bit + 1);
                status |= (now >= certificate.NotBefore.ToUniversalTime() && now <= certificate.NotAfter.ToUniversalTime() && (slot != SecurityModuleCertificate || active) ? 1 : 0) << (bit + 2);
            }

            bit += 3;
        }

        return (ushort)status;
    }

    /// <summary>
    /// The info block the signature covers (DER SEQUENCE): document type, general number, number, time (seconds),
    /// cash register registration number, owner VAT id, security module identification and registration numbers, the
    /// document's hash, the previous document's hash of its type, positive amount, VAT amount, negative amount.
    /// </summary>
    private byte[] _InfoBlock(JournalEntry entry, string cashRegisterNr, ulong ownerVatId, uint identificationNr, byte[] previousHash)
    {
        var writer = new AsnWriter(AsnEncodingRules.DER);
        using (writer.PushSequence())
        {
            writer.WriteInteger(entry.DocumentType);
            writer.WriteInteger(entry.GeneralDocNr);
            writer.WriteInteger(entry.DocNr);
            writer.WriteInteger(entry.DateTime);
            writer.WriteCharacterString(UniversalTagNumber.UTF8String, cashRegisterNr);
            writer.WriteInteger(ownerVatId);
            writer.WriteInteger(identificationNr);
            writer.WriteInteger(_state.RegistrationNr);
            writer.WriteOctetString(entry.Hash);
            writer.WriteOctetString(previousHash);
            writer.WriteInteger(entry.PositiveAmount);
            writer.WriteInteger(entry.VatPositiveAmount);
            writer.WriteInteger(entry.NegativeAmount);
        }

        return writer.Encode();
    }

    /// <summary>
    /// The stick's settings for i.EKA (DER SEQUENCE): identification number, registration number, serial number, cash
    /// register registration number and id, owner VAT id, owner code, i.EKA software and hardware version ids, fiscal
    /// day number, last general document number, last cryptogram's provision time.
    /// </summary>
    private byte[] _Settings()
    {
        var writer = new AsnWriter(AsnEncodingRules.DER);
        using (writer.PushSequence())
        {
            writer.WriteCharacterString(UniversalTagNumber.UTF8String, _state.IdentificationNr);
            writer.WriteInteger(_state.RegistrationNr);
            writer.WriteCharacterString(UniversalTagNumber.UTF8String, _state.SerialNumber);
            writer.WriteCharacterString(UniversalTagNumber.UTF8String, _state.CashRegisterRegistrationNo);
            writer.WriteCharacterString(UniversalTagNumber.UTF8String, _state.CashRegisterRegistrationId);
            writer.WriteInteger(_state.OwnerVatId);
            writer.WriteInteger(_state.OwnerCode);
            writer.WriteInteger(_state.IekaSoftVersionId);
            writer.WriteInteger(_state.IekaHardwareVersionId);
            writer.WriteInteger(_state.Z.DocNr);
            writer.WriteInteger(_state.GeneralDocNr);
            writer.WriteInteger(_state.CryptogramProvisionDate);
        }

        return writer.Encode();
    }

    /// <summary>
    /// Writes the value encrypted for i.EKA and the stick's signature over it.
    /// </summary>
    private void _EncryptedForIeka(byte[] value, AnswerWriter answer)
    {
        using var ieka = _Certificate(IekaDataSign, ErrorCode.CertVmiNotAvailable).GetRSAPublicKey();
        byte[] encrypted;
        try
        {
            encrypted = ieka.Encrypt(value, RSAEncryptionPadding.OaepSHA256);
        }
        catch (CryptographicException exception)
        {
            throw new Refusal(ErrorCode.EncryptFailed, exception.Message);
        }

        using var key = _SigningKey();
        answer.Block(encrypted).Block(key.SignData(encrypted, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
    }

    private RSA _SigningKey()
    {
        if (_state.ActiveKey == null)
        {
            throw new Refusal(ErrorCode.KeySmNotExists, "no activated key pair");
        }

        var key = RSA.Create();
        key.ImportPkcs8PrivateKey(_state.ActiveKey, out _);
        return key;
    }

    /// <summary>
    /// The stick's key (pending or active, PKCS#8) that the certificate certifies, or null.
    /// </summary>
    private byte[] _KeyOf(X509Certificate2 certificate)
    {
        using var publicKey = certificate.GetRSAPublicKey();
        var certified = publicKey?.ExportSubjectPublicKeyInfo();
        foreach (var candidate in new[] { _state.PendingKey, _state.ActiveKey })
        {
            if (candidate == null || certified == null)
            {
                continue;
            }

            using var key = RSA.Create();
            key.ImportPkcs8PrivateKey(candidate, out _);
            if (key.ExportSubjectPublicKeyInfo().AsSpan().SequenceEqual(certified))
            {
                return candidate;
            }
        }

        return null;
    }

    private X509Certificate2 _Certificate(byte slot, ErrorCode missing) =>
        _state.Certificates.TryGetValue(slot, out var pem) ? _Parsed(pem) : throw new Refusal(missing, $"certificate slot {slot} is empty");

    private X509Certificate2 _Parsed(string pem)
    {
        if (!_certificates.TryGetValue(pem, out var certificate))
        {
            certificate = X509Certificate2.CreateFromPem(pem);
            _certificates[pem] = certificate;
        }

        return certificate;
    }

    private static uint _Available(uint maximum, uint used) => maximum == 0 ? 0 : maximum - Math.Min(used, maximum);

    private static string _NotEmpty(string value) => string.IsNullOrEmpty(value) ? throw new Refusal(ErrorCode.InvalidParamValue, "empty value") : value;

    private static uint _ReadUint(AsnReader reader) =>
        reader.TryReadUInt32(out var value) ? value : throw new AsnContentException("INTEGER out of range");
}
