/*
 * Wires the UI host: binds configuration sections to options classes, adds their validators, and
 * registers feature services with singleton or transient lifetimes. For each configured artifact
 * source, it adds a keyed ISource and a named HttpClient that share the source's key, so the
 * factory can find the client for that source. A second extension creates the top-level actors
 * from dependency-injection props and records most of them in the actor registry. The service
 * method must run before the provider exists, because the actors' props resolve their constructor
 * arguments from these registrations.
 */
using Serilog;

namespace SelreDor.UI.Akka.Configurations
{
    using System.Diagnostics.CodeAnalysis;
    using System.IO.Abstractions;
    using System.Net.Http;
    using System.Runtime.Versioning;
    using global::Akka.DependencyInjection;
    using global::Akka.Hosting;
    using global::Akka.Util.Internal;
    using Actors;
    using Features.AutoUpdate.Actors;
    using Features.AutoUpdate.Repositories;
    using Features.AutoUpdate.Repositories.Interfaces;
    using Features.AutoUpdate.Services;
    using Features.AutoUpdate.Services.Interfaces;
    using Features.DrivesScanning.Actors;
    using Features.DrivesScanning.Services;
    using Features.DrivesScanning.Services.Contract;
    using Features.Installation.Actors;
    using Features.Installation.Services;
    using Features.NetworkInterfaces.Actors;
    using Features.Notification.Actors;
    using Features.Notification.Services;
    using Features.Notification.Services.Contract;
    using Features.OperationMode.Services;
    using Features.SoftwarePackages.Actors.PackageDisplayInfo;
    using Features.SoftwarePackages.Services;
    using Features.SoftwarePackages.Services.Contract;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Options;
    using Services;
    using Services.Contract;
    using IPackageDescriptionService = SelreDor.UI.Akka.Features.SoftwarePackages.Services.IPackageDescriptionService;

