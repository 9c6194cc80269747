using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService
{
    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://service-company.ieka.vmi.lt")]
    public partial class CancelSecurityModuleIntermediateCertificateRequest
    {
        private string certIDField;

        [XmlElementAttribute(Order = 0)]
        public string certID
        {
            get
            {
                return this.certIDField;
            }
            set
            {
                this.certIDField = value;
            }
        }
    }
}
