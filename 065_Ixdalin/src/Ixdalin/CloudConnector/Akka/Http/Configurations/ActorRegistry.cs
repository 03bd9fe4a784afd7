using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.CloudConnector.Akka.Configurations;
using CloudConnector.Akka.Http.Actors;

namespace Ixdalin.CloudConnector.Akka.Http.Configurations;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{

    /// <summary>
    /// spawn a struct of the connector ACTORS and register them.
    /// </summary>
    /// <param name="registry"></param>
    /// <param name="system"></param>
    /// <param name="resolver"></param>
    /// <returns></returns>
    public static IActorRegistry ConfigureActorRegistryCloudConnectorAkkaHttp(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        // The fixed top-level name means a second call throws in ActorOf. TryRegister keeps an
        // existing registration rather than replacing it.
        registry.TryRegister<CloudConnectorHTTPMapper>(
            system.ActorOf(resolver.Props<CloudConnectorHTTPMapper>(), CloudConnectorHTTPMapper.Name));

        // The base connector actors are registered after the HTTP mapper.
        registry.ConfigureActorRegistryCloudConnectorAkka(system, resolver);
        return registry;
    }
}
