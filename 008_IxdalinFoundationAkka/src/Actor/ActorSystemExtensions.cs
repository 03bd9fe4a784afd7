using Akka.Actor;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Linq;

namespace Ixdalin.Foundation.Akka.Actor
{
    /// <summary>
    /// Class ActorSystemExtensions. This class cannot be inherited.
    /// </summary>
    public static class ActorSystemExtensions
    {
        /// <summary>
        /// Gets multiple actors in parallel based on their paths.
        /// </summary>
        /// <param name="system">The <see cref="ActorSystem"/>.</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="paths">The actor paths to retrieve.</param>
        /// <returns>An enumerable of results, each containing either the retrieved <see cref="IActorRef"/> or the <see cref="ActorPath"/> if retrieval failed.</returns>
        public static IEnumerable<Result<IActorRef, ActorPath>> GetActors(this ActorSystem system, TimeSpan timeout, params ActorPath[] paths)
        {
            // No paths gives an empty result without starting a parallel query.
            if (paths.Length == 0)
            {
                return Enumerable.Empty<Result<IActorRef, ActorPath>>();
            }

            //get actors
            return paths.AsParallel()
                          .Select(path =>
                          {
                              // Each worker blocks on its own resolve, so the lookups overlap.
                              // ToArray runs them all now and only once. The order of results need
                              // not follow the order of paths.
                              var actorOpt = system.ActorSelection(path).ResolveOneAsOpt(timeout).GetAwaiter().GetResult();
                              // A failed lookup keeps its path, so the caller can tell which one
                              // was not found.
                              return actorOpt.IsSome ? Result.Ok<IActorRef, ActorPath>(actorOpt.ValueOrThrow()) : Result.Error<IActorRef, ActorPath>(path);
                          })
                          .ToArray();
        }

        /// <summary>
        /// Gets multiple actors in parallel in an asynchronous manner, based on their paths.
        /// </summary>
        /// <param name="system">The <see cref="ActorSystem"/>.</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="paths">The actor paths to retrieve.</param>
        /// <returns>A collection of tasks that represent the asynchronous retrieval of actors. Each task yields a result containing either the retrieved <see cref="IActorRef"/> or the <see cref="ActorPath"/> if retrieval failed.</returns>
        public static IEnumerable<Task<Result<IActorRef, ActorPath>>> GetActorsAsync(this ActorSystem system, TimeSpan timeout, params ActorPath[] paths)
        {
            if (paths.Length == 0)
            {
                return Enumerable.Empty<Task<Result<IActorRef, ActorPath>>>();
            }

            // This only starts the resolves, and ToArray makes each one start exactly once. The
            // tasks may come back in any order, and each carries its own path on failure.
            return paths.AsParallel().Select(path => system.ActorSelection(path).ResolveOneAsResult(() => path, timeout)).ToArray();
        }
    }
}
