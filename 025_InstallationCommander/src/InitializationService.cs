/*
 * Runs the application's Akka actor system for the lifetime of the host. The constructor creates
 * one dependency scope whose provider serves both the configuration lookup and the actor system's
 * dependency resolver. StartAsync logs version data, finds and parses the HOCON file, creates the
 * actor system, spawns the top-level actors by name and adds more actors to the shared
 * ActorRegistry, then hands over to the base class. StopAsync tells the MQTT client actor to
 * disconnect and then runs coordinated shutdown. ExecuteAsync does nothing beyond logging.
 */
using Akka.Actor;
using Akka.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;
using System.Diagnostics;
using InstallationDomain.Akka.MQTT.Actors;
using Ixdalin.Foundation;
using Ixdalin.M2Mqtt.Akka.Actors;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using Ixdalin.Ditto.Akka.Actors;
using Ixdalin.BelraRo.Akka.Actors;
using Ixdalin.WindowsPlatform.Akka.Actors;
using Scoop.Akka.Actors;
using Ixdalin.BelraRo.Akka.MQTT.Actors;
using Akka.DependencyInjection;
using InstallationDomain.Akka.BelraRo.Actors;
using InstallationDomain.Akka.Scoop.Actors;
using InstallationDomain.Akka.ServiceBus.Actors;
using InstallationDomain.Akka.Actors;
using DIP.Akka.Actors;
using DIP.Akka.BelraRo.Actors;
using DIP.Akka.ServiceBus.Actors;
using ServiceBus.Akka.Actors;

namespace Installation.Commander;

public class InitializationService : BackgroundService
{
    #region Fields

    private readonly ILogger<InitializationService> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    /// <summary>
    /// Created once in the constructor and held for the service's lifetime; every actor created in
    /// StartAsync resolves its dependencies through this scope's provider.
    /// </summary>
    private readonly IServiceScope _scope;
    /// <summary>
    /// Stays null when StartAsync exits early because the Akka file is missing; StopAsync checks it
    /// before shutting down.
    /// </summary>
    private ActorSystem? _actorSystem;
    /// <summary>
    /// Kept so StopAsync can send MqttDisconnect to this actor before shutdown; it is assigned
    /// right after the actor system is created.
    /// </summary>
    private IActorRef? _mqttClusterClientActor;
    private IConfiguration _configuration;

    #endregion

    #region Constructors

    public InitializationService(ILogger<InitializationService> logger, IServiceScopeFactory serviceScopeFactory)
    {
        _logger = logger.ThrowIfNull(nameof(logger));
        _serviceScopeFactory = serviceScopeFactory.ThrowIfNull(nameof(serviceScopeFactory));
        _scope = _serviceScopeFactory.CreateScope();

        _configuration = _scope.ServiceProvider.GetRequiredService<IConfiguration>();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Startup work happens in StartAsync, so this completes at once and the hosted service stays
    /// idle until StopAsync.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        WriteOnLog(LogLevel.Information, "Execute Service.");
        await Task.CompletedTask;
    }

    /// <summary>
    /// Overrides StartAsync so the actor system is fully built before base.StartAsync runs
    /// ExecuteAsync; the host waits for it to finish.
    /// </summary>
    public override async Task StartAsync(CancellationToken stoppingToken)
    {
        WriteOnLog(LogLevel.Information, "Starting Service.");

        // Starts empty, so a failure in the try block still produces the two version log lines,
        // showing an empty value.
        string AppVersion = string.Empty;
        string ProductVersion = string.Empty;

        try
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            AppVersion = (assembly.GetName().Version).ToString();

            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(assembly.Location);
            ProductVersion = fileVersion.ProductVersion;
        }
        catch (Exception ex)
        {
            WriteOnLog(LogLevel.Information, "Assembly Issue");
            // Logs the inner exception's message when there is one, otherwise the outer message;
            // the failure does not stop startup.
            WriteOnLog(LogLevel.Information, ex.InnerException?.Message ?? ex.Message);
        }

        WriteOnLog(LogLevel.Information, "App Version: " + AppVersion + ".");
        WriteOnLog(LogLevel.Information, "Product Version: " + ProductVersion + ".");

        // An empty result means the configured file does not exist next to the executing assembly.
        string akkaConfigFile = GetConfigFile();
        if (string.IsNullOrWhiteSpace(akkaConfigFile))
        {
            WriteOnLog(LogLevel.Error, "Akka Config File not found => Service not started.");
            // Stops without calling base.StartAsync. Because _actorSystem is still null, StopAsync
            // only logs and calls the base stop.
            await StopAsync(stoppingToken);
            return;
        }

