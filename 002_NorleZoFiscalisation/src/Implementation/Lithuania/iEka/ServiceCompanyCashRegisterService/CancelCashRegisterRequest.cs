/*
 * Carries the two identifiers sent when a cash register is cancelled. XmlSerializer writes them as
 * elements in the service namespace declared on the type. Either value may be null, and a null
 * string element is then left out of the message.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyCashRegisterService {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cash-register.ieka.vmi.lt")]
    public class CancelCashRegisterRequest {
        
        private string cashRegisterRegistrationIDField;
        
        private string cashRegisterRegistrationNoField;
        
        /// <summary>
        /// Order 0 and 1 fix the element sequence as ID, then No. Once any member sets Order,
        /// XmlSerializer requires every serialized member to set one, so a new property needs its
        /// own Order.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string cashRegisterRegistrationID {
            get {
                return this.cashRegisterRegistrationIDField;
            }
            set {
                this.cashRegisterRegistrationIDField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string cashRegisterRegistrationNo {
            get {
                return this.cashRegisterRegistrationNoField;
            }
            set {
                this.cashRegisterRegistrationNoField = value;
            }
        }
    }
}
