/*
 * Sets up the web host's services and request pipeline for the fiscal service. ConfigureServices
 * reads the AppSettings section and builds single shared cloud, IoT, monitoring, status-report and
 * cache objects. It wires them into one TrustedFiscalModuleService that DI creates on first
 * request, picks a certificate store by operating system, and optionally adds file-system
 * interface hosted services and Swagger. Configure depends on ConfigureServices having run first,
 * because it reads the AppSettings it filled. It then stacks CORS (only when AllowOrigins is set),
 * HSTS, optional HTTPS redirection, authentication, the exception handler, MVC, Swagger and
 * finally a static-file fallback that serves a front-end app's index.html for unmatched paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Middleware;
using NorleZo.FiscalService.Base.Swagger;
using NorleZo.FiscalService.CertificateStore;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.ClientStatus;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Monitoring;
using NorleZo.Fiscalisation.Model.ClientStatus;
using NorleZo.Fiscalisation.Signing;

using Swashbuckle.AspNetCore.SwaggerUI;

namespace NorleZo.FiscalService
{
    public class Startup
    {
        /// <summary>
        /// Kept so the Swagger setup can use the application name.
        /// </summary>
        private readonly IHostingEnvironment _hostingEnv;

        /// <summary>
        ///     Date from appsettings.json.
        /// </summary>
        private IConfiguration Configuration { get; }
        /// <summary>
        /// App settings form appsettings.json
        /// </summary>
        private AppSettings AppSettings { get; set; }
        /// <summary>
        /// Used for startup messages and handed to every service constructed in ConfigureServices.
        /// </summary>
        private readonly ILogger _logger;

        public static ITrustedCertificateStore TrustedCertificateStore;

        /// <summary>
        /// The debug message is written only when the Debug level is enabled, so its presence in
        /// the log shows that debug logging is active.
        /// </summary>
        public Startup(IHostingEnvironment env, IConfiguration configuration, ILogger<Startup> logger)
        {
            _hostingEnv = env;
            Configuration = configuration;
            _logger = logger;
            _logger.LogDebug("Debug logging enabled.");
        }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            // CORS services are registered only when AllowOrigins has a value; see _ConfigureCors.
            services = _ConfigureCors(services, Configuration);

            //add basic mvc functionality
            services.AddMvc(
                option =>
                    {
                        //SPA take over routing of 404 Not Found responses, but Mvc filters them as error -> prevent filtering
                        option.EnableEndpointRouting = false;
                        // A global AllowAnonymousFilter makes every MVC action skip authorization
                        // checks.
                        option.Filters.Add(new AllowAnonymousFilter());
                    })
                .AddNewtonsoftJson(
                    options => { options.SerializerSettings.Converters.Add(new StringEnumConverter(new CamelCaseNamingStrategy(true, true), true)); });

            //get the app settings configuration section
            var appSettingsConfiguration = Configuration.GetSection("AppSettings");

            //get the app settings
            services.Configure<AppSettings>(appSettingsConfiguration);

            //create the configuration provider with the default app settings location
            var configurationProvider = new NorleZo.Fiscalisation.Configuration.FileConfigurationProvider(Path.Combine("Config", "fiscalService.config.json"), _logger);
            // The same provider instance is also passed straight into TrustedFiscalModuleService
            // below, so DI consumers and the module service read one configuration source.
            services.AddSingleton<ConfigurationProviderBase>(configurationProvider);

            //read the app settings
            AppSettings = appSettingsConfiguration.Get<AppSettings>();

            // Needs AppSettings, read just above, for the proxy configuration. It is built eagerly
            // over the standard local store path.
            var cloudService = new CloudService(
                _logger,
                TrustedFiscalModule.GetStaticStandardLocalStorePath(),
                true,
                AppSettings.ProxyConfiguration);
            // Registered under its concrete type, so consumers must ask for CloudService itself.
            services.AddSingleton(cloudService);

            // Uses the same local store path as the cloud service.
            var iotService = new IotService(_logger, TrustedFiscalModule.GetStaticStandardLocalStorePath());
            services.AddSingleton(iotService);

            // The cast makes the registration key IMonitoringClient, not LocalMonitoringClient.
            // The client wraps the cloud service created above.
            var monitoringClient = new LocalMonitoringClient(cloudService) as IMonitoringClient;
            services.AddSingleton(monitoringClient);

            // Dodavanje Windows Certificate Store-a u dependency injection
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // On Windows, certificates come from the current user's store.
                services.AddWindowsCertificateStore(StoreLocation.CurrentUser);
            }
            else
            {
                // Dodavanje Protected AES Certificate Store-a u dependency injection (Linux/macOS)
                services.AddProtectedCertificateStore(
                    certificateStorageDirectory: "/app/Config/certificates",
                    applicationName: "FiscalService",
                    keyDirectory: "/app/Config/keys");
            }

            // Reports client status through the IoT service. The same instance is registered and
            // passed directly to the module service.
            var statusReporter = new IoTClientStatusReporter(iotService, _logger);
            services.AddSingleton<IClientStatusReporter>(statusReporter);

            // The module service uses this object as its per-client cache of fiscal modules.
            var cacheWithStatusReport = new DictionaryWithStatusReportInvoke(_logger, Constants.STATUS_REPORT_INTERVAL_IN_MIN);
            services.AddSingleton<ICacheWithStatusReportInvoke>(cacheWithStatusReport);

            //add the trusted fiscal module service
            services.AddSingleton<ITrustedFiscalModuleService>(
                s => new TrustedFiscalModuleService(
                    configurationProvider,
                    _logger,
                    cloudService,
                    iotService,
                    statusReporter,
                    cacheWithStatusReport,
                    monitoringClient));

            //add the app settings with the default settings location
            services.AddSingleton<IAppSettings>(AppSettings);

            // First source for a file-system interface: a path from AppSettings. The factory casts
            // the resolved ITrustedFiscalModuleService to the concrete class, which yields null
            // for any other implementation.
            if (!string.IsNullOrEmpty(AppSettings.FileSystemInterfacePath))
            {
                services.AddSingleton(s => new FileSystemInterface(AppSettings.FileSystemInterfacePath, _logger, s.GetRequiredService<ITrustedFiscalModuleService>() as TrustedFiscalModuleService));
                // The hosted service resolves the singleton, so the instance the host starts and
                // stops is the same one DI hands out.
                services.AddHostedService(s => s.GetRequiredService<FileSystemInterface>());
            }

            // Second source: a "fileSystemInterface" folder under the local store path. Its
            // existence is checked once, at startup.
            if (Directory.Exists(Path.Combine(TrustedFiscalModule.GetStaticStandardLocalStorePath(), "fileSystemInterface")))
            {
                services.AddSingleton(s => new FileSystemInterface(Path.Combine(TrustedFiscalModule.GetStaticStandardLocalStorePath(), "fileSystemInterface"), _logger, s.GetRequiredService<ITrustedFiscalModuleService>() as TrustedFiscalModuleService));
                services.AddHostedService(s => s.GetRequiredService<FileSystemInterface>());
            }

            // SWAGGER: Register the Swagger generator, defining 1 or more Swagger documents
            services.AddSwaggerGen(c =>
            {
                // Uses the hosting environment's application name for the generated Swagger
                // document.
                SwaggerGenerator.GenerateSwagger(c, _hostingEnv.ApplicationName);

                SwaggerEnumDescriptions.Add(c);
            });
            //  This setting enables the support of Newtonsoft.Json in Swagger and provides serializers for Newtonsoft.Json types within the aspnet core spec document.
            services.AddSwaggerGenNewtonsoftSupport();

        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IHostingEnvironment env, ILoggerFactory loggerFactory)
        {
            // Uses the same AllowOrigins test as _ConfigureCors, so the middleware is added only
            // when a default policy was registered.
            var hasOrigins = !string.IsNullOrEmpty(Configuration.GetValue<string>("AllowOrigins"));
            if (hasOrigins)
            {
                app.UseCors();
            }

            if (env.IsDevelopment())
                app.UseHsts();
            else
                app.UseHsts();

            // HTTPS redirection finds its target port through the "https_port" setting that
            // ProgramServiceBase sets when HTTPS is enabled.
            if (AppSettings.UseHttpsRedirection)
            {
                app.UseHttpsRedirection();
            }

            app.UseAuthentication();

            // Global exception handler
            app.ConfigureGlobalExceptionHandler();

            // MVC runs before the static-file steps, so API routes are matched first and only
            // unmatched requests flow on.
            app.UseMvc();
            // Must come before UseStaticFiles in _UseMultiSPAStaticFiles, because it only rewrites
            // a folder request to its default file, which the static-file middleware then serves.
            app.UseDefaultFiles();
            app.UseSwagger();
            app.UseSwaggerUI(delegate (SwaggerUIOptions c)
            {
               // Points the UI at the JSON document that UseSwagger serves for "v1".
               c.SwaggerEndpoint("/swagger/v1/swagger.json", "NorleZo Fiscalisation Service");
               // Shows all operations collapsed when the UI opens.
               c.DocExpansion(DocExpansion.None);
            });
            // Added last so the fallback sees every request the earlier middleware left
            // unanswered.
            _UseMultiSPAStaticFiles(app);
        }

        /// <summary>
        /// Returns the collection unchanged when AllowOrigins is missing or empty.
        /// </summary>
        private static IServiceCollection _ConfigureCors(IServiceCollection services, IConfiguration configuration)
        {
            var allowOrigins = configuration.GetValue<string>("AllowOrigins");
            if (string.IsNullOrEmpty(allowOrigins))
            {
                return services;
            }
            allowOrigins = allowOrigins.Trim();
            services.AddCors(options =>
            {
                options.AddDefaultPolicy(p =>
                {
                    // Any header and any method is allowed for the accepted origins.
                    p.AllowAnyHeader();
                    p.AllowAnyMethod();

                    // Only the exact value "*" allows every origin.
                    if (allowOrigins.Equals("*"))
                    {
                        p.AllowAnyOrigin();
                    }
                    else
                    {
                        // Example: "originA; ;originB" splits, is trimmed and filtered to
                        // ["originA", "originB"], so stray semicolons and spaces are ignored.
                        var split = allowOrigins.Split(';')
                            .Select(e => e.Trim())
                            .Where(e => !string.IsNullOrEmpty(e)).ToArray();
                        p.WithOrigins(split);
                    }
                });
            });

            return services;
        }

        /// <summary>
        /// Serves several single-page apps from subfolders of the web root and falls back to each
        /// app's index.html for client-side routes.
        /// </summary>
        private static void _UseMultiSPAStaticFiles(IApplicationBuilder app)
        {
            // https://stackoverflow.com/questions/46877909/serving-multiple-static-spa-in-same-kestrel-web-app
            // https://stackoverflow.com/questions/46878035/serving-multiple-static-spa-in-same-kestrel-web-app-second-app-not-loading
            // https://stackoverflow.com/questions/48243514/static-file-middleware-and-spa-fallback/48486013#48486013
            // https://stackoverflow.com/questions/48076640/net-core-vue-3-one-fallback-to-index-html-and-static-files-added-by-middleware

            var env = app.ApplicationServices.GetRequiredService<IWebHostEnvironment>();
            // An app root is a top-level folder of the web root that contains index.html. The list
            // is built once at startup, so folders added later are not recognised.
            var appRoots = Directory.GetDirectories(env.WebRootPath)
                .Where(dir => File.Exists(Path.Combine(dir, "index.html")))
                .Select(dir => Path.GetFileName(dir))
                .ToArray();

            // Existing files are served directly; only requests that find no file reach the
            // fallback below.
            app.UseStaticFiles();
            app.Use(async (context, next) =>
            {
                // The path is captured before the rest of the pipeline runs, so later middleware
                // cannot change what the fallback inspects.
                var originalPath = context.Request.Path.Value ?? string.Empty;
                await next();

                // A 404 from the API or Swagger passes through unchanged.
                if (originalPath.StartsWith("/api", StringComparison.OrdinalIgnoreCase) ||
                    originalPath.StartsWith("/swagger", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                // Acts only on a 404 whose response has not started, because headers and status
                // cannot be changed once sending has begun.
                if (context.Response.HasStarted || context.Response.StatusCode != StatusCodes.Status404NotFound)
                {
                    return;
                }

                // Example: "/fiscal-guard/settings/user" gives root "fiscal-guard" and file
                // "user". For "/", parts is empty and root stays null.
                var parts = originalPath.Split('/', StringSplitOptions.RemoveEmptyEntries);
                var root = parts?.Length > 0 ? parts[0] : null;
                var file = parts?.Length > 0 ? parts[parts.Length - 1] : null;

                // A missing or unknown first segment is redirected to the fiscal-guard app.
                if (root == null || !appRoots.Contains(root, StringComparer.OrdinalIgnoreCase))
                {
                    context.Response.Redirect("/fiscal-guard/");
                    return;
                }

                // A last segment containing a dot keeps its 404, so a missing asset such as
                // "main.js" is not answered with HTML.
                if (!string.IsNullOrEmpty(file) && file.Contains("."))
                {
                    if (file.IndexOf(".") == 0 || file.LastIndexOf(".") < file.Length)
                    {
                        context.Response.StatusCode = StatusCodes.Status404NotFound;
                        return;
                    }
                }

                // Example: root "fiscal-guard" reads "fiscal-guard/index.html". It exists because
                // the root passed the app-roots check.
                var fallbackPath = $"{root}/index.html";
                var fallback = env.WebRootFileProvider.GetFileInfo(fallbackPath);

                // The 404 is replaced with 200 so the browser loads the app and its client-side
                // router handles the path.
                context.Response.StatusCode = StatusCodes.Status200OK;
                context.Response.ContentType = "text/html; charset=utf-8";
                using (var stream = fallback.CreateReadStream())
                {
                    await stream.CopyToAsync(context.Response.Body);
                }
            });
        }
    }
}
