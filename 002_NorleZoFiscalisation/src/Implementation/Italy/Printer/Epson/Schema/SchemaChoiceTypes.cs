namespace NorleZo.Fiscalisation.Implementation.Italy.Printer.Epson.Schema {
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print", IncludeInSchema=false)]
    public enum ItemsChoiceType {
        
        beginFiscalReceipt,
        
        clearText,
        
        directIO,
        
        displayText,
        
        endFiscalReceipt,
        
        openDrawer,
        
        printBarCode,
        
        printGraphicCoupon,
        
        printRecItem,
        
        printRecItemAdjustment,
        
        printRecItemAdjustmentVoid,
        
        printRecItemVoid,
        
        printRecLotteryID,
        
        printRecMessage,
        
        printRecRefund,
        
        printRecRefundAdjustment,
        
        printRecRefundVoid,
        
        printRecSubtotal,
        
        printRecSubtotalAdjustVoid,
        
        printRecSubtotalAdjustment,

        printRecTotal,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print", IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        EFTPOSDailyClosure,
        
        EFTPOSGetCurrentTotal,
        
        authorizeSales,
        
        beginTraining,
        
        clearText,
        
        directIO,
        
        displayText,
        
        endTraining,
        
        getDate,
        
        getSerialNumber,
        
        openDrawer,
        
        printContentByDate,
        
        printContentByNumbers,
        
        printDuplicateReceipt,
        
        printRecCash,
        
        printRecVoid,
        
        queryContentByDate,
        
        queryContentByNumbers,
        
        queryPrinterStatus,
        
        rebootWebServer,
        
        resetPrinter,
        
        setDate,
        
        setLogo,
    }
}
