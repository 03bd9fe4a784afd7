using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using DIP.Akka.BelraRo.Actors;
using System.Diagnostics.CodeAnalysis;

namespace DIP.Akka.BelraRo.Configuration
{
    /// <summary>
    /// Registers the DIP BelraRo actors.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class ActorRegistry
    {
        /// <summary>
        /// Adds the BelraRo to DIP mapper actor.
        /// </summary>
        /// <param name="registry">Actor registry.</param>
        /// <param name="system">Actor system</param>
        /// <param name="resolver">Dependency injection resolver.</param>
        /// <returns>Actor registry.</returns>
        public static IActorRegistry ConfigureActorRegistryDIPBelraRo(
            this IActorRegistry registry,
            ActorSystem system,
            IDependencyResolver resolver)
        {
            // Call once per actor system: the mapper is created under a fixed top-level name, so a
            // second call throws in ActorOf before TryRegister runs. An existing registry entry is
            // kept.
            registry.TryRegister<BelraRoDIPMapper>(
                system.ActorOf(resolver.Props<BelraRoDIPMapper>(), nameof(BelraRoDIPMapper)),
                overwrite: false);

            // Returns the same registry so registrations can be chained.
            return registry;
        }
    }
}
