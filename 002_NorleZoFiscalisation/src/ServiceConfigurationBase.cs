/*
 * Holds hosting and logging settings for a service. The constructor sets the defaults: Debug-level
 * logging, HTTP on port 5000 and HTTPS on port 5001, with HTTPS and redirection both turned off.
 */
using Microsoft.Extensions.Logging;

namespace NorleZo.Fiscalisation
{
    public class ServiceConfigurationBase
    {
        public ServiceConfigurationBase()
        {
            LogName = "not specified.";
            LogLevelFilter = LogLevel.Debug;
            Portnumber = 5000;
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
        /// The certificate filename and password have no default and stay null unless they are
        /// assigned.
        /// </summary>
        public string HttpsCertificateFilename { get; set; }
        public string HttpsCertificatePassword { get; set; }
    }
}
