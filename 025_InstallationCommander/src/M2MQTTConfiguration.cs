/*
 * Binds and validates the MQTT client options from the section named by MqttClientOptions.Options.
 * It also registers the scoped MQTT client service and the M2Mqtt actor factory, which the MQTT
 * client actor gets through the container.
 */
using Ixdalin.M2Mqtt.Akka;
using Ixdalin.M2Mqtt.Akka.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Installation.Commander;

public static class M2MQTTConfiguration
{
    public static void AddM2MQTTServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<MqttClientOptions>(configuration.GetSection(MqttClientOptions.Options));
        services.AddSingleton<IValidateOptions<MqttClientOptions>, ValidateMqttClientOptions>();

        services.AddScoped(typeof(IMqttClientService),
            typeof(MqttClientService));

        services.AddScoped(typeof(IM2MqttActorFactory),
            typeof(M2MqttActorFactory));
    }
}
