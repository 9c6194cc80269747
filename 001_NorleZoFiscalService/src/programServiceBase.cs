/*
 * Provides the shared program entry logic. It decides between running as a Windows service or as a
 * console app, builds a Kestrel web host from appsettings.json, publishes the certificate store to
 * a static holder, and runs the host. Subclasses may override ConfigBuilder and LoadConfiguration
 * to change how settings are read. They must implement WebHostBuilder, which gets the last say on
 * the builder before MainBase builds the host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using NLog.Web;

using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;

namespace NorleZo.FiscalService
{
    public abstract class ProgramServiceBase
    {
        /// <summary>
        /// Holds the arguments without "--console". It is set in MainBase and stays null until
        /// then.
        /// </summary>
        protected string[] CommandLineArgs;

        #region For Startup

        /// <summary>
        ///     Date from appsettings.json.
        /// </summary>
        public ServiceConfigurationBase Configuration { get; private set; }

        #endregion

        /// <summary>
        /// Hook for subclasses to add configuration sources before the configuration is built; by
        /// default it adds none.
        /// </summary>
        protected virtual ConfigurationBuilder ConfigBuilder(ConfigurationBuilder builder)
        {
            return builder;
        }

        /// <summary>
        ///     Hook do customise configuration loading. Default: bind ':AppSettings' section in to object
        /// </summary>
        /// <param name="configuration">Untyped configuration loaded form appsettings.json</param>
        protected virtual ServiceConfigurationBase LoadConfiguration(IConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            var config = new ServiceConfigurationBase();
            // Keys missing from the AppSettings section keep ServiceConfigurationBase's defaults.
            configuration.Bind("AppSettings", config);
            return config;
        }

        #region Build WebHost

        public void MainBase(string[] args)
        {
            // Runs as a service unless a debugger is attached or "--console" is passed; either one
            // gives console mode.
            IsService = !Debugger.IsAttached &&
                        !args.Contains("--console");

            // As a service, the working directory becomes the executable's folder, so relative
            // paths such as appsettings.json and "Config" resolve there.
            if (IsService) Directory.SetCurrentDirectory(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));

            CommandLineArgs = args.Where(x => x != "--console").ToArray();

            var builder = _BuildWebHost(args.Where(x => x != "--console").ToArray());

            var host = builder.Build();
            // Resolved after Build and before Run, so the static holder is filled before any
            // request is served.
            StaticTrustedCertificateStore.TrustedCertificateStore = host.Services.GetRequiredService<NorleZo.Fiscalisation.Signing.ITrustedCertificateStore>();

            if (IsService)
            {
                // ServiceBase.Run blocks until the Windows service stops.
                var service = new CustomWebHostService(host);
                ServiceBase.Run(service);
            }
            else
            {
                host.Run();
            }
        }
        protected IConfiguration _ReadAppSettings()
        {
            var configBuilder = new ConfigurationBuilder();
            configBuilder
                .SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("appsettings.json", optional: true, reloadOnChange: !RuntimeInformation.IsOSPlatform(OSPlatform.OSX));

            // The subclass hook may add sources before Build.
            return ConfigBuilder(configBuilder).Build();
        }

        protected IWebHostBuilder _BuildWebHost(string[] args)
        {
            var programmConfiguration = _ReadAppSettings();
            var config = LoadConfiguration(programmConfiguration);
            // A subclass override that returns null stops startup here.
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            var webHostBuilder = new WebHostBuilder()
            .ConfigureServices(serviceCollection => { serviceCollection.AddScoped<IConfiguration>(x => programmConfiguration); })
                .ConfigureLogging((hostingContext, logging) =>
                {
                    logging.AddConfiguration(programmConfiguration.GetSection("Logging"));

                    // log to console if run as console app and not service
                    if (!IsService)
                    {
                        logging.AddConsole();
                    }

                    if (Debugger.IsAttached)
                        logging.AddDebug();

                    // LogName is used both as the event log name and as its source.
                    if (config.LogEventLog)
                    {
                        logging.AddEventLog(new Microsoft.Extensions.Logging.EventLog.EventLogSettings
                        {
                            LogName = config.LogName,
                            SourceName = config.LogName
                        });
                    }
                }).UseContentRoot(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                  .UseWebRoot(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "wwwroot"))
                .UseNLog()
                .UseKestrel(
                options =>
                    {
                        // Listens only on the loopback address, so the plain HTTP port is not
                        // reachable from other machines.
                        options.Listen(IPAddress.Loopback, config.Portnumber);
                        if (config.UseHttps)
                        {
                            options.Listen(IPAddress.Loopback, config.PortnumberHttps, listenOptions =>
                            {
                                // The HTTPS endpoint loads its certificate from a file and
                                // password in the settings and serves HTTP/1 only.
                                listenOptions.UseHttps(config.HttpsCertificateFilename, config.HttpsCertificatePassword);
                                listenOptions.Protocols = HttpProtocols.Http1;
                            });
                        }
                    });

            if (config.UseHttps)
            {
                // HTTPS redirection in Startup reads this setting to find its target port.
                webHostBuilder = webHostBuilder.UseSetting("https_port", config.PortnumberHttps.ToString());
            }

            // The subclass finishes the builder, and its return value is what MainBase builds.
            return WebHostBuilder(webHostBuilder);
        }

        protected abstract IWebHostBuilder WebHostBuilder(IWebHostBuilder builder);

        /// <summary>
        /// Set in MainBase before _BuildWebHost runs, so the logging setup sees the final value.
        /// </summary>
        public bool IsService { get; private set; }
        #endregion
    }
}
