/*
 * Object helpers: JSON serialization encoded as standard Base64 of the UTF-8 text, and an is-check
 * against a type parameter, which is false for null.
 */
using Newtonsoft.Json;
using System;
using System.Text;

namespace NorleZo.Common
{
    public static class ObjectExtension
    {
        public static string ToBase64Json(this object obj)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj)));
        }

        public static bool IsInheritedFromInterface<TInterface>(this object obj)
        {
            return obj is TInterface;
        }
    }
}
