namespace NorleZo.Fiscalisation.Implementation.Italy.Printer.Epson.Schema
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print", IsNullable=false)]
    public partial class printerCommand
    {
        
        private object itemField;
        
        private ItemChoiceType itemElementNameField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("EFTPOSDailyClosure", typeof(EFTPOSDailyClosure))]
        [System.Xml.Serialization.XmlElementAttribute("EFTPOSGetCurrentTotal", typeof(EFTPOSDailyClosure))]
        [System.Xml.Serialization.XmlElementAttribute("authorizeSales", typeof(authorizeSales))]
        [System.Xml.Serialization.XmlElementAttribute("beginTraining", typeof(beginTraining))]
        [System.Xml.Serialization.XmlElementAttribute("clearText", typeof(clearText))]
        [System.Xml.Serialization.XmlElementAttribute("directIO", typeof(directIO))]
        [System.Xml.Serialization.XmlElementAttribute("displayText", typeof(displayText))]
        [System.Xml.Serialization.XmlElementAttribute("endTraining", typeof(endTraining))]
        [System.Xml.Serialization.XmlElementAttribute("getDate", typeof(getDate))]
        [System.Xml.Serialization.XmlElementAttribute("getSerialNumber", typeof(getSerialNumber))]
        [System.Xml.Serialization.XmlElementAttribute("openDrawer", typeof(openDrawer))]
        [System.Xml.Serialization.XmlElementAttribute("printContentByDate", typeof(queryPrintContentByDate))]
        [System.Xml.Serialization.XmlElementAttribute("printContentByNumbers", typeof(queryPrintContentByNumbers))]
        [System.Xml.Serialization.XmlElementAttribute("printDuplicateReceipt", typeof(printDuplicateReceipt))]
        [System.Xml.Serialization.XmlElementAttribute("printRecCash", typeof(printRecCash))]
        [System.Xml.Serialization.XmlElementAttribute("printRecVoid", typeof(printRecVoid))]
        [System.Xml.Serialization.XmlElementAttribute("queryContentByDate", typeof(queryPrintContentByDate))]
        [System.Xml.Serialization.XmlElementAttribute("queryContentByNumbers", typeof(queryPrintContentByNumbers))]
        [System.Xml.Serialization.XmlElementAttribute("queryPrinterStatus", typeof(queryPrinterStatus))]
        [System.Xml.Serialization.XmlElementAttribute("rebootWebServer", typeof(rebootWebServer))]
        [System.Xml.Serialization.XmlElementAttribute("resetPrinter", typeof(resetPrinter))]
        [System.Xml.Serialization.XmlElementAttribute("setDate", typeof(setDate))]
        [System.Xml.Serialization.XmlElementAttribute("setLogo", typeof(setLogoCommand))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print", IsNullable=false)]
    public partial class printerCommands
    {
        
        private object[] itemsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("beginTraining", typeof(beginTraining))]
        [System.Xml.Serialization.XmlElementAttribute("clearText", typeof(clearText))]
        [System.Xml.Serialization.XmlElementAttribute("directIO", typeof(directIO))]
        [System.Xml.Serialization.XmlElementAttribute("displayText", typeof(displayText))]
        [System.Xml.Serialization.XmlElementAttribute("endTraining", typeof(endTraining))]
        [System.Xml.Serialization.XmlElementAttribute("openDrawer", typeof(openDrawer))]
        [System.Xml.Serialization.XmlElementAttribute("printContentByDate", typeof(queryPrintContentByDate))]
        [System.Xml.Serialization.XmlElementAttribute("printContentByNumbers", typeof(queryPrintContentByNumbers))]
        [System.Xml.Serialization.XmlElementAttribute("printDuplicateReceipt", typeof(printDuplicateReceipt))]
        [System.Xml.Serialization.XmlElementAttribute("printRecCash", typeof(printRecCash))]
        [System.Xml.Serialization.XmlElementAttribute("printRecVoid", typeof(printRecVoid))]
        [System.Xml.Serialization.XmlElementAttribute("resetPrinter", typeof(resetPrinter))]
        [System.Xml.Serialization.XmlElementAttribute("setDate", typeof(setDate))]
        [System.Xml.Serialization.XmlElementAttribute("setLogo", typeof(setLogoCommand))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print", IsNullable=false)]
    public partial class printerFiscalDocument
    {
        
        private object[] itemsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("beginFiscalDocument", typeof(beginFiscalDocument))]
        [System.Xml.Serialization.XmlElementAttribute("clearText", typeof(clearText))]
        [System.Xml.Serialization.XmlElementAttribute("directIO", typeof(directIO))]
        [System.Xml.Serialization.XmlElementAttribute("displayText", typeof(displayText))]
        [System.Xml.Serialization.XmlElementAttribute("endFiscalDocument", typeof(endFiscalDocument))]
        [System.Xml.Serialization.XmlElementAttribute("endFiscalReceipt", typeof(endFiscalReceipt))]
        [System.Xml.Serialization.XmlElementAttribute("openDrawer", typeof(openDrawer))]
        [System.Xml.Serialization.XmlElementAttribute("printBarCode", typeof(printBarCode))]
        [System.Xml.Serialization.XmlElementAttribute("printRecItem", typeof(directInvoicePrintRecItem))]
        [System.Xml.Serialization.XmlElementAttribute("printRecItemAdjustment", typeof(printRecItemAdjustment))]
        [System.Xml.Serialization.XmlElementAttribute("printRecItemAdjustmentVoid", typeof(printRecItemAdjustmentVoid))]
        [System.Xml.Serialization.XmlElementAttribute("printRecItemVoid", typeof(directInvoicePrintRecItemVoid))]
        [System.Xml.Serialization.XmlElementAttribute("printRecMessage", typeof(printRecMessageInvoice))]
        [System.Xml.Serialization.XmlElementAttribute("printRecRefund", typeof(directInvoicePrintRecRefund))]
        [System.Xml.Serialization.XmlElementAttribute("printRecRefundVoid", typeof(printRecRefundVoid))]
        [System.Xml.Serialization.XmlElementAttribute("printRecSubtotal", typeof(printRecSubtotal))]
        [System.Xml.Serialization.XmlElementAttribute("printRecSubtotalAdjustVoid", typeof(printRecSubtotalAdjustVoid))]
        [System.Xml.Serialization.XmlElementAttribute("printRecSubtotalAdjustment", typeof(directInvoicePrintRecSubtotalAdjustment))]
        [System.Xml.Serialization.XmlElementAttribute("printRecTotal", typeof(directInvoicePrintRecTotal))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print", IsNullable=false)]
    public partial class printerTicket
    {
        
        private object[] itemsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("beginTicket", typeof(beginTicket))]
        [System.Xml.Serialization.XmlElementAttribute("clearText", typeof(clearTextBoxOfficeTickets))]
        [System.Xml.Serialization.XmlElementAttribute("directIO", typeof(directIO))]
        [System.Xml.Serialization.XmlElementAttribute("displayText", typeof(boxOfficeTicketsDisplayText))]
        [System.Xml.Serialization.XmlElementAttribute("endTicket", typeof(endTicket))]
        [System.Xml.Serialization.XmlElementAttribute("enterTicket", typeof(enterTicket))]
        [System.Xml.Serialization.XmlElementAttribute("exitTicket", typeof(exitTicket))]
        [System.Xml.Serialization.XmlElementAttribute("openDrawer", typeof(boxOfficeTicketsOpenDrawer))]
        [System.Xml.Serialization.XmlElementAttribute("printBarCode", typeof(printBarCodeBoxOfficeTicket))]
        [System.Xml.Serialization.XmlElementAttribute("printTicket", typeof(printTicket))]
        [System.Xml.Serialization.XmlElementAttribute("printTicketVoid", typeof(printTicketVoid))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="epos-print", Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print")]
    [System.Xml.Serialization.XmlRootAttribute("epos-print", Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print", IsNullable=false)]
    public partial class eposprint
    {
        
        private object[] itemsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("barcode", typeof(barcode))]
        [System.Xml.Serialization.XmlElementAttribute("command", typeof(command))]
        [System.Xml.Serialization.XmlElementAttribute("cut", typeof(cut))]
        [System.Xml.Serialization.XmlElementAttribute("feed", typeof(feed))]
        [System.Xml.Serialization.XmlElementAttribute("hline", typeof(hline))]
        [System.Xml.Serialization.XmlElementAttribute("image", typeof(image))]
        [System.Xml.Serialization.XmlElementAttribute("logo", typeof(logo))]
        [System.Xml.Serialization.XmlElementAttribute("page", typeof(page))]
        [System.Xml.Serialization.XmlElementAttribute("pulse", typeof(pulse))]
        [System.Xml.Serialization.XmlElementAttribute("sound", typeof(sound))]
        [System.Xml.Serialization.XmlElementAttribute("symbol", typeof(symbol))]
        [System.Xml.Serialization.XmlElementAttribute("text", typeof(text))]
        [System.Xml.Serialization.XmlElementAttribute("vline-begin", typeof(vlinebegin))]
        [System.Xml.Serialization.XmlElementAttribute("vline-end", typeof(vlineend))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.epson-pos.com/schemas/2011/03/epos-print", IsNullable=false)]
    public partial class response
    {
        
        private bool successField;
        
        private bool successFieldSpecified;
        
        private string codeField;
        
        private uint statusField;
        
        private bool statusFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool success {
            get {
                return this.successField;
            }
            set {
                this.successField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool successSpecified {
            get {
                return this.successFieldSpecified;
            }
            set {
                this.successFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool statusSpecified {
            get {
                return this.statusFieldSpecified;
            }
            set {
                this.statusFieldSpecified = value;
            }
        }
    }
}
