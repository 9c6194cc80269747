namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// The German part of the module creator: it comes into the build with the Germany folder.
    /// </summary>
    public partial class FiscalModulCreator
    {
        /// <summary>
        /// The registered creator of Swissbit TSE communications; null when none is registered.
        /// </summary>
        public static Implementation.Germany.Tse.Swissbit.ISwissbitCreator SwissbitCreator =>
            ObjectCache.TryGetValue(nameof(SwissbitCreator), out var creator) ? creator as Implementation.Germany.Tse.Swissbit.ISwissbitCreator : null;
    }
}
