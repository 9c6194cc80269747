using System.Collections.Generic;
using System.Xml.Serialization;

#nullable enable

namespace NorleZo.Fiscalisation.Implementation.Slovakia.eKasa.MappingClasses;

/// <inheritdoc />
public class FaultCode
{
    /// <inheritdoc />
    [XmlElement("Value", Namespace = "http://www.w3.org/2003/05/soap-envelope")]
    public string? Value { get; set; }
}

/// <inheritdoc />
public class FaultReason
{
    /// <inheritdoc />
    [XmlElement("Text", Namespace = "http://www.w3.org/2003/05/soap-envelope")]
    public string? Text { get; set; }
}

/// <inheritdoc />
public class FaultDetail
{
    /// <inheritdoc />
    [XmlElement("ValidationError", Namespace = "http://springframework.org/spring-ws")]
    public List<string> ValidationErrors { get; set; }
}
