using Akka.Actor;
using Ixdalin.Foundation;
using System;

namespace Ixdalin.Foundation.Akka.Actor
{
    /// <summary>
    /// Class CanTellExtensions. This class cannot be inherited.
    /// </summary>
    public static class CanTellExtensions
    {
        /// <summary>
        /// Gets the name of the actor.
        /// </summary>
        /// <param name="canTell">The can tell.</param>
        /// <returns>System.String.</returns>
        public static string GetActorName(this ICanTell canTell)
        {
            if (canTell is IActorRef actorRef)
            {
                // This is the last element of the actor path.
                return actorRef.Path.Name;
            }
            else if (canTell is ActorSelection actorSelection)
            {
                return ActorSelectionExtensions.GetActorName(actorSelection);
            }
            else
            {
                // Any other ICanTell gives null, so callers must handle a missing name.
                return null;
            }
        }
    }
}
