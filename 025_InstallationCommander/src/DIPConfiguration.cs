/*
 * Binds the "DIP" configuration section to DIPOptions with a validator, and registers the DIP and
 * operation-mode services as scoped.
 */
using DIP.Akka;
using DIP.Akka.Services;
using DIP.Akka.Services.Contract;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Installation.Commander;

public static class DIPConfiguration
{
    public static void AddDIPServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<DIPOptions>(configuration.GetSection("DIP"));
        // Because the validator is a singleton IValidateOptions, it runs whenever DIPOptions is
        // first built.
        services.AddSingleton<IValidateOptions<DIPOptions>, ValidateDIPOptions>();

        // Additional services
        services.AddScoped(typeof(IDIPService), typeof(DIPService));
        services.AddScoped(typeof(IOperationModeService), typeof(OperationModeService));
    }
}
