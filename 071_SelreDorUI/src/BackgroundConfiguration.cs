/*
 * Registers the application's services with the dependency-injection container through two
 * extension methods on IServiceCollection. AddDomainServices adds the hardware, software and
 * cloud-connector providers. AddBackgroundServices adds the admin-role authorization handler,
 * binds each configuration section to its options type and pairs most of them with a validator. It
 * also adds the services the actors depend on, the hash and signature services and the file-system
 * abstractions. The lifetimes chosen here decide whether callers share an instance or get their
 * own.
 */
using Ixdalin.Security.Akka.Services;
using Ixdalin.Security.Akka.Services.Contract;
using Ixdalin.Security.Hash.Services;
using Ixdalin.Security.Hash.Services.Contract;
using Ixdalin.Security.Signature.Services;
using Ixdalin.Security.Signature.Services.Contract;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Options;
using System.IO.Abstractions;
using SelreDor.UI.Akka;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.SDK.Services;
using SelreDor.UI.Akka.Services;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.Configuration;
using SelreDor.UI.Domain.Contract;
using SelreDor.UI.Security;

namespace SelreDor.UI
{
    public static class BackgroundConfiguration
    {
        /// <summary>
        /// All three providers are transient, so every resolution creates a new instance and none
        /// of them holds state between uses.
        /// </summary>
        public static void AddDomainServices(this IServiceCollection services)
        {
            services.AddTransient<IHardwareProvider, HardwareProvider>();
            services.AddTransient<ISoftwareProvider, SoftwareProvider>();
            services.AddTransient<ICloudConnectorService, CloudConnectorService>();
        }

        public static void AddBackgroundServices(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<IAuthorizationHandler, AdminRoleAuthorizationHandler>();

            // The options type supplies its own section name. Each registered IValidateOptions
            // runs when that options instance is first built from this section.
            services.Configure<AkkaOptions>(configuration.GetSection(AkkaOptions.Options));
            services.AddSingleton<IValidateOptions<AkkaOptions>, ValidateAkkaOptions>();
            services.Configure<PackageDescriptionOptions>(configuration.GetSection(PackageDescriptionOptions.Options));
            services.AddSingleton<IValidateOptions<PackageDescriptionOptions>, ValidatePackageDescriptionOptions>();
            services.Configure<PackageDisplayInfoOptions>(configuration.GetSection(PackageDisplayInfoOptions.Options));
            services.AddSingleton<IValidateOptions<PackageDisplayInfoOptions>, ValidatePackageDisplayInfoOptions>();
            services.Configure<OperationModeDescriptionOptions>(configuration.GetSection(OperationModeDescriptionOptions.Options));
            services.AddSingleton<IValidateOptions<OperationModeDescriptionOptions>, ValidateOperationModeDescriptionOptions>();
            services.Configure<InstallerOptions>(configuration.GetSection(InstallerOptions.Options));
            services.AddSingleton<IValidateOptions<InstallerOptions>, ValidateDownloadOptions>();
            services.Configure<NotificationOptions>(configuration.GetSection(NotificationOptions.Options));
            services.Configure<RebootOptions>(configuration.GetSection(RebootOptions.Options));
            services.AddSingleton<IValidateOptions<RebootOptions>, ValidateRebootOptions>();

            // InitializationService assigns the actor system through a static property of this
            // type, so that value is shared no matter which instance DI hands out.
            services.AddSingleton<ActorSystemRefs>();
            services.AddScoped(typeof(IPackageDescriptionService), typeof(PackageDescriptionService));
            services.AddScoped(typeof(IOperationModeDescriptionService), typeof(OperationModeDescriptionService));
            services.AddScoped(typeof(IPackageDisplayInfoService), typeof(PackageDisplayInfoService));
            services.AddScoped(typeof(ISelreDorUIAkkaActorFactory), typeof(SelreDorUIAkkaActorFactory));
            services.AddTransient<IDrivesService, DrivesService>();
            // The factory passes only the logger. GetService returns null if no logger is
            // registered instead of throwing.
            services.AddTransient<IFileScanningService, FileScanningService>(serviceProvider => new FileScanningService(serviceProvider.GetService<ILogger<FileScanningService>>()));
            services.AddSingleton<IOperationModeService, OperationModeService>();

            services.Configure<SecurityOptions>(configuration.GetSection(SecurityOptions.Options));
            // The factory is built once here, at registration time, and every consumer receives
            // that same object.
            services.AddSingleton<IHashServiceFactory>((IHashServiceFactory)new HashServiceFactory());
            // CreateSHA256HashService runs once during registration, and its single result serves
            // every request for ISignatureValidator.
            services.AddSingleton(typeof(ISignatureValidator), SignatureService.CreateSHA256HashService());
            services.AddScoped(typeof(ISignatureFileSplitter), typeof(SignatureJsonFileSplitter));

            services.AddTransient<IFileSystem, FileSystem>();
            // The lambdas return the File and Directory members of a fresh FileSystem. These are
            // registered under their declared types, so IFile and IDirectory can be injected
            // without the whole IFileSystem.
            services.AddTransient((_) => new FileSystem().File);
            services.AddTransient((_) => new FileSystem().Directory);
        }
    }
}
