/*
 * Registers the MQTT options, bound from the "MQTT" section, with their validator. It also
 * registers the actor factory and the MQTT client service as singletons in the dependency
 * container.
 */
using Ixdalin.M2Mqtt.Akka.Services;
using Ixdalin.M2Mqtt.Akka.Services.Contract;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using IMqttClientService = Ixdalin.M2Mqtt.Akka.Services.Contract.IMqttClientService;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.M2Mqtt.Akka.Configurations;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
  public static IServiceCollection ConfigureServiceCollectionM2Mqtt(this IServiceCollection services, IConfiguration configuration)
  {
    services.Configure<MqttClientOptions>(configuration.GetSection(MqttClientOptions.Options));
    // Makes the options system run ValidateMqttClientOptions when the MqttClientOptions value is
    // built.
    services.AddSingleton<IValidateOptions<MqttClientOptions>, ValidateMqttClientOptions>();
    services.AddSingleton<IActorFactory, ActorFactory>();
    services.AddSingleton<IMqttClientService, MqttClientHandler>();

    return services;
  }
}
