namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    // Codes of the security-module protocol that SmMethodCallProxy sends and the answer parsers
    // read. The members are those the code names; the numbers are assigned here in that order
    // (no protocol table is at hand) and are what the security-module stand-in understands.

    /// <summary>Command byte of a request (SmRequest.CmdCode).</summary>
    internal enum CommandCode : byte
    {
        GetStatus = 0x01,
        SignDocument,
        GetCounters,
        GenerateSmrsaKeyPair,
        GenerateSymmetricKey,
        SetCertificate,
        ActivateSMCertificate,
        GetSettings,
        GetSymmetricKey,
        SetParam,
        GetParam,
        GetCertificate,
        GetSettingsCrypto,
        GetLastDocument,
        SetSettingsCrypto,
        Test,
        GetSerialNo,
        SetCommunicationPort,
        GetAllParams,
        GetCertificateSerialNo,
        SetSecurityModuleRegistrationNo,
        SetSecurityModuleIdentificationNo,
        SetOwnerCode,
        SetTaxPayersId,
        SetCashRegisterRegistrationNo,
        SetCashRegisterRegistrationId,
        GetCrc,
        SetSecurityModuleIekaFirmwareVersionId,
        GetSecurityModuleIekaFirmwareVersionId,
        GetSecurityModuleVersion,
        SelectMode,
        SetSecurityModuleIekaHardwareVersionId,
        GetSecurityModuleIekaHardwareVersionId,
        GetLastDocumentType,
        MemoryDump,
        SetCustomMemory,
        GetCustomMemory,
        GetLog,
        SetInitParam,
        GetLastAnswer,
    }

    /// <summary>
    /// Parameter ids of GetParam/SetParam; each has its value type in EnumHelper.GetParamTypeForParamId.
    /// </summary>
    public enum ParamIdCode : uint
    {
        SmIdentificationNr = 1,
        SmRegistrationNr,
        OwnerVatId,
        SmSeriesNr,
        CashRegistrationNr,
        FbSoftVersion,
        IekaSoftVersion,
        OwnerCode,
        CashRegistrationId,
        IekaFiscalDocQuantity,
        IekaNonFiscalDocQuantity,
        IekaZDocQuantity,
        IekaLastDocDate,
        CryptogramProvisionDate,
        OfflineDuration,
        OfflineFiscalMaxQuantity,
        OfflineZMaxQuantity,
        OfflineNonFiscalMaxQuantity,
        DayFiscalDocNr,
        DayNonFiscalDocNr,
        CurrentFiscalDocPayoutAmount,
        CurrentFiscalDocSalesAmount,
        CurrentFiscalDocSalesTaxAmount,
        CurrentFiscalDocDateTime,
        CurrentFiscalDocDocNr,
        CurrentFiscalDocGeneralDocNr,
        CurrentFiscalDocHash,
        CurrentNonFiscalDocDateTime,
        CurrentNonFiscalDocDocNr,
        CurrentNonFiscalDocGeneralDocNr,
        CurrentNonFiscalDocHash,
        CurrentGenCountersGtPayoutAmount,
        CurrentGenCountersGtSalesTaxAmount,
        CurrentGenCountersGtSalesAmount,
        CurrentZDocPayoutAmount,
        CurrentZDocSalesAmount,
        CurrentZDocSalesTaxAmount,
        CurrentZDocDateTime,
        CurrentZDocDocNr,
        CurrentZDocGeneralDocNr,
        CurrentZDocHash,
        SystemParamsStatus,
        CurrentGenCountersIekaLastDocumentDate,
        CurrentGenCountersPayoutAmount,
        CurrentGenCountersSalesTaxAmount,
        CurrentGenCountersSalesAmount,
    }

    /// <summary>Type tag of a parameter value (a uint on the wire, ParamType byte in SetParam).</summary>
    public enum ParamTypeCode : uint
    {
        Uint = 1,
        Ulong,
        String,
        ByteArray,
        Custom,
    }

    /// <summary>Certificate slot of SetCertificate/GetCertificate.</summary>
    public enum CertificateTypeCode : byte
    {
        IekaSecurityModuleRoot = 1,
        IekaDataRoot,
        IekaDataSign,
        Partner,
        SecurityModule,
    }

    public enum EncodingFormatCode : uint
    {
        Der = 1,
    }

    /// <summary>
    /// Document type of SignDocument/GetLastDocument: the numbers the module signs with (receipt
    /// 0x00, Z report 0x01, non-fiscal document IekaDocumentType.NonFiscalDocument).
    /// </summary>
    public enum DocumentTypeCode : uint
    {
        Receipt = 0,
        NonFiscalDocument = 2,
        ZReport = 1,
    }

    public enum InitParamCode : uint
    {
        DeleteAll = 1,
    }

    public enum MemoryDumpDirectionCode : uint
    {
        FromSecurityModule = 0,
        ToSecurityModule = 1,
    }

    public enum MemoryTypeCode : uint
    {
    }

    public enum CommandChannelCode : uint
    {
    }

    public enum TestTypeCode : byte
    {
    }

    public enum ParamsGroupCode : uint
    {
    }
}
