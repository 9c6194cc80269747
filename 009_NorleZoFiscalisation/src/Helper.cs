/*
 * Makes a deep copy of an object by binary-serializing it into a memory stream, rewinding, and
 * deserializing a new instance.
 */
namespace NorleZo.Fiscalisation
{
    public static class Helper
    {
        public static T DeepClone<T>(this T obj)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(ms, obj);
                ms.Position = 0;

                return (T)formatter.Deserialize(ms);
            }
        }
    }
}
