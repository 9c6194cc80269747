namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// The values are implicit, starting at 0; inserting a member renumbers every member after it.
    /// </summary>
    public enum PlatformType
    {
        Windows,
        Linux,
        Android,
        Ios,        
        Undefined, // used by Lithuania
        OfflineQuaviza, // used by Sweden
        DotNET, // used by Norway
    }
}
