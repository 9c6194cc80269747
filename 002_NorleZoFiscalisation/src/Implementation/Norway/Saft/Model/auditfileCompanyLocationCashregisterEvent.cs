namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLocationCashregisterEvent
    {

        private string eventIDField;

        private string eventTypeField;

        private string transIDField;

        private string empIDField;

        private System.DateTime eventDateField;

        private string eventTimeField;

        private string eventTextField;

        private auditfileCompanyLocationCashregisterEventEventReport eventReportField;

        public string eventID
        {
            get
            {
                return this.eventIDField;
            }
            set
            {
                this.eventIDField = value;
            }
        }

        public string eventType
        {
            get
            {
                return this.eventTypeField;
            }
            set
            {
                this.eventTypeField = value;
            }
        }

        public string transID
        {
            get
            {
                return this.transIDField;
            }
            set
            {
                this.transIDField = value;
            }
        }

        public string empID
        {
            get
            {
                return this.empIDField;
            }
            set
            {
                this.empIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime eventDate
        {
            get
            {
                return this.eventDateField;
            }
            set
            {
                this.eventDateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public string eventTime
        {
            get
            {
                return this.eventTimeField;
            }
            set
            {
                this.eventTimeField = value;
            }
        }

        public string eventText
        {
            get
            {
                return this.eventTextField;
            }
            set
            {
                this.eventTextField = value;
            }
        }

        public auditfileCompanyLocationCashregisterEventEventReport eventReport
        {
            get
            {
                return this.eventReportField;
            }
            set
            {
                this.eventReportField = value;
            }
        }
    }
}
