/*
 * Contract for a keyed cache of fiscal modules that exposes its expiry interval and Try-style
 * lookup, add and removal.
 */
namespace NorleZo.Fiscalisation.ClientStatus;

public interface ICacheWithStatusReportInvoke
{
    double ExpireIntervalInMin { get; }

    bool TryGetValue(object key, out TrustedFiscalModule value);

    bool TryAdd(object key, TrustedFiscalModule value);

    bool TryRemove(object key, out TrustedFiscalModule value );
}