        WriteOnLog(LogLevel.Information, "Config File Founded");

        // Reads the whole file as HOCON text; this configuration replaces anything Akka would
        // otherwise load at this point.
        var config = ConfigurationFactory.ParseString(File.ReadAllText(akkaConfigFile));
        var bootstrap = BootstrapSetup
            .Create()
            .WithConfig(config);

        // Wraps the scope's provider so Akka.DependencyInjection can build actors with constructor
        // injection; And merges it with the HOCON bootstrap into one ActorSystemSetup.
        var serviceProvider = DependencyResolverSetup.Create(_scope.ServiceProvider);
        var actorSystemSetup = bootstrap.And(serviceProvider);

        _actorSystem = ActorSystem.Create(Constants.ActorSystemName, actorSystemSetup);
        WriteOnLog(LogLevel.Information, "Actor System Created");

        // Fetches the resolver registered through the setup above; its Props<T> produce actors
        // whose constructor arguments come from the container.
        var diResolver = DependencyResolver.For(_actorSystem);

        // The second argument is the top-level actor name and sets the path /user/<name>. Names
        // must be unique within the system, and Akka throws on a duplicate.
        _mqttClusterClientActor = _actorSystem
            .ActorOf(diResolver.Props<ClusterMqttClientActor>(), nameof(ClusterMqttClientActor));

        _actorSystem
            .ActorOf(diResolver.Props<MqttBelraRoMapActor>(), nameof(MqttBelraRoMapActor));

        // This actor gets a fixed path name instead of its class name, so it lives at
        // /user/ProvisioningInfo. The same holds for "ComponentInfo", "DigitalTwinInfo" and
        // "PlatformInfo" below.
        _actorSystem
            .ActorOf(diResolver.Props<BelraRoProvisioningMapActor>(), "ProvisioningInfo");

        _actorSystem
            .ActorOf(diResolver.Props<BelraRoProvisioningActor>(), nameof(BelraRoProvisioningActor));

        _actorSystem
            .ActorOf(diResolver.Props<BelraRoActor>(), nameof(BelraRoActor));

        _actorSystem
            .ActorOf(diResolver.Props<ScoopManifestActor>(), "ComponentInfo");

        _actorSystem
            .ActorOf(diResolver.Props<ScoopMapActor>(), nameof(ScoopMapActor));

        _actorSystem
            .ActorOf(diResolver.Props<ScoopInfoActor>(), nameof(ScoopInfoActor));

        _actorSystem
            .ActorOf(diResolver.Props<DittoMapActor>(), "DigitalTwinInfo");

        // Uses the actor's own Name member as its path name; MqttSelreDorCommandMapActor below
        // does the same.
        _actorSystem.ActorOf(diResolver.Props<BelraRoHealthActor>(), BelraRoHealthActor.Name);

        _actorSystem
            .ActorOf(diResolver.Props<WindowsPlatformActor>(), "PlatformInfo");

        _actorSystem
            .ActorOf(diResolver.Props<MqttSelreDorCommandMapActor>(), MqttSelreDorCommandMapActor.Name);

        _actorSystem
            .ActorOf(diResolver.Props<BelraRoInstallationDomainMapActor>(), nameof(BelraRoInstallationDomainMapActor));

        _actorSystem
            .ActorOf(diResolver.Props<ServiceBusInstallationDomainMapActor>(), nameof(ServiceBusInstallationDomainMapActor));

        _actorSystem
            .ActorOf(diResolver.Props<ScoopInstallationDomainMapActor>(), nameof(ScoopInstallationDomainMapActor));

        _actorSystem.ActorOf(diResolver.Props<ValidateMetadataHandlerActor>(), nameof(ValidateMetadataHandlerActor));

        _actorSystem
            .ActorOf(diResolver.Props<InstallationValidatorActor>(), nameof(InstallationValidatorActor));

        _actorSystem
            .ActorOf(diResolver.Props<IntegrityActor>(), nameof(IntegrityActor));

        _actorSystem
            .ActorOf(diResolver.Props<ClusterComponentsInstalledActor>(), nameof(ClusterComponentsInstalledActor));

        _actorSystem
            .ActorOf(diResolver.Props<ClusterComponentInfoActor>(), nameof(ClusterComponentInfoActor));

        _actorSystem
            .ActorOf(diResolver.Props<SelreDorCommandManagerActor>(), nameof(SelreDorCommandManagerActor));

