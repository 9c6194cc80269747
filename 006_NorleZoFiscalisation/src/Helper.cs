using Newtonsoft.Json;

namespace NorleZo.Fiscalisation
{
    public static class Helper
    {
        /// <summary>
        /// Deep copy by a JSON round-trip of the object's runtime type (the client model's copy uses the
        /// BinaryFormatter, which .NET 10 no longer runs); only what is serialized is copied.
        /// </summary>
        public static T DeepClone<T>(this T obj)
        {
            if (obj == null)
                return default;

            return (T)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(obj), obj.GetType());
        }
    }
}
