using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.CloudConnector.Akka.Http.Configurations;

namespace SelreDor.UI.Akka.CloudConnector.Configurations;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    /// <summary>
    /// The cloud connector HTTP mapper and, through it, the CloudConnectorManager that
    /// CloudConnectorService and the callback endpoints ask for.
    /// </summary>
    public static IActorRegistry ConfigureActorRegistrySelreDorUIAkkaCloudConnector(
        this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        registry.ConfigureActorRegistryCloudConnectorAkkaHttp(system, resolver);

        return registry;
    }
}
