/*
 * Response to a query for the cash registers a service company serves. It carries an operation
 * status, an error object, a page of CashRegisterRegistration entries and paging totals.
 * XmlSerializer reads the elements in the Order set on each property. Reference members stay null
 * when their elements are absent. The two int totals are paired with "...Specified" flags, so 0
 * can be told apart from a missing value.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyCashRegisterService {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class GetServicedUserCashRegistersResponse {
        
        private OperationStatus statusField;
        
        /// <summary>
        /// Reference-typed, so it stays null when the response has no error element.
        /// </summary>
        private Error errorField;
        
        private CashRegisterRegistration[] cashRegisterRegistrationsField;
        
        private int totalPagesField;
        
        private bool totalPagesFieldSpecified;
        
        private int totalElementsField;
        
        private bool totalElementsFieldSpecified;
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public OperationStatus status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public Error error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
        
        /// <summary>
        /// XmlArray gives a wrapper element holding one child per entry. The child name comes from
        /// XmlArrayItem, not from the property. IsNullable=false means null entries are omitted
        /// rather than written as nil elements. Callers should check the array for null before
        /// iterating.
        /// </summary>
        [global::System.Xml.Serialization.XmlArrayAttribute(Order=2)]
        [global::System.Xml.Serialization.XmlArrayItemAttribute("cashRegisterRegistration", IsNullable=false)]
        public CashRegisterRegistration[] cashRegisterRegistrations {
            get {
                return this.cashRegisterRegistrationsField;
            }
            set {
                this.cashRegisterRegistrationsField = value;
            }
        }
        
        /// <summary>
        /// Defaults to 0 when the element is missing. Only totalPagesSpecified distinguishes "no
        /// pages" from "not reported".
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int totalPages {
            get {
                return this.totalPagesField;
            }
            set {
                this.totalPagesField = value;
            }
        }
        
        /// <summary>
        /// Set true by XmlSerializer when totalPages is read, and must be true for totalPages to be
        /// written.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool totalPagesSpecified {
            get {
                return this.totalPagesFieldSpecified;
            }
            set {
                this.totalPagesFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Same int-with-flag pattern as totalPages: the value reads 0 unless
        /// totalElementsSpecified is true.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int totalElements {
            get {
                return this.totalElementsField;
            }
            set {
                this.totalElementsField = value;
            }
        }
        
        /// <summary>
        /// Presence flag for totalElements. XmlIgnore keeps it out of the XML.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool totalElementsSpecified {
            get {
                return this.totalElementsFieldSpecified;
            }
            set {
                this.totalElementsFieldSpecified = value;
            }
        }
    }
}
