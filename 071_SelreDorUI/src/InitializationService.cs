/*
 * Starts the Akka actor system when the host starts. The constructor opens a DI scope and binds
 * AkkaOptions straight from configuration. StartAsync logs the app and product versions, then
 * looks for the Akka config file beside the assembly. If it finds the file, it creates the actor
 * system with that config and a resolver built on the scope's provider. It then publishes the
 * system statically, runs the library actor initializers and creates the UI actors. Only after
 * that does it call base.StartAsync, which runs ExecuteAsync. If the file is missing, the service
 * stops early and no actors exist.
 */
using Akka.Actor;
using Akka.Configuration;
using Akka.DependencyInjection;
using Ixdalin.Foundation;
using SelreDor.UI.Akka;
using SelreDor.UI.Akka.Actors;
using SelreDor.UI.Akka.Configurations;
using System.Diagnostics;
using System.Reflection;
using CloudConnectorAkkaConfiguration = CloudConnector.Akka.Http.Configurations.AkkaConfiguration;
using SelreDorSdkAkkaConfiguration = Ixdalin.SelreDor.SDK.Configurations.AkkaConfiguration;
using UISdkAkkaConfiguration = SelreDor.UI.Akka.SDK.Configurations.AkkaConfiguration;
using UIAkkaConfiguration = SelreDor.UI.Akka.Configurations.AkkaConfiguration;

namespace SelreDor.UI
{
    public class InitializationService : BackgroundService
    {
        private readonly ILogger<InitializationService> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        /// <summary>
        /// Created once in the constructor and kept for the life of the service. Its provider is
        /// the one the Akka dependency resolver is built on.
        /// </summary>
        private readonly IServiceScope _scope;
        private readonly AkkaOptions _akkaOptions;
        private ActorSystem _actorSystem;
        private readonly IConfiguration _configuration;

        public InitializationService(ILogger<InitializationService> logger, IServiceScopeFactory serviceScopeFactory)
        {
            _logger = logger.ThrowIfNull(nameof(logger));
            _serviceScopeFactory = serviceScopeFactory.ThrowIfNull(nameof(serviceScopeFactory));
            _scope = _serviceScopeFactory.CreateScope();
            _configuration = _scope.ServiceProvider.GetRequiredService<IConfiguration>();
            _akkaOptions = new AkkaOptions();
            // Binding into a new instance reads the section directly rather than through IOptions,
            // so validators registered for AkkaOptions are not applied to this copy.
            _configuration.GetSection(AkkaOptions.Options).Bind(_akkaOptions);
        }

        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            WriteOnLog(LogLevel.Information, "Execute Service.");
            return Task.CompletedTask;
        }

