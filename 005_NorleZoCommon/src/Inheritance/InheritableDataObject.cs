using System;
using System.Linq;

namespace NorleZo.Common.Inheritance
{
    /// <summary>
    /// InheritableDataObject defines a smart way for extending POCO as a member of a collection.
    /// For example: a user account override parental settings that are handled on group entity.
    /// </summary>
    public abstract class InheritableDataObject
    {
        /// <summary>
        /// Applies inheritance from a given instance; policies/permissions and other optional settings.
        /// </summary>
        public void ApplyInheritanceFrom<TType>(TType source) where TType : class
        {
            // Exact runtime types must match; a subclass instance is rejected even though it has
            // the same properties.
            if (source.GetType() != this.GetType())
            {
                throw new InvalidOperationException("Source object must be of same type.");
            }

            var properties = source.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

            foreach (var prop in properties)
            {
                if (prop.CanWrite && prop.CanRead)
                {
                    object value = prop.GetValue(source);
                    // Null values are skipped, so the source only overrides what it sets;
                    // value-type properties always copy, even at their default.
                    if (value != null)
                    {
                        prop.SetValue(this, value);
                    }
                }
            }

        }
    }
}
