/*
 * Spawns a child actor of type T under the given context, building its Props through Akka's
 * dependency resolver so that container services and the supplied parameters fill its constructor.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using InstallationDomain.Akka.Features.Hashing.Services.Contract;

namespace InstallationDomain.Akka.Features.Hashing.Services
{
    public sealed class DependencyResolverActorFactory : IActorFactory
    {
        public IActorRef CreateActor<T>(IUntypedActorContext context, string name = null, params object[] parameters) where T : ActorBase
        {
            return context.ActorOf(DependencyResolver.For(context.System).Props<T>(parameters), name);
        }
    }
}
