/*
 * Type converter that maps a string to an enum member by comparing it, ignoring case, with each
 * member's EnumMemberAttribute value. Strings that match no attribute value, and values that are
 * not strings, are passed to the standard EnumConverter, which works with member names.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Entities
{
    public class EnumMemberEnumConverter : EnumConverter
    {
        public EnumMemberEnumConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string sValue = value as string;
            if (sValue != null)
            {
                try
                {
                    foreach (string str in Enum.GetNames(this.EnumType))
                    {
                        FieldInfo field = this.EnumType.GetField(str);
                        if (field != null)
                        {
                            // Indexing with [0] expects every member to carry EnumMemberAttribute;
                            // a member without one throws, and the catch turns that into a
                            // FormatException carrying the input text.
                            EnumMemberAttribute objA = (EnumMemberAttribute)field.GetCustomAttributes(typeof(EnumMemberAttribute), true)[0];
                            if (sValue.Equals(objA.Value, StringComparison.OrdinalIgnoreCase))
                            {
                                // Parses by the member name found, not by the input text. Example:
                                // a member Foo marked with Value "foo-x" is returned for the input
                                // "FOO-X".
                                return Enum.Parse(this.EnumType, str, true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new FormatException((string)value, ex);
                }
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
