namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicated that referenced PE is embedded in the current assembly.
    /// </summary>
    internal sealed partial class EmbeddedAttribute : System.Attribute { }
}
