/*
 * Keeps TrustedFiscalModule instances in a concurrent dictionary under arbitrary object keys and
 * periodically asks each one to report its client status. A one-shot timer first fires after
 * ExpireIntervalInMin minutes. Its handler takes a snapshot of the entries, calls
 * ReportClientStatus on each non-null module, and restarts the timer with the longer of
 * ExpireIntervalInMin and the largest StatusReportIntervalInMinutes it saw. Removing an entry
 * triggers one last report for that module. Dispose disposes the timer and empties the cache.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.Timers;

namespace NorleZo.Fiscalisation.ClientStatus;

public class DictionaryWithStatusReportInvoke : ICacheWithStatusReportInvoke, IDisposable
{
    private readonly System.Timers.Timer _timer;
    private readonly ConcurrentDictionary<object, TrustedFiscalModule> _fiscalModuleCache = new();
    private readonly ILogger _logger;
    private bool _disposedValue;

    public DictionaryWithStatusReportInvoke(ILogger logger, double expireIntervalInMin)
    {
        if (logger == null)
        {
            throw new ArgumentNullException(nameof(logger));
        }

        _logger = logger;
        this.ExpireIntervalInMin = expireIntervalInMin;

        _timer = new System.Timers.Timer(TimeSpan.FromMinutes(expireIntervalInMin).TotalMilliseconds );
        _timer.Elapsed += _ElapsedEventHandler;
        // Because AutoReset is off, the handler restarts the timer itself after changing the
        // interval, so two runs never overlap.
        _timer.AutoReset = false;
        _timer.Start();
    }

    ~DictionaryWithStatusReportInvoke()
    {
        Dispose(false);
    }

    public double ExpireIntervalInMin { get; private set; }

    public bool TryGetValue(object key, out TrustedFiscalModule value)
    {
        return _fiscalModuleCache.TryGetValue(key, out value);
    }

    public bool TryAdd(object key, TrustedFiscalModule value)
    {
        return _fiscalModuleCache.TryAdd(key, value);
    }

    public bool TryRemove(object key, out TrustedFiscalModule value)
    {
        bool result = _fiscalModuleCache.TryRemove(key, out value);
        if (result)
        {
            // A removed module reports its status one more time on the way out.
            value?.ReportClientStatus();
        }
        return result;
    }

    private void _ElapsedEventHandler(object sender, ElapsedEventArgs e)
    {
        // The loop works on a snapshot, so adds and removes made while it runs do not affect it.
        KeyValuePair<object, TrustedFiscalModule>[] array = _fiscalModuleCache.ToArray();
        double max = double.MinValue;

        foreach (KeyValuePair<object, TrustedFiscalModule> fm in array)
        {
            try
            {
                if (fm.Value == null)
                {
                    continue;
                }
                fm.Value.ReportClientStatus();
                // A module whose report throws skips this line, so its interval is not counted.
                max = Math.Max(fm.Value.StatusReportIntervalInMinutes, max);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(DictionaryWithStatusReportInvoke));
            }
        }

        // Example: with ExpireIntervalInMin 5 and modules at 3 and 10, the next run comes after 10
        // minutes. With an empty cache, max stays at MinValue and becomes 5 here.
        max = Math.Max(this.ExpireIntervalInMin, max);
        _timer.Interval = TimeSpan.FromMinutes(max).TotalMilliseconds;
        _timer.Start();
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            _timer?.Dispose();
            _fiscalModuleCache?.Clear();

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
