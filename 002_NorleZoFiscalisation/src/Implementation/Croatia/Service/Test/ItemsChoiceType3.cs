namespace NorleZo.Fiscalisation.Implementation.Croatia.Service.Test
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73", IncludeInSchema=false)]
    public enum ItemsChoiceType3 {
        
        /// <remarks/>
        JirPD,
        
        /// <remarks/>
        ZastKodPD,
    }
}
