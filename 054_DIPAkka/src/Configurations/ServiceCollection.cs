/*
 * Binds the "DIP" and GARTEVO configuration sections to their options classes and registers a
 * validator for each. Validation only runs when an options Value is first read, not here. It also
 * registers the hardware service and the VRM configuration mapper, and returns the collection for
 * chaining.
 */
using System.Diagnostics.CodeAnalysis;

using DIP.Akka.Features.GARTEVO.Configurations;
using DIP.Akka.Features.Hardware.Services;
using DIP.Akka.Features.Hardware.Services.Contract;
using DIP.Akka.Features.VRM.Services;
using DIP.Akka.Features.VRM.Services.Contract;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace DIP.Akka.Configurations;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    public static IServiceCollection ConfigureServiceCollectionDIP(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        services.Configure<DIPOptions>(configuration.GetSection("DIP"));
        services.AddSingleton<IValidateOptions<DIPOptions>, ValidateDIPOptions>();
        
        // The section key comes from GARTEVOOptions.Options, so renaming that constant changes the
        // configuration key.
        services.Configure<GARTEVOOptions>(configuration.GetSection(GARTEVOOptions.Options));
        services.AddSingleton<IValidateOptions<GARTEVOOptions>, ValidateGARTEVOOptions>();
        
        services.AddSingleton<IDIPHardwareService, DIPHardwareService>();
        // The VRM mapper is scoped, so each DI scope gets its own instance. The hardware service
        // is a singleton and is shared for the container's lifetime.
        services.AddScoped<IVRMConfigurationMapper, VRMConfigurationMapper>();

        return services;
    }
}
