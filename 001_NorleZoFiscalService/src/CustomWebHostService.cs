/*
 * Runs the web host as a Windows service and writes an information log entry before handing the
 * starting, started and stopping lifecycle events to the base WebHostService.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.WindowsServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace NorleZo.FiscalService
{
    /// <summary>
    /// Windows service host based on <see cref="WebHostService"/> which logs the lifecycle events of the service.
    /// </summary>
    public class CustomWebHostService : WebHostService
    {
        private ILogger _logger;

        public CustomWebHostService(IWebHost host) : base(host)
        {
            // The logger is resolved from the host's service provider, so logging must be
            // registered when the host is built; GetRequiredService throws otherwise.
            _logger = host.Services.GetRequiredService<ILogger<CustomWebHostService>>();
        }

        protected override void OnStarting(string[] args)
        {
            _logger.LogInformation("OnStarting method called.");
            base.OnStarting(args);
        }

        protected override void OnStarted()
        {
            _logger.LogInformation("OnStarted method called.");
            base.OnStarted();
        }

        protected override void OnStopping()
        {
            _logger.LogInformation("OnStopping method called.");
            base.OnStopping();
        }
    }
}
