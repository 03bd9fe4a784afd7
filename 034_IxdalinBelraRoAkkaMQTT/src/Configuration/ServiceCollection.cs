/*
 * Adds the M2Mqtt services, binds BelraRoMqttOptions to its configuration section, and registers
 * the validator, so that resolving the options fails when any topic is blank.
 */
using Ixdalin.M2Mqtt.Akka.Configurations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.BelraRo.Akka.MQTT.Configuration;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    public static IServiceCollection ConfigureServiceCollectionBelraRoMqtt(this IServiceCollection services, IConfiguration configuration)
    {
        services.ConfigureServiceCollectionM2Mqtt(configuration);

        services.Configure<BelraRoMqttOptions>(configuration.GetSection(BelraRoMqttOptions.Options));
        // The options framework runs this validator when the options value is first built, and a
        // failure surfaces as an OptionsValidationException.
        services.AddSingleton<IValidateOptions<BelraRoMqttOptions>, ValidateBelraRoMqttOptions>();

        return services;
    }
}
