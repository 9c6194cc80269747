namespace NorleZo.Fiscalisation.Implementation.Hungary.AdeleServiceHungary {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://service.adelehu.bbox.hu/", ConfigurationName="AdeleServiceHungary.AdeleService")]
    public interface AdeleService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/WriteCustomerDisplayRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/WriteCustomerDisplayResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<WriteCustomerDisplayResponse> WriteCustomerDisplayAsync(WriteCustomerDisplayRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/GetMiddlewareParameterRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/GetMiddlewareParameterResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetMiddlewareParameterResponse> GetMiddlewareParameterAsync(GetMiddlewareParameterRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/PrintFiscalMemoryListbyZRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/PrintFiscalMemoryListbyZResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<PrintFiscalMemoryListbyZResponse> PrintFiscalMemoryListbyZAsync(PrintFiscalMemoryListbyZRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/PrintFiscalMemoryListRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/PrintFiscalMemoryListResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<PrintFiscalMemoryListResponse> PrintFiscalMemoryListAsync(PrintFiscalMemoryListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/DeletePendingDocumentsRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/DeletePendingDocumentsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<DeletePendingDocumentsResponse> DeletePendingDocumentsAsync(DeletePendingDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/GetDailyDocumentsRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/GetDailyDocumentsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetDailyDocumentsResponse> GetDailyDocumentsAsync(GetDailyDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/SetUUCRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/SetUUCResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<SetUUCResponse> SetUUCAsync(SetUUCRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/DocumentRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/DocumentResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<DocumentResponse> DocumentAsync(DocumentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/GetAdeleInfoRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/GetAdeleInfoResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetAdeleInfoResponse> GetAdeleInfoAsync(GetAdeleInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/CloseFiscalDayRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/CloseFiscalDayResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<CloseFiscalDayResponse> CloseFiscalDayAsync(CloseFiscalDayRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/GetClosureDataRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/GetClosureDataResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetClosureDataResponse> GetClosureDataAsync(GetClosureDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/LoginCashierRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/LoginCashierResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<LoginCashierResponse> LoginCashierAsync(LoginCashierRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/PrintAEEInfoRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/PrintAEEInfoResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<PrintAEEInfoResponse> PrintAEEInfoAsync(PrintAEEInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/StartComlogRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/StartComlogResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<StartComlogResponse> StartComlogAsync(StartComlogRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/RequestFirmwareRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/RequestFirmwareResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<RequestFirmwareResponse> RequestFirmwareAsync(RequestFirmwareRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/EnableUSBRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/EnableUSBResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<EnableUSBResponse> EnableUSBAsync(EnableUSBRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/DisableUSBRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/DisableUSBResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<DisableUSBResponse> DisableUSBAsync(DisableUSBRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/getDrawerContentRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/getDrawerContentResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<getDrawerContentResponse> getDrawerContentAsync(getDrawerContentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/PersonalizationRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/PersonalizationResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<PersonalizationResponse> PersonalizationAsync(PersonalizationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/PrintReceiptCopyRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/PrintReceiptCopyResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<PrintReceiptCopyResponse> PrintReceiptCopyAsync(PrintReceiptCopyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/RestartAEERequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/RestartAEEResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<RestartAEEResponse> RestartAEEAsync(RestartAEERequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/GetDocumentInfoRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/GetDocumentInfoResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetDocumentInfoResponse> GetDocumentInfoAsync(GetDocumentInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/GetLedStateRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/GetLedStateResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetLedStateResponse> GetLedStateAsync(GetLedStateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/DownloadElectronicJorunalRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/DownloadElectronicJorunalResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<DownloadElectronicJorunalResponse> DownloadElectronicJorunalAsync(DownloadElectronicJorunalRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/PrintMonthlyServiceChargeReportRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/PrintMonthlyServiceChargeReportResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<PrintMonthlyServiceChargeReportResponse> PrintMonthlyServiceChargeReportAsync(PrintMonthlyServiceChargeReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/GetServiceTokenRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/GetServiceTokenResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetServiceTokenResponse> GetServiceTokenAsync(GetServiceTokenRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/BlockSystemRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/BlockSystemResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<BlockSystemResponse> BlockSystemAsync(BlockSystemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/getModemDetailsRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/getModemDetailsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<getModemDetailsResponse> getModemDetailsAsync(getModemDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/CloseServiceModeRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/CloseServiceModeResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<CloseServiceModeResponse> CloseServiceModeAsync(CloseServiceModeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/GetIdenDataRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/GetIdenDataResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetIdenDataResponse> GetIdenDataAsync(GetIdenDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/StartServiceModeRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/StartServiceModeResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<StartServiceModeResponse> StartServiceModeAsync(StartServiceModeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/CashReportRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/CashReportResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<CashReportResponse> CashReportAsync(CashReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/UnblockSystemRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/UnblockSystemResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<UnblockSystemResponse> UnblockSystemAsync(UnblockSystemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/LightCOMmandRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/LightCOMmandResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<LightCOMmandResponse> LightCOMmandAsync(LightCOMmandRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/OpenDrawerRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/OpenDrawerResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<OpenDrawerResponse> OpenDrawerAsync(OpenDrawerRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/DirectCommandRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/DirectCommandResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<DirectCommandResponse> DirectCommandAsync(DirectCommandRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/CashReport2Request", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/CashReport2Response")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<CashReport2Response> CashReport2Async(CashReport2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/DirectIORequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/DirectIOResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<DirectIOResponse> DirectIOAsync(DirectIORequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/PingRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/PingResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<PingResponse> PingAsync(PingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/PrintDocumentListRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/PrintDocumentListResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<PrintDocumentListResponse> PrintDocumentListAsync(PrintDocumentListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/CustomerDisplayShowitemRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/CustomerDisplayShowitemResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<CustomerDisplayShowitemResponse> CustomerDisplayShowitemAsync(CustomerDisplayShowitemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/EndOfAeeOperationRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/EndOfAeeOperationResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<EndOfAeeOperationResponse> EndOfAeeOperationAsync(EndOfAeeOperationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/ContinueOfAeeOperationRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/ContinueOfAeeOperationResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<ContinueOfAeeOperationResponse> ContinueOfAeeOperationAsync(ContinueOfAeeOperationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.adelehu.bbox.hu/AdeleService/GetCustomerByTaxIdRequest", ReplyAction="http://service.adelehu.bbox.hu/AdeleService/GetCustomerByTaxIdResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetCustomerByTaxIdResponse> GetCustomerByTaxIdAsync(GetCustomerByTaxIdRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.adelehu.bbox.hu/")]
    public enum errorType {
        
        errOK,
        
        errEkasaDocPrintPending,
        
        errEkasaPaymentLinesMissing,
        
        errEkasaInvalidVatRate,
        
        errEkasaInvalidItemName,
        
        errEkasaCustomerDataInvalidOrMissing,
        
        errEkasaItemInvalidOrMissing,
        
        errEkasaInvalidUnitPrice,
        
        errEkasaInvalidAmount,
        
        errEkasaInvalidQuantity,
        
        errEkasaInvalidQuantityUnit,
        
        errEkasaItemTypeForbidden,
        
        errEkasaInvalidOrMissingReason,
        
        errEkasaCashdrawerContentCannotBeNegative,
        
        errEkasaPaymentTotalMustBePositive,
        
        errEkasaItemTotalMustBePositive,
        
        errEkasaDayCloseRequired,
        
        errEkasaEuroSwitchRequired,
        
        errEkasaVatCannotBeNegative,
        
        errEkasaInvalidItemType,
        
        errEkasaDocumentIsNotPayedTotally,
        
        errEkasaInvalidOriginalDocumentDate,
        
        errEkasaInvalidOriginalDocument,
        
        errEkasaPingFailed,
        
        errEkasaMiddlewareUpdateRequired,
        
        errEkasaDrawerOpenFailed,
        
        errEkasaCashierLoginFailed,
        
        errEkasaEUSBFailed,
        
        errEkasaDUSBFailed,
        
        errEkasaEndOfAeeOperationFailed,
        
        errEkasaPersonalizationFailed,
        
        errEkasaRestartFailed,
        
        errEkasaContinueOfAeeOperationFailed,
        
        errEkasaPrintFailed,
        
        errEkasaBlockFailed,
        
        errEkasaUnblockFailed,
        
        errEkasaDisplayDisconnected,
        
        errEkasaEuroSwitchTooEarly,
        
        errEkasaInvalidChangeRate,
        
        errEkasaFirmwareUpgradeFinalizationRequired,
        
        errPrinterError,
        
        errPrinterPaperInPresenter,
        
        errChduOpened,
        
        errEkasaRestartNeeded,
        
        errEkasaInitializationError,
        
        errEkasaClosedDayRequired,
        
        errEkasaOpenedDayRequired,
        
        errChduOffline,
        
        errChduBlocked,
        
        errChduNotInitialized,
        
        errChduReInitializationNeede,
        
        errChduInvalidCert,
        
        errRequestCompilation,
        
        errRequestStorage,
        
        errRequestSending,
        
        errOffline,
        
        errResponse,
        
        errResponseInterpretation,
        
        errSQL,
        
        errInvalidReceiptNumber,
        
        errDbNotEmpty,
        
        errTokenError,
        
        errDbError,
        
        errPrintingIdAlreadyExists,
        
        errPrintingIdMustBeSet,
        
        errPrintingIdNotFound,
        
        errInternalError,
        
        errEkasaHealthFundDataInvalidOrMissing,
        
        errMaintenanceInProgress,
        
        errInvalidFiscalDay,
        
        errFileIO,
        
        errEkasaUCCFailed,
        
        errEkasaInvalidCopy,
        
        errPbcFailed,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.adelehu.bbox.hu/")]
    public enum documentType {
        
        Receipt,
        
        Invoice,
        
        Refund,
        
        Empties,
        
        Void,
        
        NonFiscal,
        
        PayIn,
        
        PayOut,
        
        DayOpening,
        
        Order,
        
        FuelCard,
        
        FuelCardVoid,
        
        HealthCard,
        
        HealthCardVoid,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.adelehu.bbox.hu/")]
    public enum barcodeTypes {
        
        NONE,
        
        UPCE,
        
        EAN13,
        
        EAN8,
        
        CODE39,
        
        CODE128,
        
        CODE128C,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.adelehu.bbox.hu/")]
    public enum itemTypes {
        
        Item,
        
        Empties,
        
        Discount,
        
        Surcharge,
        
        NonBusinessDisocunt,
        
        ServiceCharge,
        
        Loss,
    }
}
