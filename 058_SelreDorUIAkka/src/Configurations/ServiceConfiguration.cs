/*
 * Registers the notification actor factory as a singleton, so every actor taking
 * INotificationActorFactory shares one instance per service provider.
 */
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.Akka.Notification.Services;
using SelreDor.UI.Akka.Notification.Services.Contract;

namespace SelreDor.UI.Akka.Configurations;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
public static class ServiceConfiguration
{
    public static void AddNotificationServices(this IServiceCollection services)
    {
        services.AddSingleton<INotificationActorFactory, NotificationActorFactory>();
    }
}
