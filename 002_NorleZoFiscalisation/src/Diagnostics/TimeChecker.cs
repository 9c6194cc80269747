/*
 * Checks that the local clock agrees with the cloud clock: TimeChecker asks the cloud for its
 * current UTC ticks, compares them with a window around the local request time, logs and throws
 * when outside it, then skips further requests for two hours. EmptyTimeChecker turns the check
 * into a no-op, and TimeCheckerFactory chooses between the two by environment, passing the same
 * country tolerance to both.
 */
using System;
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation;

namespace NorleZo.Fiscalisation.Diagnostics
{
    /// <summary>
    /// Class for checking time between client and server.
    /// </summary>
    public class TimeChecker
    {
        /// <summary>
        /// Minimum gap between two real cloud requests; CheckTime returns early while less than
        /// this has passed since _lastCheckTime.
        /// </summary>
        private const double TIME_INTERVAL_HOURS = 2;

        private readonly ILogger _logger;
        private readonly int _maxAllowedTimeDiffMilliSeconds;
        private readonly Guid _clientId;
        private readonly bool _timeSynchronizationNecessary;
        private readonly RestServiceBasicClient<ApiErrorModel> _restClient;
        /// <summary>
        /// Null until the first check; set after each request, even a failed one, so a failure also
        /// pauses checks for the interval.
        /// </summary>
        private DateTime? _lastCheckTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeChecker"/> class.
        /// </summary>
        /// <param name="logger">The logger to log messages.</param>
        /// <param name="timeSynchronizationDifference">Milliseconds difference for time synchronization.</param>
        /// <param name="clientId">The client id for logging.</param>
        /// <param name="timeSynchronizationNecessary">Flag indicating whether time synchronization is necessary.</param>
        public TimeChecker(ILogger logger, int timeSynchronizationDifference, Guid clientId, bool timeSynchronizationNecessary)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            // The tolerance must be at least one millisecond; the factory passes it for every
            // environment, so this also applies to EmptyTimeChecker.
            if (timeSynchronizationDifference < 1)
            {
                throw new ArgumentException("timeSynchronizationDifference must be greater than 0");
            }

            _logger = logger;
            _maxAllowedTimeDiffMilliSeconds = timeSynchronizationDifference;
            _clientId = clientId;
            _timeSynchronizationNecessary = timeSynchronizationNecessary;

            _restClient = new RestServiceBasicClient<ApiErrorModel>(NorleZoCloudUrl.PresignedFunctionUrl, _logger, "TimeChecker", 0, null);
        }

        /// <summary>
        /// Check if date on client and date on server stay in range. Else throw exception.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"/>
        public virtual void CheckTime()
        {
            // Without required synchronisation no request is made and _lastCheckTime stays null.
            if (!_timeSynchronizationNecessary)
            {
                return;
            }

            if (_lastCheckTime.HasValue
                && DateTime.UtcNow - _lastCheckTime.Value < TimeSpan.FromHours(TIME_INTERVAL_HOURS))
            {
                // time check was done less than 2 hours ago -> no new check necessary
                return;
            }

            _CheckTimeImplementation();
        }

        private void _CheckTimeImplementation()
        {
            var beforeMeasurementUtc = DateTime.UtcNow;
            // Defaults to the local time, so when the request fails the difference is zero and the
            // range check passes; the failure is only logged.
            var serverDateUtc = beforeMeasurementUtc;
            try
            {
                // The answer is read as DateTime ticks in UTC; ticks outside the DateTime range
                // make the constructor throw, which the catch below also only logs.
                var serverDateUtcTicks = _restClient.Get<long>("SystemUtcTicks");
                serverDateUtc = new DateTime(serverDateUtcTicks, DateTimeKind.Utc);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Error check for time for client {_clientId}");
            }

            var afterMeasurementUtc = DateTime.UtcNow;

            // Recorded before the range check, so the two-hour pause starts even when the check
            // throws.
            _lastCheckTime = DateTime.UtcNow;

            // The allowed server range is widened by the request duration: with a request taking
            // 200 ms and a maximum of 5000 ms, server times from 5000 ms before the request start
            // to 5200 ms after it pass.
            if (beforeMeasurementUtc.AddMilliseconds(-_maxAllowedTimeDiffMilliSeconds) > serverDateUtc
                || serverDateUtc > afterMeasurementUtc.AddMilliseconds(_maxAllowedTimeDiffMilliSeconds))
            {
                _logger.LogError(
                    "{ClassName} Time difference with cloud is too high. Maximum allowed is {MaxAllowedTimeDiffMilliSeconds}. before measurement: {Before}, after measurement: {After}, server time: {ServerDate}"
                    , nameof(TimeChecker)
                    , _maxAllowedTimeDiffMilliSeconds
                    , beforeMeasurementUtc
                    , afterMeasurementUtc
                    , serverDateUtc
                );


                // Reached only through CheckTime, which returns early when this flag is false, so
                // a too-large difference always throws after logging.
                if (_timeSynchronizationNecessary)
                {
                    throw new ArgumentOutOfRangeException($"Time difference with cloud is too high. Maximum allowed is {_maxAllowedTimeDiffMilliSeconds}. before measurement: {beforeMeasurementUtc}, after measurement: {afterMeasurementUtc}, server time: {serverDateUtc}");
                }
            }
        }
    }

    /// <summary>
    /// CheckTime does nothing here, but the base constructor still runs, so its argument checks
    /// apply and the REST client is still created.
    /// </summary>
    internal class EmptyTimeChecker : TimeChecker
    {
        public EmptyTimeChecker(ILogger logger, int timeSynchronizationDifference, Guid clientId, bool timeSynchronizationNecessary) : base(logger, timeSynchronizationDifference, clientId, timeSynchronizationNecessary)
        {            
        }

        public override void CheckTime()
        {
            
        }
    }

    internal static class TimeCheckerFactory
    {
        public static TimeChecker Create(ILogger logger, IFiscalCountryProperties countryProperties, Guid clientId, FiscalModuleEnvironment environment)
        {
            TimeChecker timeChecker;

            // Only the locally installed client gets a real time check against the cloud.
            if (environment == FiscalModuleEnvironment.Local)
            {
                timeChecker = new TimeChecker(logger, countryProperties.TimeSynchronizationDifference, clientId, countryProperties.TimeSynchronizationNecessary);
            }
            else
            {
                timeChecker = new EmptyTimeChecker(logger, countryProperties.TimeSynchronizationDifference, clientId, countryProperties.TimeSynchronizationNecessary);
            }

            return timeChecker;
        }
    }
    
}
