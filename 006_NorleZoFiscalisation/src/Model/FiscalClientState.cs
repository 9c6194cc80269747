namespace NorleZo.Fiscalisation.Model;

/// <summary>
/// NotInitialized is the default value, so an unset field reads as not initialized.
/// </summary>
public enum FiscalClientState
{
    NotInitialized = 0,
    Initialized = 1,
    Decommissioned = 2,
    NoTSEAvailable = 3, // used by Poland
    OkCentralUnitNone = 4, // used by Sweden
    Ready = 5, // used by Greece, Portugal
    ClientIsTest = 6, // used by Norway
}
