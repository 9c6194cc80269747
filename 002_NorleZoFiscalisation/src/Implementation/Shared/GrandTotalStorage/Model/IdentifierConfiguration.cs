/*
 * Per-identifier option: when true, StoreGrandTotal rejects timestamps older than the last stored
 * one.
 */
namespace NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage.Model;

public class IdentifierConfiguration(bool ensureAscendingTime)
{
    public bool EnsureAscendingTime { get; private set; } = ensureAscendingTime;
}
