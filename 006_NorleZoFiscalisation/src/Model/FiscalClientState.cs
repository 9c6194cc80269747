namespace NorleZo.Fiscalisation.Model;

/// <summary>
/// NotInitialized is the default value, so an unset field reads as not initialized.
/// </summary>
public enum FiscalClientState
{
    NotInitialized = 0,
    Initialized = 1,
    Decommissioned = 2
}
