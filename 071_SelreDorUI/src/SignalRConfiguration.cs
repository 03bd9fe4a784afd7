/*
 * Registers the SignalR hub helpers and the user-id provider as singletons, then adds SignalR with
 * its JSON protocol.
 */
namespace SelreDor.UI;

using System.Diagnostics.CodeAnalysis;
using SelreDor.UI.SignalR.Software;
using SelreDor.UI.SignalR.CloudConnector;
using SelreDor.UI.SignalR.Authentication;
using System.Text.Json.Serialization;
using SelreDor.UI.Converters;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;

[ExcludeFromCodeCoverage]
public static class SignalRConfiguration
{
    public static void AddSignalRServices(this IServiceCollection services)
    {
        services.AddSingleton<SoftwareHubHelper>();
        services.AddSingleton<ICloudConnectorHubHelper, CloudConnectorHubHelper>();
        // Replaces the framework's user-id provider, so the user id that SignalR matches for
        // Clients.User comes from NameUserIdProvider.
        services.AddSingleton<IUserIdProvider, NameUserIdProvider>();
        services.AddSignalR()
            .AddJsonProtocol(options =>
            {
                 // TimeSpan values in hub arguments and results are read and written through this
                 // converter.
                 options.PayloadSerializerOptions.Converters.Add(new JsonTimeSpanConverter());
            });
    }
}
