/*
 * Describes the shape used to deserialize a SOAP 1.2 Fault element from the eKasa service. It
 * reads a numeric eKasa error code from an attribute, and the code, reason and detail from child
 * elements.
 */
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Slovakia.eKasa.MappingClasses
{
    [XmlRoot(ElementName = "Fault", Namespace = "http://www.w3.org/2003/05/soap-envelope")]
    public class EkasaFault
    {
        /// <summary>
        /// The error code is an attribute in the eKasa schema namespace on the Fault element
        /// itself, not a child element.
        /// </summary>
        [XmlAttribute("EkasaErrorCode", Namespace = "http://financnasprava.sk/ekasa/schema/v2")]
        public int EkasaErrorCode { get; set; }

        [XmlElement("Code", Namespace = "http://www.w3.org/2003/05/soap-envelope")]
        public FaultCode Code { get; set; }

        [XmlElement("Reason", Namespace = "http://www.w3.org/2003/05/soap-envelope")]
        public FaultReason Reason { get; set; }

        [XmlElement("Detail", Namespace = "http://www.w3.org/2003/05/soap-envelope")]
        public FaultDetail Detail { get; set; }
    }
}
