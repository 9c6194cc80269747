/*
 * Holds settings for logging, HTTP and HTTPS ports and an HTTPS certificate, with the constructor
 * filling defaults that callers can overwrite through public setters.
 */
using Microsoft.Extensions.Logging;

namespace NorleZo.FiscalService
{
    public class ServiceConfigurationBase
    {
        public ServiceConfigurationBase()
        {
            LogName = "not specified.";
            LogLevelFilter = LogLevel.Debug;
            Portnumber = 5000;
            // The HTTPS port is preset to 5001 even though UseHttps and UseHttpsRedirection both
            // start false.
            PortnumberHttps = 5001;
            UseHttps = false;
            UseHttpsRedirection = false;
            LogEventLog = false;
        }

        public string LogName { get; set; }

        public LogLevel LogLevelFilter { get; set; }

        public bool LogEventLog { get; set; }

        public int Portnumber { get; set; }

        public int PortnumberHttps { get; set; }

        public bool UseHttps { get; set; }

        public bool UseHttpsRedirection { get; set; }

        /// <summary>
        /// The constructor does not set the certificate filename or password, so they stay null
        /// until assigned.
        /// </summary>
        public string HttpsCertificateFilename { get; set; }

        public string HttpsCertificatePassword { get; set; }
    }
}
