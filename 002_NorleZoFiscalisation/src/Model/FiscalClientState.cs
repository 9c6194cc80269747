/*
 * State of a fiscal client: not initialized, initialized or decommissioned.
 */
namespace NorleZo.Fiscalisation.Model
{
    public enum FiscalClientState
    {
        NotInitialized,
        Initialized,
        Decommissioned
    }
}
