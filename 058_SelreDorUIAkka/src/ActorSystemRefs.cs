/*
 * Holds one process-wide ActorSystem in a static field until assigned.
 */
using Akka.Actor;

namespace SelreDor.UI.Akka
{
    public class ActorSystemRefs
    {
        public static ActorSystem ActorSystem;
    }
}
