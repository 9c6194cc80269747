namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    /// <summary>
    /// notImplemented (3) is the value for anything outside the three kinds listed.
    /// </summary>
    public enum LithuaniaDocumentKind
    {
        fiscalReceipt = 0,      // 0 Fiskaliniai dokumentai (fiskaliniai čekiai)
        fiscalDay = 1,          // 1 Fiskalinės dienos dokumentai
        nonFiscalReceipt = 2,   // 2 Nefiskaliniai čekiai
        notImplemented = 3
    }
}
