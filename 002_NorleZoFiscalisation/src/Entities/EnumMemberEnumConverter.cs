/*
 * Converts strings to enum values by matching each member's EnumMemberAttribute value, ignoring
 * case. For example, a member marked with the value "foo-bar" is returned for "FOO-BAR".
 * Non-string input and unmatched strings fall through to the base EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Entities
{
    public class EnumMemberEnumConverter : EnumConverter
    {
        public EnumMemberEnumConverter(Type type) : base(type) { }
        public override object ConvertFrom(ITypeDescriptorContext context,  CultureInfo culture, Object value)
        {
            if (value is string) {
                try {
                    foreach (var name in Enum.GetNames(this.EnumType)) {
                        var member = this.EnumType.GetField(name);
                        if (member != null) {
                            // Single throws if a member checked before the match has no
                            // EnumMemberAttribute, and that exception is rethrown as a
                            // FormatException carrying the input string.
                            var attr = (EnumMemberAttribute) member.GetCustomAttributes(typeof (EnumMemberAttribute), true).Single();
                            if (((string) value).Equals(attr.Value, StringComparison.OrdinalIgnoreCase))
                            {
                                return Enum.Parse(this.EnumType, name, true);
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    throw new FormatException((string) value, ex);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
