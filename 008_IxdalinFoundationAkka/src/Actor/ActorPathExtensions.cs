/*
 * Picks one element out of an actor path for callers that need its root segment.
 */
using Akka.Actor;

using System.Linq;

namespace Ixdalin.Foundation.Akka.Actor
{
    public static class ActorPathExtensions
    {
        public static string? GetRoot(this ActorPath path)
        {
            // With one or zero elements this yields the first element or null; otherwise it
            // returns index 1, so [user, a, b] gives a.
            if (1 >= path.Elements.Count)
            {
                return path.Elements.FirstOrDefault();
            }

            return path.Elements[1];
        }
    }
}
