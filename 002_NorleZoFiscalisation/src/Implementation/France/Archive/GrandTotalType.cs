namespace NorleZo.Fiscalisation.Implementation.France.Archive
{
    /// <summary>
    /// The period a signed grand total closes.
    /// </summary>
    public enum GrandTotalType
    {
        Day = 0,
        Month = 1,
        Year = 2
    }
}
