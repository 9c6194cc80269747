/*
 * Device initialization stages, implicitly numbered 0 to 2 from Uninitialized.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Status;

public enum TseInitializationState
{
    Uninitialized,
    Initialized,
    Decommissioned
}
