/*
 * Enum helpers: parsing that also accepts EnumMember attribute values, membership tests against a
 * list, and listing all values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace NorleZo.Common
{
    public static class EnumExtension
    {
        /// <summary>
        /// Normall Enum.Tryparse is done this is the same but checks whether the enumled isn't decorated with an "EnumMember" option.
        /// </summary>
        /// <typeparam name="TEnum"></typeparam>
        /// <param name="value"></param>
        /// <param name="outValue"></param>
        /// <returns></returns>
        public static bool TryParse<TEnum>(string value, out TEnum outValue) where TEnum : struct
        {
            // The standard parse runs first, so member names and numeric strings win over
            // attribute values.
            if (Enum.TryParse(value, out outValue)) return true;

            Type type = typeof(TEnum);
            // The fallback checks each member name for an EnumMemberAttribute whose Value equals
            // the input exactly, case included. The first match is parsed back by its name. When
            // nothing matches, false is returned and outValue keeps the default set by
            // Enum.TryParse.
            foreach (string item in Enum.GetNames(type))
            {
                EnumMemberAttribute attr = (EnumMemberAttribute)type.GetField(item).GetCustomAttributes(typeof(EnumMemberAttribute), true).SingleOrDefault();
                if (attr != null && attr.Value == value)
                {
                    outValue = (TEnum)Enum.Parse(type, item);
                    return true;
                }
            }

            return false;
        }

        public static bool In<TEnum>(this TEnum enumType, params TEnum[] enumList)
        {
            // A null or empty list gives false; matching uses Contains with default equality.
            if (enumList == null || enumList.Length == 0) return false;
            if (enumList.Contains(enumType)) return true;

            return false;
        }

        public static bool In<TEnum>(this TEnum enumType, List<TEnum> enumList) where TEnum : struct
        {
            if (enumList == null || enumList.Count == 0) return false;
            if (enumList.Contains(enumType)) return true;

            return false;
        }

        public static List<TEnum> GetEnumValues<TEnum>() where TEnum : struct
        {
            // Values come in the order Enum.GetValues returns them.
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>().ToList();
        }
    }
}
