namespace NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog.EventCodes
{
    /// <summary>
    /// Whether a standard (NF203, NF525) requires an event to be logged: X, C, O, I or not used.
    /// </summary>
    public enum EventCodeMandatoryIndicator
    {
        NotUsed = 0,
        Mandatory = 1,
        MandatoryIfAvailable = 2,
        Optional = 3,
        Information = 4
    }
}
