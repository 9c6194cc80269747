using System;
using System.ComponentModel;

namespace Microsoft.CodeAnalysis
{
#pragma warning disable IDE1006

    /// <summary>
    /// Marks types that are embedded in this assembly. The nullable attributes below use it so they
    /// stay internal to this assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    internal sealed partial class EmbeddedAttribute : Attribute
    {
    }

#pragma warning restore IDE1006
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Synthesized attribute that is added to emitted assemblies if any method has nullable annotations.
    /// This attribute is only synthesized if the framework on which the program compiles
    /// does not contain a definition for System.Runtime.CompilerServices.NullableAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
       AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    [Microsoft.CodeAnalysis.Embedded()]
    internal sealed partial class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single byte states the nullability for the whole annotated type.
        /// </summary>
        public NullableAttribute(byte a)
        {
            NullableFlags = new byte[] { a };
        }

        /// <summary>
        /// One flag per type position, for generic or nested types.
        /// </summary>
        public NullableAttribute(byte[] a)
        {
            NullableFlags = a;
        }
    }

    /// <summary>
    /// Synthesized attribute that is added to emitted assemblies if any method has nullable annotations.
    /// This attribute is only synthesized if the framework on which the program compiles
    /// does not contain a definition for <see cref="System.Runtime.CompilerServices.NullableContextAttribute"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    [Microsoft.CodeAnalysis.Embedded()]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        /// <summary>
        /// Sets the default nullability for members inside the annotated scope.
        /// </summary>
        public NullableContextAttribute(byte a)
        {
            Flag = a;
        }
    }
}
