/*
 * Registers the BelraRo and Ditto feature services, the Ditto actor factory, the provisioning map
 * and the MQTT map as scoped services, and binds the MQTT options with a validator.
 * CreateHostBuilder calls it along with the other Add*Services extensions, and the actors created
 * in InitializationService get these services through the container.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Ixdalin.Ditto.Akka.Services;
using Ixdalin.Ditto.Akka.Services.Contract;
using Ixdalin.Ditto.Akka;
using Ixdalin.BelraRo.Akka.MQTT.Services;
using Ixdalin.BelraRo.Akka.Services;
using Ixdalin.BelraRo.Akka.MQTT;

namespace Installation.Commander;

public static class BelraRoConfiguration
{
    public static void AddBelraRoServices(this IServiceCollection services, IConfiguration configuration)
    {
        // AddScoped gives one instance per dependency scope; InitializationService builds its
        // actor system's resolver from the scope it creates in its constructor.
        services.AddScoped(typeof(IDittoService), typeof(DittoService));
        services.AddScoped(typeof(IHardwareDrivesFeatureService), typeof(HardwareDrivesFeatureService));
        services.AddScoped(typeof(ITypePlateFeatureService), typeof(TypePlateFeatureService));
        services.AddScoped(typeof(INetworkInterfacesFeatureService), typeof(NetworkInterfacesFeatureService));
        services.AddScoped(typeof(ISoftwareUpdatableFeatureService), typeof(SoftwareUpdatableFeatureService));
        services.AddScoped(typeof(IDeviceHealthFeatureService), typeof(DeviceHealthFeatureService));
        
        // Actor Factory
        services.AddScoped(typeof(IDittoActorFactory),
            typeof(DittoActorFactory));
        
        // Provisioning
        services.AddScoped(typeof(IBelraRoProvisioningMap),
            typeof(BelraRoProvisioningMap));
        
        // MQTT
        // Configuration Options
        services.Configure<BelraRoMqttOptions>(configuration.GetSection("BelraRoMqtt"));
        // Binds the literal section "BelraRoMqtt". The validator runs when the options are
        // first read.
        services.AddSingleton<IValidateOptions<BelraRoMqttOptions>, ValidateBelraRoMqttOptions>();
        // Like the options above, this map is resolved on demand, so a missing dependency shows up
        // at resolution time rather than at registration.
        services.AddScoped(typeof(IMqttBelraRoMap),
            typeof(MqttBelraRoMap));
    }
}
