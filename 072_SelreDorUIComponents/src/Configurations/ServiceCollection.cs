using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.Components.Modals;

namespace SelreDor.UI.Components.Configurations;

public static class ServiceCollection
{
    /// <summary>
    /// The bus is one for the whole application, so actors and every circuit share it; alerts and
    /// modals belong to one circuit. The picker's years come from the "InputDateOptions" section.
    /// </summary>
    public static IServiceCollection AddSelreDorUIComponents(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddSingleton<IComponentBus, ComponentBus>();
        services.AddScoped<IAlertService, AlertService>();
        services.AddScoped<ModalService>();
        services.Configure<InputDateOptions>(configuration.GetSection(nameof(InputDateOptions)));

        return services;
    }
}
