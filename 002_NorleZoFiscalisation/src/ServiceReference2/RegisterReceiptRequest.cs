namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(AnonymousType=true, Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    [XmlRoot(Namespace="http://financnasprava.sk/ekasa/schema/v2", IsNullable=false)]
    public class RegisterReceiptRequest : RegisterReceiptRequestCType {
        
        public RegisterReceiptRequest() {
        }
    }
}
