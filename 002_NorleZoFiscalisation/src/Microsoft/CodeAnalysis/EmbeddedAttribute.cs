/*
 * Declares an attribute type that holds no data and takes no constructor arguments.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed partial class EmbeddedAttribute : System.Attribute
    {
        public EmbeddedAttribute() { }
    }
}
