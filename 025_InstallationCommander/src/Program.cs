/*
 * Entry point for the Windows service host. Main builds configuration from the JSON settings and
 * the command line, creates the Serilog logger from it, then builds and runs the host. The static
 * ConfigForMain carries that configuration into the service registrations in CreateHostBuilder,
 * which also adds the Akka.Hosting registry that InitializationService fills.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace Installation.Commander;

public class Program
{
    /// <summary>
    /// Set in Main before CreateHostBuilder runs. Calling CreateHostBuilder without Main leaves it
    /// null for every Add*Services call.
    /// </summary>
    protected static IConfiguration? ConfigForMain;

    public static void Main(string[] args)
    {
        // A Windows service starts with the system folder as its current directory; this points it
        // at the executable's folder so SetBasePath and relative paths resolve there.
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

        IConfigurationBuilder builder = new ConfigurationBuilder();
        ConfigureConfiguration(builder, args);
        ConfigForMain = builder.Build();

        // Built before the host so Log.Logger is ready when UseSerilog plugs it into the host's
        // logging.
        Log.Logger = new LoggerConfiguration()
            .ReadFrom.Configuration(ConfigForMain)
            .CreateLogger();

        // The ConfigureServices callback runs during Build, when ConfigForMain has already been
        // assigned.
        var host = CreateHostBuilder(args).Build();
        host.Run();
    }

    public static IHostBuilder CreateHostBuilder(string[] args)
    {
        return Host.CreateDefaultBuilder(args)
            .ConfigureServices((_, services) =>
            {
                services.AddHostedService<InitializationService>();
                services.AddInstallationDomainServices(ConfigForMain);
                services.AddScoopServices(ConfigForMain);
                services.AddM2MQTTServices(ConfigForMain);
                services.AddBelraRoServices(ConfigForMain);
                services.AddDIPServices(ConfigForMain);
                services.AddWindowsPlatformServices();
                ServiceBus.Akka.WindowsPlatform.Configuration.ServiceCollection.ConfigureServiceCollectionServiceBusWindowsPlatform(services, ConfigForMain);
                DIP.Akka.Configurations.ServiceCollection.ConfigureServiceCollectionDIP(services, ConfigForMain);
                DIP.Akka.WindowsPlatform.Configuration.ServiceCollection.ConfigureServiceCollectionDIPWindowsPlatform(services, ConfigForMain);
                // What Akka.Hosting's AddAkka registers for the newer parts: the registry and IRequiredActor<>.
                services.AddSingleton<Akka.Hosting.ActorRegistry>().AddSingleton<Akka.Hosting.IReadOnlyActorRegistry>(sp => sp.GetRequiredService<Akka.Hosting.ActorRegistry>());
                // Open generic registration: each IRequiredActor<T> is created as RequiredActor<T>
                // and looks up T in the shared registry.
                services.AddSingleton(typeof(Akka.Hosting.IRequiredActor<>), typeof(Akka.Hosting.RequiredActor<>));
            })
            .UseWindowsService()
            .UseSerilog();
    }

    public static void ConfigureConfiguration(IConfigurationBuilder config, string[] args)
    {
        config.SetBasePath(Directory.GetCurrentDirectory());
        
        // To add a specific appsettings file for Development.
        var irunningLevel = System.Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");
        // The comparison is exact and case-sensitive, so "development" or an unset variable loads
        // appsettings.json. Both files are optional, so a missing file adds no values and raises
        // no error.
        if (string.IsNullOrEmpty(irunningLevel) || !irunningLevel.Equals("Development"))
        {
            config.AddJsonFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appsettings.json"), 
                true, reloadOnChange: true);
        }
        else
        {
            config.AddJsonFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"appsettings.{irunningLevel}.json"),
                optional: true, reloadOnChange: true);
        }

        // Added last, so command-line values override those from the JSON file.
        config.AddCommandLine(args);
    }
}
