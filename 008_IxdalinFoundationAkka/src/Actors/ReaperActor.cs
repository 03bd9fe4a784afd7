using Akka.Actor;
using Ixdalin.Foundation.Akka.Commands;
using System.Collections.Generic;

namespace Ixdalin.Foundation.Akka.Actors
{
    /// <summary>
    /// Class ReaperActor.
    /// Implements the <see cref="ReceiveActor" />
    /// </summary>
    /// <seealso cref="ReceiveActor" />
    public class ReaperActor : ReceiveActor
    {
        private readonly ICollection<IActorRef> _watchedActors;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReaperActor"/> class.
        /// </summary>
        public ReaperActor()
        {
            _watchedActors = new List<IActorRef>();
            Receive<WatchMe>(msg =>
            {
                // The check stops an actor being watched and listed twice. The lookup is a linear
                // scan.
                if (!_watchedActors.Contains(msg.Actor))
                {
                    // Watch is what makes a Terminated message arrive for this actor.
                    Context.Watch(msg.Actor);
                    _watchedActors.Add(msg.Actor);
                }
            });

            Receive<Terminated>(msg =>
            {
            });
        }
    }
}
