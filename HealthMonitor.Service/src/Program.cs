using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Akka.Cluster.Hosting;
using Akka.Hosting;
using Akka.Logger.Serilog;
using Akka.Remote.Hosting;
using Akka.Serialization;
using HealthMonitor.Service;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

/// <summary>
/// Start of the "Ixdalin.HealthMonitor" service: a node of the "SystemManagement" cluster that polls its health
/// providers and publishes their metrics and states.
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
                var fileName = IsProduction ? "appsettings.json" : $"appsettings.{environment}.json";
                // BaseDirectory ends with a separator, so GetParent returns that same folder, and
                // config.hocon below is read from there too.
                config.SetBasePath(Directory.GetParent(AppContext.BaseDirectory).FullName)
                .AddJsonFile(fileName, optional: false, reloadOnChange: true);
                // Added last, so command-line values override the JSON values.
                config.AddCommandLine(args);
            })
            .ConfigureServices((context, services) =>
            {
                services.AddHealthMonitorServices(context.Configuration);
                // Cluster nodes must share this actor system name, and it must also appear in the
                // seed node addresses.
                services.AddAkka("SystemManagement", (builder, provider) =>
                {
                    builder.ConfigureLoggers(setup =>
                    {
                        setup.ClearLoggers();
                        setup.LogLevel = Akka.Event.LogLevel.InfoLevel;
                        setup.AddLogger<SerilogLogger>();
                    })
                    .WithCustomSerializer("hyperion", new[] { typeof(System.Object) },
                        x => new Akka.Serialization.HyperionSerializer(x,
                            HyperionSerializerSettings.Default.WithDisallowUnsafeType(true)))
                    .WithRemoting(hostname: $"localhost", port: 5375)
                    .WithClustering(new ClusterOptions()
                    {
                        // Itself and the Installation Commander (:5373), from the settings.
                        SeedNodes = context.Configuration.GetSection("SeedNodes").Get<string[]>()
                    })
                    .WithActors((system, registry) => HealthMonitorActors.Create(system, context.Configuration))
                    .AddHoconFile(Path.Combine(Directory.GetParent(AppContext.BaseDirectory).FullName, "config.hocon"), HoconAddMode.Prepend);
                });
            })
            .UseSerilog((context, loggerConfiguration) =>
            {
                loggerConfiguration.ReadFrom.Configuration(context.Configuration);
            }).UseWindowsService()
            .Build();

        try
        {
            string appName = "Ixdalin.HealthMonitor";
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
