/*
 * Internal definitions of the nullable-annotation attributes in System.Runtime.CompilerServices,
 * the namespace and names the C# compiler looks for; NullableAttribute carries a byte array and
 * NullableContextAttribute a single byte.
 */
namespace System.Runtime.CompilerServices
{
    // Allows one instance per target and is not inherited by derived types.
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field |
        AttributeTargets.GenericParameter | AttributeTargets.Parameter |
        AttributeTargets.Property | AttributeTargets.ReturnValue,
        AllowMultiple = false, Inherited = false)]
#pragma warning disable CA1019 // Define accessors for attribute arguments
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// Wraps the single byte in a one-element array so both constructors fill NullableFlags the
        /// same way.
        /// </summary>
        public NullableAttribute(byte b)
        {
            NullableFlags = new byte[] { b };
        }

        /// <summary>
        /// Assigns the given array as is, without copying it.
        /// </summary>
        public NullableAttribute(byte[] b)
        {
            NullableFlags = b;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public NullableContextAttribute(byte b)
        {
            Flag = b;
        }
    }
}
