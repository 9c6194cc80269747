/*
 * Exposes a serial-connected security module stick as one typed method per device command, plus
 * helpers that turn raw parameter answers into .NET values. A static factory scans the serial
 * ports and opens each one that is not already claimed. It reads the stick's identification
 * parameter with a short timeout and keeps the stick that matches, or a blank one if asked. The
 * chosen port and identification number are recorded in two static dictionaries guarded by one
 * lock. Every command method builds its request parameters, stamps command code, index and length
 * through _PrepareRequest, and sends through _CallSmMethod with either a per-call or the instance
 * timeout. Dispose closes the connection and frees the port for later scans.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule
{
    /// <summary>
    /// Owns one open hardware connection per instance. It is created only through
    /// CreateSmMethodCallProxyForSecurityModule, which also records which port and identification
    /// number the instance holds in the shared static tables.
    /// </summary>
    internal class SmMethodCallProxy : IDisposable
    {
        /// <summary>
        /// Default wait for a device answer. The constructor uses it, and the factory restores it
        /// after probing. GenerateSmrsaKeyPair overrides it per call with 30000 ms.
        /// </summary>
        private const uint DEFAULT_RESPONSE_TIMEOUT_MS = 5000;
        /// <summary>
        /// Maps a claimed port name to the identification number it was claimed for. Its keys are
        /// removed from the factory's port scan, and its values are checked to reject or reuse an
        /// already claimed stick. It is shared by all instances and read or written only under
        /// _lockUsedPorts.
        /// </summary>
        private static readonly Dictionary<string, string> _usedPorts = new Dictionary<string, string>();
        /// <summary>
        /// Maps an identification number to the instance that claimed it, so the factory can return
        /// the same object when returnExistingIfAlreadyInUse is set. It is read only after
        /// _usedPorts confirms the id is still claimed. An entry left behind after Dispose is
        /// therefore never returned, and it is overwritten when the id is claimed again.
        /// </summary>
        private static readonly Dictionary<string, SmMethodCallProxy> _alreadyInUseDict = new Dictionary<string, SmMethodCallProxy>();

        /// <summary>
        /// Created and opened in the constructor and disposed in Dispose; every command goes
        /// through its Send method.
        /// </summary>
        private readonly SmHardwareCommunication _smHwCommunication;
        /// <summary>
        /// Not readonly, so the factory can shorten it to 500 ms while probing a port and then set
        /// it back.
        /// </summary>
        private uint _responseTimeoutMs;

        /// <summary>
        /// Opens the port at once. If Open throws, no instance exists, so the factory's catch sees
        /// a null proxy and has nothing to dispose.
        /// </summary>
        private SmMethodCallProxy(string portName, uint responseTimeoutMs = DEFAULT_RESPONSE_TIMEOUT_MS)
        {
            this._smHwCommunication = new SmHardwareCommunication(portName);
            this._smHwCommunication.Open();
            this._responseTimeoutMs = responseTimeoutMs;
        }

        /// <summary>
        /// Guards both static dictionaries. It is taken by the factory and by Dispose, and the
        /// factory disposes rejected probes while already holding it, which works because C# lock
        /// is reentrant on the same thread.
        /// </summary>
        static object _lockUsedPorts = new object();
        /// <summary>
        /// Returns a proxy for the stick whose identification number equals the argument, or null
        /// if no port yields one. With useNewAvailableStickIfNotFound, a stick reporting an empty
        /// or "N/A" identification number is accepted when no exact match exists. With
        /// returnExistingIfAlreadyInUse, an id that is already claimed returns the registered
        /// instance instead of throwing.
        /// </summary>
        internal static SmMethodCallProxy CreateSmMethodCallProxyForSecurityModule(string securityModuleIdentificationNr, bool useNewAvailableStickIfNotFound = false, bool returnExistingIfAlreadyInUse = false)
        {
            // Rejects null before any port is opened or any table is consulted.
            if (securityModuleIdentificationNr == null)
                throw new ArgumentNullException(nameof(securityModuleIdentificationNr));

            // The whole scan and the registration run under the lock, so two concurrent callers
            // cannot probe the same port or both claim one stick.
            lock (_lockUsedPorts)
			{
                // An id still present in _usedPorts belongs to a live proxy. It is either handed
                // back from _alreadyInUseDict or refused, and no port is probed in either case.
                if (_usedPorts.Values.Contains(securityModuleIdentificationNr))
                {
                    if (returnExistingIfAlreadyInUse)
                        return _alreadyInUseDict[securityModuleIdentificationNr];

                    throw new InvalidOperationException($"Securitystick '{securityModuleIdentificationNr}' is already in use.");
                }

                // Only ports not already claimed are probed, and Except also drops duplicate
                // names. Example: with COM1, COM3 and COM4 present and COM3 claimed, only COM1 and
                // COM4 are tried.
                List<string> availablePorts = System.IO.Ports.SerialPort.GetPortNames().Except(_usedPorts.Keys).ToList();

                SmMethodCallProxy matchingStick = null;
                foreach (string portName in availablePorts)
                {
                    // Declared inside the loop and still null if the constructor throws, so the
                    // catch disposes only a connection that was actually opened.
                    SmMethodCallProxy smMethodCallProxy = null;
                    try
                    {
                        smMethodCallProxy = new SmMethodCallProxy(portName, DEFAULT_RESPONSE_TIMEOUT_MS);
                        // A 500 ms probe timeout makes silent ports fail quickly. The kept proxy
                        // gets the default timeout back on the next line.
                        smMethodCallProxy._responseTimeoutMs = 500;
                        // An error answer makes GetParamValue throw CommunicationException. That,
                        // like any transport failure, lands in the catch below and the port is
                        // skipped.
                        string identificationNoFromStick = smMethodCallProxy.GetParamValue<string>(ParamIdCode.SmIdentificationNr);
                        smMethodCallProxy._responseTimeoutMs = DEFAULT_RESPONSE_TIMEOUT_MS;

                        if (identificationNoFromStick == securityModuleIdentificationNr)
                        {
                            // A blank stick may already be held as the fallback. An exact match
                            // replaces it, so the fallback is disposed before the scan stops.
                            if (matchingStick != null)
                                matchingStick.Dispose();

                            matchingStick = smMethodCallProxy;
                            break;
                        }

                        // Only the first blank stick becomes the fallback, and the loop keeps
                        // going so a later exact match can still win. Every other probed proxy is
                        // disposed at once, releasing its port.
                        if (useNewAvailableStickIfNotFound && matchingStick == null && (string.IsNullOrEmpty(identificationNoFromStick) || identificationNoFromStick.Equals("N/A")))
                            matchingStick = smMethodCallProxy;
                        else
                            smMethodCallProxy.Dispose();
                    }
                    catch (Exception)
                    {
                        // A port that cannot be opened or does not answer in time is closed and
                        // logged, and the scan moves on to the next port.
                        smMethodCallProxy?.Dispose();
                        Console.WriteLine($"Stick not found at port {portName}");
                    }
                }

                // A fallback blank stick is registered under the requested identification number
                // even though it reported none.
                if (matchingStick != null)
				{
                    // Add cannot meet a duplicate key here, because ports already in _usedPorts
                    // were excluded from the scan.
                    _usedPorts.Add(matchingStick._smHwCommunication.PortName, securityModuleIdentificationNr);
                    _alreadyInUseDict[securityModuleIdentificationNr] = matchingStick;
                }

                // Null means no port held a matching stick, or a blank one when the fallback was
                // allowed.
                return matchingStick;
            }
        }

        public string PortName
		{
			get { return _smHwCommunication.PortName; }
		}

		/// <summary>
		/// Closes the connection first and then, under the lock, removes the port from _usedPorts
		/// so a later scan can probe and claim it again. _alreadyInUseDict is left as is; see its
		/// field comment.
		/// </summary>
		public void Dispose()
        {
            // Captured before the connection is disposed, so the entry can still be found by port
            // name afterwards.
            var localPort = _smHwCommunication.PortName;
            this._smHwCommunication.Dispose();
			lock (_lockUsedPorts)
			{
                if (_usedPorts.ContainsKey(localPort))
                    _usedPorts.Remove(localPort);
			}
        }

        /// <summary>
        /// Sends a ushort parameter of 0 as the status request payload. Any error code in the
        /// answer is returned to the caller, not thrown.
        /// </summary>
        public SmResponse<GetStatusAnswerData> GetStatus(byte cmdIndex = 0)
        {
            UshortRequestParams requestParams = new UshortRequestParams { Value = 0 };
            SmRequest<UshortRequestParams> request = this._PrepareRequest(CommandCode.GetStatus, cmdIndex, requestParams);

            return this._CallSmMethod<UshortRequestParams, GetStatusAnswerData>(request);
        }

        /// <summary>
        /// Unlike most commands here, this one throws InvalidOperationException when there is no
        /// answer or the answer's error is not OK, so callers get only successful signatures.
        /// </summary>
        public SmResponse<SignDocumentAnswerData> SignDocument(SignDocumentRequestParams requestParams, byte cmdIndex = 0)
        {
            if (requestParams == null)
                throw new ArgumentNullException(nameof(requestParams));

            SmRequest<SignDocumentRequestParams> request = this._PrepareRequest(CommandCode.SignDocument, cmdIndex, requestParams);

            ConditionalParsing conditionalParsing = new ConditionalParsing();
            // The answer layout depends on the document type, so the request's DocumentType is
            // handed to the parser through ConditionalParsing.
            conditionalParsing[ConditionalParsingCode.DocumentType] = (DocumentTypeCode)requestParams.DocumentType;

            SmResponse<SignDocumentAnswerData> result = this._CallSmMethod<SignDocumentRequestParams, SignDocumentAnswerData>(request, conditionalParsing);
            if (result == null || result.AnswerData?.Error != LithuaniaSecurityModuleErrorCode.OK)
                throw new InvalidOperationException($"Could not sign document with the security module (error: {result?.AnswerData?.Error.ToString()}, error code {(int)(result?.AnswerData?.Error)})");

            return result;
        }

        public SmResponse<GetCountersAnswerData> GetCounters(byte cmdIndex = 0)
        {
            NoneRequestParams requestParams = new NoneRequestParams();
            SmRequest<NoneRequestParams> request = this._PrepareRequest(CommandCode.GetCounters, cmdIndex, requestParams);

            return this._CallSmMethod<NoneRequestParams, GetCountersAnswerData>(request);
        }

        /// <summary>
        /// Sends the certificate signing request parameters as a string and returns the raw bytes
        /// the stick answers with. Blank or whitespace input throws ArgumentNullException.
        /// </summary>
        public SmResponse<ByteArrayAnswerData> GenerateSmrsaKeyPair(string csrParamString, byte cmdIndex = 0)
        {
            if (String.IsNullOrWhiteSpace(csrParamString))
                throw new ArgumentNullException("Parameter 'csrParamString' representing Certificate Singing Request parameters cannot be null or empty");

            StringRequestParams requestParams = new StringRequestParams { Value = csrParamString };
            SmRequest<StringRequestParams> request = this._PrepareRequest(CommandCode.GenerateSmrsaKeyPair, cmdIndex, requestParams);

            // Key generation gets a 30000 ms timeout for this call only; the instance timeout is
            // unchanged.
            return this._CallSmMethod<StringRequestParams, ByteArrayAnswerData>(request, null, 30000);
        }

        /// <summary>
        /// The flag is sent as a single byte, 1 for true and 0 for false. GetSymmetricKey encodes
        /// it the same way.
        /// </summary>
        public SmResponse<EncryptedValueAndSignatureAnswerData> GenerateSymmetricKey(bool isOrder, byte cmdIndex = 0)
        {
            ByteRequestParams requestParams = new ByteRequestParams { Value = (byte)(isOrder ? 1 : 0) };
            SmRequest<ByteRequestParams> request = this._PrepareRequest(CommandCode.GenerateSymmetricKey, cmdIndex, requestParams);

            return this._CallSmMethod<ByteRequestParams, EncryptedValueAndSignatureAnswerData>(request);
        }

        /// <summary>
        /// Blank or whitespace certificate text is rejected. The certificate type travels as one
        /// byte next to the text.
        /// </summary>
        public SmResponse<SimpleAnswerData> SetCertificate(CertificateTypeCode certificateType, string certificate, byte cmdIndex = 0)
        {
            if (String.IsNullOrWhiteSpace(certificate))
                throw new ArgumentNullException("Parameter 'certificate' should contain certificate data in PEM format");

            SetCertificateRequestParams requestParams = new SetCertificateRequestParams { CertificateType = (byte)certificateType, Certificate = certificate };
            SmRequest<SetCertificateRequestParams> request = this._PrepareRequest(CommandCode.SetCertificate, cmdIndex, requestParams);

            return this._CallSmMethod<SetCertificateRequestParams, SimpleAnswerData>(request);
        }

        /// <summary>
        /// Sends a fixed byte payload of 0 with the activate command.
        /// </summary>
        public SmResponse<SimpleAnswerData> ActivateSmCertificate(byte cmdIndex = 0)
        {
            ByteRequestParams requestParams = new ByteRequestParams { Value = 0 };

            SmRequest<ByteRequestParams> request = this._PrepareRequest(CommandCode.ActivateSMCertificate, cmdIndex, requestParams);

            return this._CallSmMethod<ByteRequestParams, SimpleAnswerData>(request);
        }

        /// <summary>
        /// Also used by GetSmDocumentInfo, which reads the document counters from the StatusData of
        /// this answer.
        /// </summary>
        public SmResponse<GetSettingsAnswerData> GetSettings(byte cmdIndex = 0)
        {
            ByteRequestParams requestParams = new ByteRequestParams { Value = 0 };

            SmRequest<ByteRequestParams> request = this._PrepareRequest(CommandCode.GetSettings, cmdIndex, requestParams);

            return this._CallSmMethod<ByteRequestParams, GetSettingsAnswerData>(request);
        }

        public SmResponse<EncryptedValueAndSignatureAnswerData> GetSymmetricKey(bool isOrder, byte cmdIndex = 0)
        {
            ByteRequestParams requestParams = new ByteRequestParams { Value = (byte)(isOrder ? 1 : 0) };
            SmRequest<ByteRequestParams> request = this._PrepareRequest(CommandCode.GetSymmetricKey, cmdIndex, requestParams);

            return this._CallSmMethod<ByteRequestParams, EncryptedValueAndSignatureAnswerData>(request);
        }

        /// <summary>
        /// Serialises value by its runtime type, checks that type against the one EnumHelper maps
        /// to paramId, and sends the command. Example: a boxed int 5 matches none of the branches
        /// and throws at the else, while 5u becomes a 4-byte Uint value.
        /// </summary>
        public SmResponse<SimpleAnswerData> SetParam(ParamIdCode paramId, object value, byte cmdIndex = 0)
        {
            SetParamRequestParams requestParams = new SetParamRequestParams { ParamId = (uint)paramId };
            ParamTypeCode expectedParamType = EnumHelper.GetParamTypeForParamId(paramId);
            ParamTypeCode actualParamType;

            // Write cursor into the new buffer, advanced by ByteArrayHelper through ref, starting
            // at the first byte.
            uint byteIndex = 0;
            if (value is uint uintValue)
            {
                requestParams.Value = new byte[4];
                ByteArrayHelper.ToBytes(uintValue, false, requestParams.Value, ref byteIndex);
                actualParamType = ParamTypeCode.Uint;
            }
            else if (value is ulong ulongValue)
            {
                requestParams.Value = new byte[8];
                ByteArrayHelper.ToBytes(ulongValue, false, requestParams.Value, ref byteIndex);
                actualParamType = ParamTypeCode.Ulong;
            }
            else if (value is string stringValue)
            {
                // The buffer holds one byte per character, and ParamLength is set only for string
                // and byte[] values, which are variable length. The length is cast to ushort, so
                // it wraps above 65535.
                requestParams.Value = new byte[stringValue.Length];
                ByteArrayHelper.ToBytes(stringValue, false, requestParams.Value, ref byteIndex);
                requestParams.ParamLength = (ushort)stringValue.Length;
                actualParamType = ParamTypeCode.String;
            }
            else if (value is byte[] byteArrayValue)
            {
                // The caller's array is copied, not shared, so later changes to it do not alter
                // the request. Note that byte[] values are tagged Custom, so only ids mapped to
                // Custom accept them.
                requestParams.Value = new byte[byteArrayValue.Length];
                Array.Copy(byteArrayValue, 0, requestParams.Value, 0, byteArrayValue.Length);
                requestParams.ParamLength = (ushort)byteArrayValue.Length;
                actualParamType = ParamTypeCode.Custom;
            }
            else
            {
                throw new ArgumentException($"Passed 'value' object cannot be cast to any supported type: uint, ulong, string, byte[]");
            }

            // The type mismatch is caught here, before anything is sent to the stick.
            if (actualParamType != expectedParamType)
                throw new ArgumentException($"Type of passed security module parameter value is: '{Enum.GetName(typeof(ParamTypeCode), actualParamType)}' " +
                    $"but for param identifier: '{Enum.GetName(typeof(ParamIdCode), paramId)}' it should be: '{Enum.GetName(typeof(ParamTypeCode), expectedParamType)}'");

            requestParams.ParamType = (byte)actualParamType;

            SmRequest<SetParamRequestParams> request = this._PrepareRequest(CommandCode.SetParam, cmdIndex, requestParams);

            return this._CallSmMethod<SetParamRequestParams, SimpleAnswerData>(request);
        }

        /// <summary>
        /// The answer type is chosen by the caller, which lets GetParamValue ask for
        /// GetParamAnswerData.
        /// </summary>
        public SmResponse<T> GetParam<T>(ParamIdCode paramId, byte cmdIndex = 0) where T : IAnswerData, new()
        {
            UintRequestParams requestParams = new UintRequestParams { Value = (uint)paramId };
            SmRequest<UintRequestParams> request = this._PrepareRequest(CommandCode.GetParam, cmdIndex, requestParams);

            return this._CallSmMethod<UintRequestParams, T>(request);
        }

        public SmResponse<StringAnswerData> GetCertificate(CertificateTypeCode certificateType, byte cmdIndex = 0)
        {
            ByteRequestParams requestParams = new ByteRequestParams { Value = (byte)certificateType };

            SmRequest<ByteRequestParams> request = this._PrepareRequest(CommandCode.GetCertificate, cmdIndex, requestParams);

            return this._CallSmMethod<ByteRequestParams, StringAnswerData>(request);
        }

        public SmResponse<EncryptedValueAndSignatureAnswerData> GetSettingsCrypto(EncodingFormatCode encodingFormat, byte cmdIndex = 0)
        {
            UintRequestParams requestParams = new UintRequestParams { Value = (uint)encodingFormat };
            SmRequest<UintRequestParams> request = this._PrepareRequest(CommandCode.GetSettingsCrypto, cmdIndex, requestParams);

            return this._CallSmMethod<UintRequestParams, EncryptedValueAndSignatureAnswerData>(request);
        }

        /// <summary>
        /// docFieldsFlags travels as the second uint, and the document type is also handed to the
        /// parser because the answer layout varies with it.
        /// </summary>
        public SmResponse<GetLastDocumentAnswerData> GetLastDocument(DocumentTypeCode documentType, uint docFieldsFlags = 0, byte cmdIndex = 0)
        {
            UintUintRequestParams requestParams = new UintUintRequestParams { ValueOne = (uint)documentType, ValueTwo = docFieldsFlags };
            SmRequest<UintUintRequestParams> request = this._PrepareRequest(CommandCode.GetLastDocument, cmdIndex, requestParams);

            ConditionalParsing conditionalParsing = new ConditionalParsing();
            conditionalParsing[ConditionalParsingCode.DocumentType] = documentType;

            return this._CallSmMethod<UintUintRequestParams, GetLastDocumentAnswerData>(request, conditionalParsing);
        }

        /// <summary>
        /// Both arrays must be non-null, since their Length is read. Each length is cast to ushort
        /// and sent next to its array.
        /// </summary>
        public SmResponse<ByteAnswerData> SetSettingsCrypto(EncodingFormatCode format, byte[] encryptedSettings, byte[] settingsSignature, byte cmdIndex = 0)
        {
            SetSettingsCryptoRequestParams requestParams = new SetSettingsCryptoRequestParams
            {
                Format = (uint)format,
                EncryptedSettingsLength = (ushort)encryptedSettings.Length,
                SettingsSignatureLength = (ushort)settingsSignature.Length,
                EncryptedSettings = encryptedSettings,
                SettingsSignature = settingsSignature
            };
            SmRequest<SetSettingsCryptoRequestParams> request = this._PrepareRequest(CommandCode.SetSettingsCrypto, cmdIndex, requestParams);

            return this._CallSmMethod<SetSettingsCryptoRequestParams, ByteAnswerData>(request);
        }

        /// <summary>
        /// The test type is sent as one byte, and the stick's reply comes back as raw bytes.
        /// </summary>
        public SmResponse<ByteArrayAnswerData> test(TestTypeCode testType, byte cmdIndex = 0)
        {
            ByteRequestParams requestParams = new ByteRequestParams { Value = (byte)testType };
            SmRequest<ByteRequestParams> request = this._PrepareRequest(CommandCode.Test, cmdIndex, requestParams);

            return this._CallSmMethod<ByteRequestParams, ByteArrayAnswerData>(request);
        }

        public SmResponse<StringAnswerData> GetSerialNr(byte cmdIndex = 0)
        {
            SmRequest<NoneRequestParams> request = this._PrepareRequest(CommandCode.GetSerialNo, cmdIndex, new NoneRequestParams());

            return this._CallSmMethod<NoneRequestParams, StringAnswerData>(request);
        }

        /// <summary>
        /// The channel and the prompt are sent as two uint values in that order.
        /// </summary>
        public SmResponse<ByteArrayAnswerData> SetCommunicationPort(CommandChannelCode cmdChannel, CommandChannelCode cmdPrompt, byte cmdIndex = 0)
        {
            UintUintRequestParams requestParams = new UintUintRequestParams { ValueOne = (uint)cmdChannel, ValueTwo = (uint)cmdPrompt };

            SmRequest<UintUintRequestParams> request = this._PrepareRequest(CommandCode.SetCommunicationPort, cmdIndex, requestParams);

            return this._CallSmMethod<UintUintRequestParams, ByteArrayAnswerData>(request);
        }

        public SmResponse<ByteArrayAnswerData> GetAllParams(ParamsGroupCode paramsGroup, byte cmdIndex = 0)
        {
            UintRequestParams requestParams = new UintRequestParams { Value = (uint)paramsGroup };

            SmRequest<UintRequestParams> request = this._PrepareRequest(CommandCode.GetAllParams, cmdIndex, requestParams);

            return this._CallSmMethod<UintRequestParams, ByteArrayAnswerData>(request);
        }

        public SmResponse<StringAnswerData> GetCertificateSerialNr(byte cmdIndex = 0)
        {
            SmRequest<NoneRequestParams> request = this._PrepareRequest(CommandCode.GetCertificateSerialNo, cmdIndex, new NoneRequestParams());

            return this._CallSmMethod<NoneRequestParams, StringAnswerData>(request);
        }

        public SmResponse<SimpleAnswerData> SetSecurityModuleRegistrationNo(uint smRegistrationNr, byte cmdIndex = 0)
        {
            UintRequestParams requestParams = new UintRequestParams { Value = smRegistrationNr };

            SmRequest<UintRequestParams> request = this._PrepareRequest<UintRequestParams>(CommandCode.SetSecurityModuleRegistrationNo, cmdIndex, requestParams);

            return this._CallSmMethod<UintRequestParams, SimpleAnswerData>(request);
        }

        public SmResponse<SimpleAnswerData> SetSecurityModuleIdentificationNr(string smIdentificationNr, byte cmdIndex = 0)
        {
            if (String.IsNullOrWhiteSpace(smIdentificationNr))
                throw new ArgumentNullException("Security module identification number cannot be null or empty");

            StringRequestParams requestParams = new StringRequestParams { Value = smIdentificationNr };
            SmRequest<StringRequestParams> request = this._PrepareRequest<StringRequestParams>(CommandCode.SetSecurityModuleIdentificationNo, cmdIndex, requestParams);

            return this._CallSmMethod<StringRequestParams, SimpleAnswerData>(request);
        }

        public SmResponse<SimpleAnswerData> SetOwnerCode(ulong ownerCode, byte cmdIndex = 0)
        {
            UlongRequestParams requestParams = new UlongRequestParams { Value = ownerCode };

            SmRequest<UlongRequestParams> request = this._PrepareRequest(CommandCode.SetOwnerCode, cmdIndex, requestParams);

            return this._CallSmMethod<UlongRequestParams, SimpleAnswerData>(request);
        }

        public SmResponse<SimpleAnswerData> SetTaxPayersId(ulong ownerVatId, byte cmdIndex = 0)
        {
            UlongRequestParams requestParams = new UlongRequestParams { Value = ownerVatId };

            SmRequest<UlongRequestParams> request = this._PrepareRequest(CommandCode.SetTaxPayersId, cmdIndex, requestParams);

            return this._CallSmMethod<UlongRequestParams, SimpleAnswerData>(request);
        }

        public SmResponse<SimpleAnswerData> SetCashRegisterRegistrationNo(string cashRegisterRgistrationNo, byte cmdIndex = 0)
        {
            if (String.IsNullOrWhiteSpace(cashRegisterRgistrationNo))
                throw new ArgumentNullException("cashRegisterRgistrationNo cannot be null or empty");

            StringRequestParams requestParams = new StringRequestParams { Value = cashRegisterRgistrationNo };
            SmRequest<StringRequestParams> request = this._PrepareRequest<StringRequestParams>(CommandCode.SetCashRegisterRegistrationNo, cmdIndex, requestParams);

            return this._CallSmMethod<StringRequestParams, SimpleAnswerData>(request);
        }

        public SmResponse<SimpleAnswerData> SetCashRegisterRegistrationId(string cashRegisterRgistrationId, byte cmdIndex = 0)
        {
            if (String.IsNullOrWhiteSpace(cashRegisterRgistrationId))
                throw new ArgumentNullException("cashRegisterRgistrationId cannot be null or empty");

            StringRequestParams requestParams = new StringRequestParams { Value = cashRegisterRgistrationId };
            SmRequest<StringRequestParams> request = this._PrepareRequest<StringRequestParams>(CommandCode.SetCashRegisterRegistrationId, cmdIndex, requestParams);

            return this._CallSmMethod<StringRequestParams, SimpleAnswerData>(request);
        }

        public SmResponse<UintAnswerData> GetCRC(byte cmdIndex = 0)
        {
            SmRequest<NoneRequestParams> request = this._PrepareRequest(CommandCode.GetCrc, cmdIndex, new NoneRequestParams());

            return this._CallSmMethod<NoneRequestParams, UintAnswerData>(request);
        }

        public SmResponse<SimpleAnswerData> SetSecurityModuleIekaFirmwareVersionId(uint smIekaFirmwareVersionId, byte cmdIndex = 0)
        {
            UintRequestParams requestParams = new UintRequestParams { Value = smIekaFirmwareVersionId };

            SmRequest<UintRequestParams> request = this._PrepareRequest(CommandCode.SetSecurityModuleIekaFirmwareVersionId, cmdIndex, requestParams);

            return this._CallSmMethod<UintRequestParams, SimpleAnswerData>(request);
        }

        public SmResponse<UintAnswerData> GetSecurityModuleIekaFirmwareVersionID(byte cmdIndex = 0)
        {
            SmRequest<NoneRequestParams> request = this._PrepareRequest(CommandCode.GetSecurityModuleIekaFirmwareVersionId, cmdIndex, new NoneRequestParams());

            return this._CallSmMethod<NoneRequestParams, UintAnswerData>(request);
        }

        public SmResponse<GetSecurityModuleVersionAnswerData> GetSecurityModuleVersion(byte cmdIndex = 0)
        {
            SmRequest<NoneRequestParams> request = this._PrepareRequest(CommandCode.GetSecurityModuleVersion, cmdIndex, new NoneRequestParams());

            return this._CallSmMethod<NoneRequestParams, GetSecurityModuleVersionAnswerData>(request);
        }

        /// <summary>
        /// dataLength is sent exactly as given and is not compared with data.Length here.
        /// </summary>
        public SmResponse<SimpleAnswerData> SelectMode(ApplicationModeCode appMode, uint startAddress, uint endAddress, ushort dataLength, byte[] data, byte cmdIndex = 0)
        {
            SelectModeRequestParams requestParams = new SelectModeRequestParams
            {
                ApplicationMode = (uint)appMode,
                StartAddress = startAddress,
                EndAddress = endAddress,
                DataLength = dataLength,
                Data = data
            };
            SmRequest<SelectModeRequestParams> request = this._PrepareRequest(CommandCode.SelectMode, cmdIndex, requestParams);

            return this._CallSmMethod<SelectModeRequestParams, SimpleAnswerData>(request);
        }

        public SmResponse<SimpleAnswerData> SetSecurityModuleIekaHardwareVersionId(uint hardwareVersionFromIeka, byte cmdIndex = 0)
        {
            UintRequestParams requestParams = new UintRequestParams { Value = hardwareVersionFromIeka };

            SmRequest<UintRequestParams> request = this._PrepareRequest(CommandCode.SetSecurityModuleIekaHardwareVersionId, cmdIndex, requestParams);

            return this._CallSmMethod<UintRequestParams, SimpleAnswerData>(request);
        }

        public SmResponse<UintAnswerData> GetSecurityModuleIekaHardwareVersionId(byte cmdIndex = 0)
        {
            SmRequest<NoneRequestParams> request = this._PrepareRequest(CommandCode.GetSecurityModuleIekaHardwareVersionId, cmdIndex, new NoneRequestParams());

            return this._CallSmMethod<NoneRequestParams, UintAnswerData>(request);
        }

        public SmResponse<UintAnswerData> GetLastDocumentType(byte cmdIndex = 0)
        {
            SmRequest<NoneRequestParams> request = this._PrepareRequest(CommandCode.GetLastDocumentType, cmdIndex, new NoneRequestParams());

            return this._CallSmMethod<NoneRequestParams, UintAnswerData>(request);
        }

        /// <summary>
        /// Data is attached only when writing to the stick. In the other direction dumpData is
        /// ignored and may be null.
        /// </summary>
        public SmResponse<ByteArrayAnswerData> MemoryDump(MemoryDumpDirectionCode dumpDirection, MemoryTypeCode memoryType, byte[] dumpData, byte cmdIndex = 0)
        {
            MemoryDumpRequestParams requestParams = new MemoryDumpRequestParams { MemoryDirection = (uint)dumpDirection, MemoryType = (uint)memoryType };

            if (dumpDirection == MemoryDumpDirectionCode.ToSecurityModule)
            {
                requestParams.DataLength = (ushort)dumpData.Length;
                requestParams.Data = dumpData;
            }

            SmRequest<MemoryDumpRequestParams> request = this._PrepareRequest(CommandCode.MemoryDump, cmdIndex, requestParams);

            return this._CallSmMethod<MemoryDumpRequestParams, ByteArrayAnswerData>(request);
        }

        /// <summary>
        /// A null array is refused. The length field is the array length cast to ushort.
        /// </summary>
        public SmResponse<SimpleAnswerData> SetCustomMemory(byte[] data, byte cmdIndex = 0)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            SetCustomMemoryRequestParams requestParams = new SetCustomMemoryRequestParams
            {
                DataLength = (ushort)data.Length,
                Data = data
            };

            SmRequest<SetCustomMemoryRequestParams> request = this._PrepareRequest(CommandCode.SetCustomMemory, cmdIndex, requestParams);

            return this._CallSmMethod<SetCustomMemoryRequestParams, SimpleAnswerData>(request);
        }

        /// <summary>
        /// Note the order of the arguments: cmdIndex comes first, and the uint selector defaults to
        /// 1.
        /// </summary>
        public SmResponse<ByteArrayAnswerData> GetCustomMemory(byte cmdIndex = 0, uint value = 1)
        {
            UintRequestParams requestParams = new UintRequestParams() { Value = value };

            SmRequest<UintRequestParams> request = this._PrepareRequest(CommandCode.GetCustomMemory, cmdIndex, requestParams);

            return this._CallSmMethod<UintRequestParams, ByteArrayAnswerData>(request);
        }

        public SmResponse<ByteArrayAnswerData> GetLog(byte cmdIndex = 0)
        {
            SmRequest<NoneRequestParams> request = this._PrepareRequest(CommandCode.GetLog, cmdIndex, new NoneRequestParams());

            return this._CallSmMethod<NoneRequestParams, ByteArrayAnswerData>(request);
        }

        public SmResponse<SimpleAnswerData> SetInitParam(InitParamCode paramCode, byte cmdIndex = 0)
        {
            UintRequestParams requestParams = new UintRequestParams { Value = (uint)paramCode };

            SmRequest<UintRequestParams> request = this._PrepareRequest(CommandCode.SetInitParam, cmdIndex, requestParams);

            return this._CallSmMethod<UintRequestParams, SimpleAnswerData>(request);
        }

        /// <summary>
        /// The command index is used twice, as this request's own index and as its ushort payload.
        /// DoNotParseErrorCode tells the parser not to read an error code from this answer.
        /// </summary>
        public SmResponse<ByteArrayAnswerData> GetLastAnswer(byte cmdIndex = 0)
        {
            UshortRequestParams requestParams = new UshortRequestParams { Value = cmdIndex };

            SmRequest<UshortRequestParams> request = this._PrepareRequest(CommandCode.GetLastAnswer, cmdIndex, requestParams);

            ConditionalParsing conditionalParsing = new ConditionalParsing(ConditionalParsingCode.DoNotParseErrorCode);
            return this._CallSmMethod<UshortRequestParams, ByteArrayAnswerData>(request, conditionalParsing);
        }

        /// <summary>
        /// Reads one parameter through GetParam and throws CommunicationException unless the stick
        /// reports OK. It then checks that T fits the type EnumHelper maps to paramId. DateTime and
        /// decimal are built by ByteArrayHelper; every other allowed T falls through to
        /// Convert.ChangeType of the raw value. Example: GetParamValue&lt;int&gt; on a Uint-mapped
        /// id converts the boxed uint, and a value above int.MaxValue raises OverflowException.
        /// </summary>
        public T GetParamValue<T>(ParamIdCode paramId)
        {
            SmResponse<GetParamAnswerData> param = this.GetParam<GetParamAnswerData>(paramId);
            if (param.AnswerData.Error != LithuaniaSecurityModuleErrorCode.OK)
                throw new CommunicationException($"GetParamValue Error from security module for {paramId}!");

            switch (Type.GetTypeCode(typeof(T)))
            {
                case TypeCode.DateTime:
                    if (EnumHelper.GetParamTypeForParamId(paramId) != ParamTypeCode.Uint)
                        throw new InvalidCastException("Answer from stick doesn't match mapping type");

                    // The raw value is unboxed as uint, so it has to be a boxed uint exactly,
                    // which the Uint mapping check above is meant to ensure.
                    DateTime stickDateTime = ByteArrayHelper.StickToDateTime((uint)param.AnswerData.Value);
                    return (T)Convert.ChangeType(stickDateTime, typeof(T));

                case TypeCode.Decimal:
                    // Checks the mapping only when the raw value is a uint or ulong. Either width
                    // is then widened to ulong before ByteArrayHelper turns it into a decimal.
                    if ((param.AnswerData.Value.GetType() == typeof(uint) && EnumHelper.GetParamTypeForParamId(paramId) != ParamTypeCode.Uint) ||
                        (param.AnswerData.Value.GetType() == typeof(ulong) && EnumHelper.GetParamTypeForParamId(paramId) != ParamTypeCode.Ulong))
                        throw new InvalidCastException("Answer from stick doesn't match mapping type");

                    decimal stickDecimal = ByteArrayHelper.StickToDecimal(Convert.ToUInt64(param.AnswerData.Value));
                    return (T)Convert.ChangeType(stickDecimal, typeof(T));

                case TypeCode.UInt32:
                case TypeCode.Int32:
                    if (EnumHelper.GetParamTypeForParamId(paramId) != ParamTypeCode.Uint)
                        throw new InvalidCastException("Answer from stick doesn't match mapping type");

                    break;

                case TypeCode.UInt64:
                case TypeCode.Int64:
                    if (EnumHelper.GetParamTypeForParamId(paramId) != ParamTypeCode.Ulong)
                        throw new InvalidCastException("Answer from stick doesn't match mapping type");

                    break;

                case TypeCode.String:
                    if (EnumHelper.GetParamTypeForParamId(paramId) != ParamTypeCode.String)
                        throw new InvalidCastException("Answer from stick doesn't match mapping type");

                    break;

                case TypeCode.Object:
                    // For a non-array T, GetElementType returns null and Type.GetTypeCode(null)
                    // yields Empty. Such types therefore reach the NotImplementedException branch,
                    // and only byte[] is accepted.
                    if (Type.GetTypeCode(typeof(T).GetElementType()) == TypeCode.Byte)
                    {
                        if (EnumHelper.GetParamTypeForParamId(paramId) != ParamTypeCode.ByteArray)
                            throw new InvalidCastException("Answer from stick doesn't match mapping type");
                    }
                    else throw new NotImplementedException($"GetParamValue for {paramId} with type {typeof(T)} which is not a byte [] not implemented!");
                    break;

                default:
                    throw new NotImplementedException($"GetParamValue for {paramId} with type {typeof(T)} not implemented!");
            }

            // A byte[] is not IConvertible, so Convert.ChangeType only returns it when the answer
            // already holds a byte[]. Numeric and string answers are converted in the usual way.
            return (T)Convert.ChangeType(param.AnswerData.Value, typeof(T));
        }

        /// <summary>
        /// Reads the version word and splits it. The low 16 bits are the minor part and everything
        /// above is the major part. Example: 131077 is binary 100000000000000101, so major is 10 =
        /// 2 and minor is 0000000000000101 = 5, giving 2.5.
        /// </summary>
        public Version GetFirmwareVersion()
        {
            uint versionFromStick = this.GetParamValue<uint>(ParamIdCode.FbSoftVersion);

            // Base-2 text has no leading zeros. A length of at least 17 therefore means the value
            // is at least 65536, so the major part is non-zero; anything smaller throws.
            string version64bitString = Convert.ToString(versionFromStick, 2);

            if (version64bitString.Length < 17)
                throw new ArgumentException("Invalid security stick version data");

            string major = version64bitString.Substring(0, version64bitString.Length - 16);

            string minor = version64bitString.Substring(version64bitString.Length - 16, 16);

            return new Version(Convert.ToInt32(major, 2), Convert.ToInt32(minor, 2));
        }

        /// <summary>
        /// Builds a snapshot for one document type from many single parameter reads, each a
        /// separate round trip to the stick, plus one GetSettings call. The first error from any
        /// read aborts the whole snapshot with an exception. An unsupported type throws only after
        /// FiscalDayNumber has already been read.
        /// </summary>
        public SmDocumentInfoBase GetSmDocumentInfo(IekaDocumentType documentType)
        {
            SmDocumentInfoBase result = new SmDocumentInfoBase(documentType);

            result.FiscalDayNumber = this.GetParamValue<int>(ParamIdCode.CurrentZDocDocNr);

            switch (documentType)
            {
                case IekaDocumentType.FiscalDocument:
                    result.DateTime = this.GetParamValue<DateTime>(ParamIdCode.CurrentFiscalDocDateTime);
                    result.DocNumber = this.GetParamValue<int>(ParamIdCode.CurrentFiscalDocDocNr);
                    result.Hash = this.GetParamValue<byte[]>(ParamIdCode.CurrentFiscalDocHash);
                    break;

                case IekaDocumentType.NonFiscalDocument:
                    result.DateTime = this.GetParamValue<DateTime>(ParamIdCode.CurrentNonFiscalDocDateTime);
                    result.DocNumber = this.GetParamValue<int>(ParamIdCode.CurrentNonFiscalDocDocNr);
                    result.Hash = this.GetParamValue<byte[]>(ParamIdCode.CurrentNonFiscalDocHash);
                    break;

                case IekaDocumentType.ZReport:
                    result.DateTime = this.GetParamValue<DateTime>(ParamIdCode.CurrentZDocDateTime);
                    // Z reports have no separate document number, so the Z document number read
                    // above as FiscalDayNumber is reused.
                    result.DocNumber = result.FiscalDayNumber;
                    result.Hash = this.GetParamValue<byte[]>(ParamIdCode.CurrentZDocHash);
                    break;

                default:
                    throw new NotImplementedException();
            }

            // Keeps the highest of the three general numbers. Example: Z 10, fiscal 12, non-fiscal
            // 11 gives 12.
            result.GeneralDocNumber = new List<int>() { this.GetParamValue<int>(ParamIdCode.CurrentZDocGeneralDocNr),
                                                        this.GetParamValue<int>(ParamIdCode.CurrentFiscalDocGeneralDocNr),
                                                        this.GetParamValue<int>(ParamIdCode.CurrentNonFiscalDocGeneralDocNr)}.Max();

            // The GetSettings answer is used without checking its error code; only its StatusData
            // counters are read.
            SmResponse<GetSettingsAnswerData> responseGetSettings = GetSettings();
            result.BaseFiscalDocumentNo = Convert.ToInt32(responseGetSettings.StatusData.FiscalDocumentsCount);
            result.BaseNonFiscalDocumentNo = Convert.ToInt32(responseGetSettings.StatusData.NonFiscalDocumentsCount);
            result.BaseZReportNo = Convert.ToInt32(responseGetSettings.StatusData.ZDocumentsCount);
            result.BaseGeneralDocumentNo = Convert.ToInt32(responseGetSettings.StatusData.GeneralDocumentsCount);

            // These amounts are read as decimals through ByteArrayHelper.StickToDecimal; see
            // GetParamValue.
            result.GtPayoutAmount = this.GetParamValue<decimal>(ParamIdCode.CurrentGenCountersGtPayoutAmount);
            result.GtSalesAmount = this.GetParamValue<decimal>(ParamIdCode.CurrentGenCountersGtSalesAmount);
            result.GtSalesTaxAmount = this.GetParamValue<decimal>(ParamIdCode.CurrentGenCountersGtSalesTaxAmount);

            result.PayoutAmount = this.GetParamValue<decimal>(ParamIdCode.CurrentGenCountersPayoutAmount);
            result.SalesAmount = this.GetParamValue<decimal>(ParamIdCode.CurrentGenCountersSalesAmount);
            result.SalesTaxAmount = this.GetParamValue<decimal>(ParamIdCode.CurrentGenCountersSalesTaxAmount);

            return result;
        }

        /// <summary>
        /// Stamps command code and index on the request. Length is the fixed request size without
        /// parameters plus the payload size the parameters report, cast to ushort.
        /// </summary>
        private SmRequest<TRequestParams> _PrepareRequest<TRequestParams>(CommandCode cmdCode, byte cmdIndex, TRequestParams requestParams) where TRequestParams : IRequestParamsBase
        {
            SmRequest<TRequestParams> result = new SmRequest<TRequestParams>
            {
                CmdCode = (byte)cmdCode,
                CmdNr = cmdIndex,
                Parameters = requestParams,
            };

            result.Length = (ushort)(SmRequest<TRequestParams>.RequestSizeWithoutParameters + requestParams.TotalDataSizeInBytes);

            return result;
        }

        /// <summary>
        /// Every command funnels through here. A per-call timeout, used only by key pair
        /// generation, wins over the instance timeout, and a null ConditionalParsing is passed
        /// through unchanged.
        /// </summary>
        private SmResponse<TAnswerData> _CallSmMethod<TRequestParams, TAnswerData>(SmRequest<TRequestParams> request, ConditionalParsing conditionalParsing = null, uint? responseTimeout = null)
            where TRequestParams : IRequestParamsBase
            where TAnswerData : IAnswerData, new()
        {
            return this._smHwCommunication.Send<TRequestParams, TAnswerData>(request, conditionalParsing, responseTimeout ?? _responseTimeoutMs);
        }
    }
}
