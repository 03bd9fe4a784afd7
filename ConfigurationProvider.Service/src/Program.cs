using System.Diagnostics;
using System.Reflection;
using Akka.Hosting;
using Akka.Logger.Serilog;
using ConfigurationProvider.Service;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

/// <summary>
/// Start of the "Ixdalin.ConfigurationProvider" service: one actor system holds every actor that
/// meets on its event stream, from the camera export watcher to the DMS.
/// </summary>
internal class Program
{
    static async Task Main(string[] args)
    {
        var environment = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");
        // Anything other than exactly "Development" (case-sensitive) counts as production,
        // including an unset variable. For example, "development" loads appsettings.json.
        bool IsProduction = string.IsNullOrEmpty(environment) || !environment.Equals("Development");
        var host = Host.CreateDefaultBuilder(args)
            .ConfigureAppConfiguration((hostingContext, config) =>
            {
                // Only one JSON file is loaded, not a base file plus an overlay, and it must
                // exist.
                var fileName = IsProduction ? "appsettings.json" : $"appsettings.{environment}.json";
                // BaseDirectory ends with a separator, so GetParent returns that same folder. For
                // example, C:\svc\bin\ gives C:\svc\bin.
                config.SetBasePath(Directory.GetParent(AppContext.BaseDirectory).FullName)
                .AddJsonFile(fileName, optional: false, reloadOnChange: true);
            })
            .ConfigureServices((context, services) =>
            {
                services.AddHttpClient();
                services.AddAkka("ConfigurationProvider", (builder, provider) =>
                {
                    builder.ConfigureLoggers(setup =>
                    {
                        // The default Akka logger is removed, so Akka logs only through Serilog,
                        // at Info and above.
                        setup.ClearLoggers();
                        setup.LogLevel = Akka.Event.LogLevel.InfoLevel;
                        setup.AddLogger<SerilogLogger>();
                    })
                    .WithActors((system, registry) =>
                    {
                        ConfigurationProviderActors.Create(system, context.Configuration,
                            provider.GetRequiredService<IHttpClientFactory>());
                    });
                });
            })
            .UseSerilog((context, loggerConfiguration) =>
            {
                loggerConfiguration.ReadFrom.Configuration(context.Configuration);
            }).UseWindowsService()
            .Build();

        // Build has already run UseSerilog, which also sets the static Log.Logger these calls
        // write to.
        try
        {
            string appName = "Ixdalin.ConfigurationProvider";
            Assembly participantAssembly = Assembly.GetEntryAssembly();
            Log.Information("{AppName} App Version: {version}", appName, participantAssembly.GetName().Version.ToString());
            Log.Information("{AppName} Product version: {version}", appName, FileVersionInfo.GetVersionInfo(participantAssembly.Location).ProductVersion);
        }
        catch (Exception ex)
        {
            Log.Information("Assembly Issue");
            Log.Information(ex.InnerException?.Message ?? ex.Message);
        }
        await host.RunAsync();
    }
}