    [ExcludeFromCodeCoverage]
    public static class ServiceCollection
    {
        /// <summary>
        /// Configure only records the section binding; registered IValidateOptions run when an
        /// options value is first built, and a failure then throws OptionsValidationException
        /// rather than failing at startup.
        /// </summary>
        [SupportedOSPlatform("windows")]
        [ExcludeFromCodeCoverage]
        public static void ConfigureServiceCollectionSelreDorUIAkka(
            this IServiceCollection services,
            IConfiguration configuration)
        {
            _ = services.AddSingleton<INotificationActorFactory, NotificationActorFactory>();

            // Section names here are literals; "PackageDisplayInfo" matches
            // PackageDisplayInfoOptions.OPTIONS, so renaming one requires renaming the other.
            _ = services.Configure<PackageDescriptionOptions>(configuration.GetSection("PackageDescription"));
            _ = services.AddSingleton<IValidateOptions<PackageDescriptionOptions>, ValidatePackageDescriptionOptions>();

            _ = services.Configure<PackageDisplayInfoOptions>(configuration.GetSection("PackageDisplayInfo"));
            _ = services.AddSingleton<IValidateOptions<PackageDisplayInfoOptions>, ValidatePackageDisplayInfoOptions>();

            _ = services.Configure<OperationModeDescriptionOptions>(configuration.GetSection("OperationModeDescription"));
            _ = services.AddSingleton<IValidateOptions<OperationModeDescriptionOptions>, ValidateOperationModeDescriptionOptions>();

            _ = services.Configure<InstallerOptions>(configuration.GetSection("Installer"));
            _ = services.AddSingleton<IValidateOptions<InstallerOptions>, ValidateDownloadOptions>();

            // SoftwarePackages
            _ = services.AddSingleton<IPackageDescriptionService, PackageDescriptionService>();

            // OperationMode
            _ = services.AddSingleton<SelreDor.UI.Akka.Services.Contract.ISelreDorUIAkkaActorFactory, SelreDor.UI.Akka.Services.SelreDorUIAkkaActorFactory>();
            _ = services.AddSingleton<IOperationModeDescriptionService, OperationModeDescriptionService>();

            // PackageDisplayInfo
            _ = services.AddSingleton<IPackageDisplayInfoService, PackageDisplayInfoService>();

            // DrivesSerialNumber
            _ = services.AddTransient<IDrivesService, DrivesService>();

            // FileScanning
            _ = services.AddTransient<IFileScanningService, FileScanningService>(serviceProvider =>
            {
                var logger = serviceProvider.GetService<ILogger<FileScanningService>>();
                return new FileScanningService(logger);
            });

            _ = services.AddSingleton<IOperationModeService, OperationModeService>();

            _ = services.AddSingleton<IInstallerActorService, InstallerActorService>();

            _ = services.Configure<RebootOptions>(configuration.GetSection(RebootOptions.Options));
            _ = services.AddSingleton<IValidateOptions<RebootOptions>, ValidateRebootOptions>();

            // No validator is added here, so Certificate may stay null.
            _ = services.Configure<SecurityOptions>(configuration.GetSection(SecurityOptions.Options));

            // AutoUpdate
            _ = services.Configure<AutoUpdateOptions>(configuration.GetSection("AutoUpdate"));
            _ = services.AddSingleton<ISourceFacade, SourceFacade>();
            _ = services.AddSingleton<IAutoUpdateService, AutoUpdateService>();
            _ = services.Configure<ReleaseNotesOptions>(configuration.GetSection(ReleaseNotesOptions.OPTIONS));
            _ = services.AddSingleton<ISoftwareProvider, SoftwareProvider>();

            // This reads the section eagerly, separately from the Configure binding above, so the
            // set of keyed sources is fixed at registration and later configuration reloads add
            // none. A missing section yields null and skips the loop.
            var autoUpdateOptions = configuration.GetSection("AutoUpdate")
                .Get<AutoUpdateOptions>();

            if (autoUpdateOptions != null)
            {
                // Each entry contributes a key plus a value carrying the Url; two entries produce
                // two keyed ISource singletons and two named clients.
                autoUpdateOptions.ArtifactSources.ForEach(
                    source =>
                    {
                        // The factory runs once per key, on the first keyed resolution, and is
                        // then cached as a singleton.
                        _ = services.AddKeyedSingleton<ISource>(
                            source.Key,
                            (serviceProvider, _) =>
                            {
                                var httpClientFactory =
                                    serviceProvider.GetRequiredService<IHttpClientFactory>();
                                // The name must equal the key passed to AddHttpClient below, or
                                // the client comes back without the BaseAddress.
                                var httpClient = httpClientFactory.CreateClient(source.Key);
                                var options = serviceProvider.GetRequiredService<IOptions<ReleaseNotesOptions>>();
                                var logger = serviceProvider.GetRequiredService<ILogger<S3Bucket>>();

                                return ISource.GetSourceService(source, httpClient, options, logger);
                            });

                        // AddHttpClient also registers IHttpClientFactory, which the factory above
                        // requires; only this loop registers it, so with zero sources that factory
                        // is absent.
                        _ = services.AddHttpClient(
                            source.Key,
                            httpClient =>
                            {
                                // Relative request URIs resolve against this address, so a
                                // trailing slash on the path decides whether its last segment is
                                // kept.
                                httpClient.BaseAddress = source.Value.Url;
                            });
                    });
            }

            // Files scanning
            _ = services.Configure<ArtifactPriorityOptions>(configuration.GetSection("ArtifactPriority"));
            // Each resolution gets a new FileSystem instance.
            _ = services.AddTransient<IFileSystem, FileSystem>();

            // IFile wrapper
            _ = services.AddTransient<IFile>(_ => new FileSystem().File);

            // IDirectory wrapper
            _ = services.AddTransient<IDirectory>(_ => new FileSystem().Directory);

            // ScannerOptions uses its OPTIONS constant; its validator accepts any value.
            _ = services.Configure<ScannerOptions>(configuration.GetSection(ScannerOptions.OPTIONS));
            _ = services.AddSingleton<IValidateOptions<ScannerOptions>, ValidateScannerOptions>();
        }

        /// <summary>
        /// Creates each actor as a top-level child of the system with a fixed name; actor names
        /// must be unique within the system, so a second call throws on the name clash.
        /// DriveScannerActor is the only one not registered, so it is reachable only by its path,
        /// not by type lookup in the registry.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static void RegisterUiAkkaActors(
            this IActorRegistry registry,
            global::Akka.Actor.ActorSystem system,
            IDependencyResolver di)
        {
            // di.Props resolves the actor's constructor dependencies from the service provider,
            // which depends on the registrations made in ConfigureServiceCollectionSelreDorUIAkka.
            registry.Register<InstallerActor>(
                system.ActorOf(di.Props<InstallerActor>(), "InstallerActor"));

            _ = system.ActorOf(di.Props<DriveScannerActor>(), "DriveScannerActor");

            registry.Register<PackageDisplayInfoActor>(
                system.ActorOf(di.Props<PackageDisplayInfoActor>(), "PackageDisplayInfoActor"));

            registry.Register<ActiveNetworkInterfacesScanner>(
                system.ActorOf(di.Props<ActiveNetworkInterfacesScanner>(), "ActiveNetworkInterfacesScanner"));

            registry.Register<ClusterNotifier>(
                system.ActorOf(di.Props<ClusterNotifier>(), "ClusterNotifier"));

            // nameof yields "ScannerManagerActor", the same form as the literal names above.
            registry.Register<ScannerManagerActor>(
                system.ActorOf(di.Props<ScannerManagerActor>(), nameof(ScannerManagerActor)));

            registry.Register<AutoUpdater>(
                system.ActorOf(di.Props<AutoUpdater>(), nameof(AutoUpdater)));
        }
    }
}
