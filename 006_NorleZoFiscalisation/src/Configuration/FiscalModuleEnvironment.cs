namespace NorleZo.Fiscalisation.Configuration;

/// <summary>
/// The values are implicit: Local is 0 and Cloud is 1. With no string converter this enum
/// serializes as a number.
/// </summary>
public enum FiscalModuleEnvironment
{
    /// <summary>
    /// Local
    /// </summary>
    Local,

    /// <summary>
    /// Cloud
    /// </summary>
    Cloud,

    /// <summary>
    /// Test: no connection to the cloud or to the real devices is made
    /// </summary>
    Test
}
