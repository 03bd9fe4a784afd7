/*
 * Binds and validates the installation, metadata and components options, and binds the security
 * options without a validator. It also registers the installation services, the signature
 * checking, the persistence stores and file-system wrappers. The section names come from each
 * options type's Options member.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.DependencyInjection;
using System.IO.Abstractions;
using Ixdalin.Security.Akka.Services;
using Ixdalin.Security.Akka.Services.Contract;
using Ixdalin.Security.Signature.Services;
using Ixdalin.Security.Signature.Services.Contract;
using Serilog;
using InstallationDomain.Akka.Services.Contract;
using InstallationDomain.Akka.Services;
using InstallationDomain.Akka.MQTT.Services;
using InstallationDomain.Akka;
using SharedDomain.Services;

namespace Installation.Commander;

public static class InstallationDomainConfiguration
{
    public static void AddInstallationDomainServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<InstallationOptions>(configuration.GetSection(InstallationOptions.Options));
        services.AddSingleton<IValidateOptions<InstallationOptions>, ValidateInstallationOptions>();

        services.Configure<MetadataOptions>(configuration.GetSection(MetadataOptions.Options));
        services.AddSingleton<IValidateOptions<MetadataOptions>, ValidateMetadataOptions>();

        // No IValidateOptions is registered for SecurityOptions, so whatever values are bound are
        // used as they are.
        services.Configure<SecurityOptions>(configuration.GetSection(SecurityOptions.Options));

        services.Configure<ComponentsOptions>(configuration.GetSection(ComponentsOptions.Options));
        services.AddSingleton<IValidateOptions<ComponentsOptions>, ValidateComponentsOptions>();

        // Additional services
        services.AddScoped(typeof(IInstallationActorFactory), typeof(InstallationActorFactory));
        // AddScoopServices registers IProcessService again and runs later in CreateHostBuilder. A
        // single-service resolution returns that last registration, while
        // IEnumerable<IProcessService> returns both.
        services.AddScoped(typeof(IProcessService), typeof(ProcessService));
        services.AddScoped(typeof(IMqttSelreDorCommandMap), typeof(MqttSelreDorCommandMap));
        services.AddScoped(typeof(IComponentsInstalledService),
            typeof(ComponentsInstalledService));
        
        // Signature
        services.AddSingleton(typeof(ISignatureValidator), 
            SignatureService.CreateSHA256HashService());
        services.AddScoped(typeof(ISignatureFileSplitter), 
            typeof(SignatureJsonFileSplitter));
        
        services.AddScoped(typeof(IManifestService), 
            typeof(ManifestService));

        // The ServiceBus persistence store is registered here under its fully qualified name,
        // alongside the installation store.
        services.AddScoped(typeof(ServiceBus.Akka.Services.IRequestersPersistance),
            typeof(ServiceBus.Akka.Services.RequestersPersistance));
        
        services.AddScoped(typeof(IInstallationPersistance), 
            typeof(InstallationPersistance));
        
        // Each resolution builds a new System.IO.Abstractions FileSystem and returns its File or
        // Directory wrapper, which passes calls through to System.IO.
        services.AddTransient<IFile>(_ => new FileSystem().File);
        services.AddTransient<IDirectory>(_ => new FileSystem().Directory);
    }
}
