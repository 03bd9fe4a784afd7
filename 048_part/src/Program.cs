/*
 * Builds a generic host that loads JSON settings, sends logs to Serilog and runs an Akka.NET
 * cluster node named SystemManagement, with Windows service support. The Akka setup routes its
 * logging to Serilog and uses Hyperion, with unsafe types disallowed, for every object type.
 * Remoting listens on localhost port 5374, and the node joins the cluster with the executor role.
 * A single ClusterProcessActor is created and registered at startup. Version details are logged
 * before the host runs until shutdown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.Cluster.Hosting;
using Akka.Hosting;
using Akka.Logger.Serilog;
using Akka.Remote.Hosting;
using Akka.Serialization;
using Ixdalin.Foundation.Akka.Cluster.Actors;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

internal class Program
{
    static async Task Main(string[] args)
    {
        var environment = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");
        // Any value other than exactly "Development", including unset or empty, counts as
        // production; the comparison is case-sensitive, so "development" also selects production.
        bool IsProduction = string.IsNullOrEmpty(environment) || !environment.Equals("Development");
        var host = Host.CreateDefaultBuilder(args)
            .ConfigureAppConfiguration((hostingContext, config) =>
            {
                // Production reads appsettings.json and Development reads
                // appsettings.Development.json; the file is required, so if it is missing the host
                // fails to build.
                var fileName = IsProduction ? "appsettings.json" : $"appsettings.{environment}.json";
                config.SetBasePath(Directory.GetParent(AppContext.BaseDirectory).FullName)
                .AddJsonFile(fileName, optional: false, reloadOnChange: true);
            })
            .ConfigureServices((context, services) =>
            {
                services.AddAkka("SystemManagement", (builder, provider) =>
                {
                    builder.ConfigureLoggers(setup =>
                    {
                        // Clearing the default loggers first leaves SerilogLogger as the only Akka
                        // logging sink.
                        setup.ClearLoggers();
                        setup.LogLevel = Akka.Event.LogLevel.InfoLevel;
                        setup.DebugOptions = new DebugOptions()
                        {
                            AutoReceive = true,
                            EventStream = true,
                            LifeCycle = true,
                            Receive = true,
                            Unhandled = true
                        };
                        setup.AddLogger<SerilogLogger>();
                    })
                    .WithCustomSerializer("hyperion", new[] { typeof(System.Object) },
                        x => new Akka.Serialization.HyperionSerializer(x,
                            HyperionSerializerSettings.Default.WithDisallowUnsafeType(true)))
                    .WithRemoting(hostname: $"localhost", port: 5374)
                    .WithClustering(new ClusterOptions()
                    {
                        SeedNodes = new[] { "akka.tcp://SystemManagement@localhost:5374",
                        "akka.tcp://SystemManagement@localhost:5373" },
                        Roles = new string[] { "executor" }
                    })
                    .WithActors((system, registry,resolver) =>
                    {
                        // The actor is created once under a fixed name; registering it lets other
                        // code look it up from the registry by type, and TryRegister keeps any
                        // entry already registered for that type.
                        var clusterProcessActor = system.ActorOf(resolver.Props<ClusterProcessActor>(),
                                "ClusterProcessActor");
                        registry.TryRegister<ClusterProcessActor>(clusterProcessActor);
                    })
                    .AddHoconFile(Path.Combine(Directory.GetParent(AppContext.BaseDirectory).FullName, "config.hocon"),HoconAddMode.Prepend);
                });
            })
            .UseSerilog((context, loggerConfiguration) =>
            {
                // Serilog sinks and levels come entirely from the loaded configuration.
                loggerConfiguration.ReadFrom.Configuration(context.Configuration);
            }).UseWindowsService()
            .Build();

        // Version logging is best effort, so a failure here is logged and startup continues.
        try
        {
            string appName = "SelreDor.Executor";
            Assembly participantAssembly = Assembly.GetEntryAssembly();
            Log.Information("{AppName} App Version: {version}", appName, participantAssembly.GetName().Version.ToString());
            Log.Information("{AppName} Product version: {version}", appName, FileVersionInfo.GetVersionInfo(participantAssembly.Location).ProductVersion);
        }
        catch (Exception ex)
        {
            Log.Information("Assembly Issue");
            // The inner exception's message is preferred when there is one.
            Log.Information(ex.InnerException?.Message ?? ex.Message);
        }
        await host.RunAsync();
    }

}
