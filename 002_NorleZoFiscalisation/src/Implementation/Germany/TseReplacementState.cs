namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    /// Whether the TSE has to be replaced: not at all, at the next closing, or right away.
    /// </summary>
    public enum TseReplacementState
    {
        None,
        PendingReplacement,
        ImmediateReplacement
    }
}
