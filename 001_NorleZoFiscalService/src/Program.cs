/*
 * The entry point hands startup to MainBase, supplies the Startup class and adds environment
 * variables and command-line arguments to the configuration.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;

namespace NorleZo.FiscalService
{
    public class Program : ProgramServiceBase
    {

        public static void Main(string[] args)
        {
            var program = new Program();
            program.MainBase(args);
        }

        protected override IWebHostBuilder WebHostBuilder(IWebHostBuilder builder)
        {
            return builder.UseStartup<Startup>();
        }

        protected override ConfigurationBuilder ConfigBuilder(ConfigurationBuilder builder)
        {
            // ConfigurationBuilder appends sources in order, and later sources win for the same
            // key, so anything the base adds overrides these.
            builder.AddEnvironmentVariables();
            builder.AddCommandLine(CommandLineArgs);
            return base.ConfigBuilder(builder);
        }

    }
}