        public async override Task StartAsync(CancellationToken stoppingToken)
        {
            WriteOnLog(LogLevel.Information, "Starting Service.");
            string appVersion = string.Empty;
            string productVersion = string.Empty;
#pragma warning disable CA1031 // Do not catch general exception types
            // Any failure while reading version data is caught and logged, and both versions stay
            // as empty strings. Startup goes on regardless.
            try
            {
                var currentExecutionAssembly = Assembly.GetEntryAssembly();
                appVersion = currentExecutionAssembly.GetName().Version.ToString();
                productVersion = FileVersionInfo.GetVersionInfo(currentExecutionAssembly.Location).ProductVersion;
            }
            catch (Exception ex)
            {
                WriteOnLog(LogLevel.Information, "Assembly Issue");
                // Prefers the inner exception's message when there is one, otherwise uses the
                // outer message.
                WriteOnLog(LogLevel.Information, ex.InnerException?.Message ?? ex.Message);

            }
#pragma warning restore CA1031 // Do not catch general exception types

            WriteOnLog(LogLevel.Information, $"App Version: {appVersion}.");
            WriteOnLog(LogLevel.Information, $"Product Version: {productVersion}.");

            var configFile = GetConfigFile();
            if (string.IsNullOrWhiteSpace(configFile))
            {
                WriteOnLog(LogLevel.Error, "Akka Config File not found => Service not started.");
                // Returning here skips base.StartAsync, so ExecuteAsync never runs and
                // _actorSystem stays null.
                await StopAsync(stoppingToken);
                return;
            }

            WriteOnLog(LogLevel.Information, "Config File Founded");
            // The file text is parsed as HOCON, Akka's configuration format.
            var akkaConfig = ConfigurationFactory.ParseString(File.ReadAllText(configFile));
            var bootstrap = BootstrapSetup.Create().WithConfig(akkaConfig);
            var diSetup = DependencyResolverSetup.Create(_scope.ServiceProvider);
            // Combines the HOCON config with the DI setup so actors created through the resolver
            // can receive constructor-injected services.
            var actorSystemSetup = bootstrap.And(diSetup);
            _actorSystem = ActorSystem.Create(_akkaOptions.ActorSystemName, actorSystemSetup);
            WriteOnLog(LogLevel.Information, "Actor System Created");
            var resolver = DependencyResolver.For(_actorSystem);
            ActorSystemRefs.ActorSystem = _actorSystem;

            // Each library initializer receives the same system and resolver, and all of them run
            // before any UI actor is created.
            CloudConnectorAkkaConfiguration.InitCloudConnectorHttpActors(_actorSystem, resolver);
            SelreDorSdkAkkaConfiguration.InitSelreDorSDKActors(_actorSystem, resolver);
            UISdkAkkaConfiguration.InitSelreDorUISDKActors(_actorSystem, resolver);
            UIAkkaConfiguration.InitClusterNotifyActors(_actorSystem, resolver);

            // Only the InstallerActor reference is kept. The others are reachable by the names
            // given here, for example "/user/PackageDescriptionInfo".
            SystemActors.InstallerActor = _actorSystem.ActorOf(resolver.Props<InstallerActor>(), "InstallerActor");
            _actorSystem.ActorOf(resolver.Props<DriveScannerActor>(), "DriveScannerActor");
            _actorSystem.ActorOf(resolver.Props<PackageDescriptionActor>(), "PackageDescriptionInfo");
            _actorSystem.ActorOf(resolver.Props<OperationModeDescriptionActor>(), "OperationModeDescriptionActor");
            _actorSystem.ActorOf(resolver.Props<PackageDisplayInfoActor>(), "PackageDisplayInfoActor");

            _actorSystem.ActorOf(resolver.Props<ScannerManagerActor>(), "ScannerManagerActor");
            WriteOnLog(LogLevel.Information, "Actors Created");
            // Runs only after all actors exist. The base implementation is what invokes
            // ExecuteAsync.
            await base.StartAsync(stoppingToken);
        }

        public async override Task StopAsync(CancellationToken stoppingToken)
        {
            WriteOnLog(LogLevel.Information, "Stopping Service");
            await base.StopAsync(stoppingToken);
        }

        private string GetConfigFile()
        {
            var currentExecutionAssembly = Assembly.GetExecutingAssembly();
            var currentExecutionAssemblyFullPath = currentExecutionAssembly.Location;
            var currentDirectory = Path.GetDirectoryName(currentExecutionAssemblyFullPath);
            // Joins with a backslash. For example, directory "C:\app" with ConfigFile "akka.conf"
            // gives "C:\app\akka.conf". An empty string means not found, which StartAsync checks
            // for.
            var pathToConfigFile = $"{currentDirectory}\\{_akkaOptions.ConfigFile}";
            return File.Exists(pathToConfigFile) ? pathToConfigFile : string.Empty;
        }
        public override void Dispose()
        {
            WriteOnLog(LogLevel.Information, "Disposing Service.");
            base.Dispose();
        }
        /// <summary>
        /// Prefixes every line, e.g. "Selredor.UI (Info): Starting Service.". Levels other than
        /// Information, Debug, Warning and Error match no case and are dropped.
        /// </summary>
        private void WriteOnLog(LogLevel level, string message)
        {
            // Information is shortened to "Info"; every other level uses its enum name, such as
            // "Warning".
            var levelName = level == LogLevel.Information ? "Info" : level.ToString();
            var wrappedMessage = $"{"Selredor.UI"} ({levelName}): {message}";
            switch (level)
            {
                case LogLevel.Information:
                    _logger.LogInformation(wrappedMessage);
                    break;

                case LogLevel.Debug:
                    _logger.LogDebug(wrappedMessage);
                    break;

                case LogLevel.Warning:
                    _logger.LogWarning(wrappedMessage);
                    break;

                case LogLevel.Error:
                    _logger.LogError(wrappedMessage);
                    break;
            }

        }
    }
}
