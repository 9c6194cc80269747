/*
 * Defines a non-inherited, single-use attribute that keeps its flags in a byte array.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single flag is wrapped in a one-element array.
        /// </summary>
        public NullableAttribute(byte flag) => NullableFlags = new byte[] { flag };
        /// <summary>
        /// The array is kept as passed, not copied.
        /// </summary>
        public NullableAttribute(byte[] flags) => NullableFlags = flags;
    }
}
