namespace NorleZo.Fiscalisation.Implementation.Greece
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using NorleZo.Fiscalisation.Entities;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// Specifies the myDATA provider.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum MyDataProviderType
    {
        /// <summary>
        /// In order to use the respective Web Services, you can use either of them:
        /// <para><see href="https://mydata-dev.azurewebsites.net"/></para>
        /// (Swagger Page: <see href="https://mydata-dev.azurewebsites.net/swagger"/>)
        /// ---------
        /// <para><see href="https://mydataapidev.aade.gr/"/></para>
        /// (Swagger Page: <see href="http://www.aade.gr/sites/default/files/2020-12/mdv1.0.8_.pdf"/>)
        /// ---------
        /// <para><see href="https://mydatasubstapp.azurewebsites.net/"/></para>
        /// <para/>
        /// C) For use in Production environment (Live):
        /// Both above in A and B in Test environment are available in Production Environment too.
        /// ---------
        /// <para><see href="https://mydataapi.aade.gr/"/></para>
        /// </summary>
        [EnumMember(Value = "[0] = Primer")]
        Primer = 0,

        /// <summary>
        /// ImpactEPSILON:
        /// A)For use in Test environment: <br/>
        /// <para><see href="https://mydataapi.aade.gr/TimologioDev/"/></para>
        /// <para><see href="https://mydataapi.aade.gr/TimologioDevPreProd/"/></para>
        /// B)For use in Production environment:
        /// <para><see href="https://mydataapi.aade.gr/TimologioMyDataRC/"/></para>
        /// <para><see href="https://mydataapi.aade.gr/TimologioMyDataRCStop/"/></para>
        /// <para><see href="https://mydataapi.aade.gr/TimologioMyData/"/></para>
        /// </summary>        
        [EnumMember(Value = "[1] = Impact")]
        Impact = 1,

        // Named by the code but declared in no copy of this enum; numbered after the existing members.
        [EnumMember(Value = "[2] = EMMS")]
        EMMS = 2,
    }
}
