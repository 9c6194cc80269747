/*
 * Parses strings into an enum by comparing them, ignoring case, with each member's EnumMember
 * attribute value. Strings that match no value and all non-string input fall through to
 * EnumConverter's own parsing.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Entities
{
    /// <summary>
    /// Offers enum (de-)serialization based on EnumMemberAttribute
    /// </summary>
    public class EnumMemberEnumConverter : EnumConverter
    {
        public EnumMemberEnumConverter(Type type) : base(type)
        {
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string stringValue)
            {
                try
                {
                    foreach (var name in Enum.GetNames(EnumType))
                    {
                        var fieldInfo = EnumType.GetField(name);
                        if (fieldInfo != null)
                        {
                            // Single() needs exactly one EnumMemberAttribute on every member
                            // checked; one without it throws, and the catch below turns that into
                            // a FormatException for the whole conversion.
                            var enumMemberAttribute = (EnumMemberAttribute)fieldInfo.GetCustomAttributes(typeof(EnumMemberAttribute), true).Single();
                            if (stringValue.Equals(enumMemberAttribute.Value, StringComparison.OrdinalIgnoreCase))
                            {
                                return Enum.Parse(EnumType, name, true);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The original text becomes the message, and the cause is kept as the inner
                    // exception.
                    throw new FormatException(value as string, e);
                }
            }

            // Strings matching no attribute value come here, so a plain member name can still be
            // parsed by the base class.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
