namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;

    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace = "http://financnasprava.sk/ekasa/schema/v2")]
    public class LocationDataCType
    {

        private object itemField;

        [XmlElement("Gps", typeof(GpsCType), Order = 0)]
        [XmlElement("Other", typeof(string), Order = 0)]
        [XmlElement("PhysicalAddress", typeof(PhysicalAddressSRCType), Order = 0)]
        public object Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }
    }
}