        _actorSystem
            .ActorOf(diResolver.Props<DipActor>(), nameof(DipActor));

        _actorSystem
            .ActorOf(diResolver.Props<ServiceBusDIPMapActor>(), nameof(ServiceBusDIPMapActor));

        _actorSystem
            .ActorOf(diResolver.Props<BelraRoDIPMapActor>(), nameof(BelraRoDIPMapActor));

        _actorSystem
            .ActorOf(diResolver.Props<ServiceBusActor>(), nameof(ServiceBusActor));
        // This is the singleton registered in CreateHostBuilder, so any IRequiredActor<> resolved
        // from the container reads from the same registry these calls fill.
        var registry = _scope.ServiceProvider.GetRequiredService<Akka.Hosting.ActorRegistry>();
        // Each Configure* helper gets the registry, the system and the raw resolver, and adds its
        // actors to the registry.
        ServiceBus.Akka.Configuration.ActorRegistry.ConfigureActorRegistryServiceBus(registry, _actorSystem, diResolver.Resolver);
        // 002's Platform under its class name: its registration would take "PlatformInfo", WindowsPlatformActor's path.
        registry.TryRegister<Platform>(_actorSystem.ActorOf(diResolver.Props<Platform>(), nameof(Platform)));
        DIP.Akka.Configurations.ActorRegistry.ConfigureActorRegistryDIP(registry, _actorSystem, diResolver.Resolver);
        DIP.Akka.ServiceBus.Configuration.ActorRegistry.ConfigureActorRegistryDIPServiceBus(registry, _actorSystem, diResolver.Resolver);

        WriteOnLog(LogLevel.Information, "Actors Created");

        // Runs only after the actor system is up and the registry is filled.
        await base.StartAsync(stoppingToken);

    }

    /// <summary>
    /// When StartAsync has exited early, only the log line and the base stop run.
    /// </summary>
    public override async Task StopAsync(CancellationToken stoppingToken)
    {
        WriteOnLog(LogLevel.Information, "Stopping Service");

        if (_actorSystem is not null)
        {
            // Tell does not wait, so the disconnect is only queued before the shutdown phases
            // start.
            _mqttClusterClientActor.Tell(new MqttDisconnect());
            // Runs every coordinated-shutdown phase with the CLR-exit reason and waits until the
            // actor system has terminated.
            await CoordinatedShutdown.Get(_actorSystem).Run(CoordinatedShutdown.ClrExitReason.Instance);
        }

        await base.StopAsync(stoppingToken);
    }

    public override void Dispose()
    {
        WriteOnLog(LogLevel.Information, "Disposing Service.");
        base.Dispose();
    }

    #endregion

    #region Private Methods


    /// <summary>
    /// Returns the full path, or an empty string when the file is absent. Example: assembly
    /// directory D:\svc plus setting "akka.hocon" gives D:\svc\akka.hocon. A missing setting yields
    /// the folder's own path, which fails File.Exists.
    /// </summary>
    private string GetConfigFile()
    {
        // Reads the literal key "AkkaConfig", which is the same text as Constants.AkkaConfig;
        // Value is null when the key is absent.
        string akkaConfigFile = _configuration.GetSection("AkkaConfig").Value;

        // Uses the folder of the executing assembly, not the current directory, as the base of the
        // relative setting.
        Assembly assembly = Assembly.GetExecutingAssembly();
        string path = Path.GetDirectoryName(assembly.Location);
        path = Path.Combine(path, akkaConfigFile ?? string.Empty);
        
        if (File.Exists(path))
        {
            return path;
        }

        return string.Empty;
    }

    /// <summary>
    /// Prefixes each message with the module name and a level tag. For example, Error with "x" logs
    /// "Installation.Commander (Error): x". Trace, Critical and None match no case and are dropped.
    /// </summary>
    private void WriteOnLog(LogLevel level, string message)
    {
        string moduleName = "Installation.Commander";

        switch (level)
        {
            case LogLevel.Information:
                _logger.LogInformation(moduleName + " (Info): " + message);
                break;
            case LogLevel.Debug:
                _logger.LogDebug(moduleName + " (Debug): " + message);
                break;
            case LogLevel.Warning:
                _logger.LogWarning(moduleName + " (Warning): " + message);
                break;
            case LogLevel.Error:
                _logger.LogError(moduleName + " (Error): " + message);
                break;
            default:
                break;
        }
    }

    #endregion
}
