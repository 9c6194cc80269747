/*
 * Makes JSON deserialization fill properties whose setters are non-public, on top of camel-case
 * naming, by marking such properties writable after the base resolver builds them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;
namespace NorleZo.Fiscalisation.ServiceClient
{
    /// <summary>
    /// Special ContractResolver to allow (de)serializing private members.
    /// </summary>
    public class ContractResolverWithPrivates : CamelCasePropertyNamesContractResolver
    {
        protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            var jsonProperty = base.CreateProperty(member, memberSerialization);

            if (!jsonProperty.Writable)
            {
                if (member is PropertyInfo propertyInfo)
                {
                    // Passing true makes GetSetMethod also return non-public setters, while
                    // properties with no setter at all stay unwritable.
                    var hasPrivateSetter = propertyInfo.GetSetMethod(true) != null;
                    jsonProperty.Writable = hasPrivateSetter;
                }
            }

            return jsonProperty;
        }
    }
}
