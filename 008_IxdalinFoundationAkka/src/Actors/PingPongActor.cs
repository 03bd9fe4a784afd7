using Akka.Actor;
using System;

namespace Ixdalin.Foundation.Akka.Actors
{
    /// <summary>
    /// Class PingPongActor.
    /// </summary>
    /// <typeparam name="TPing">The type of the t ping.</typeparam>
    /// <typeparam name="TPong">The type of the t pong.</typeparam>
    public class PingPongActor<TPing, TPong> : ReceiveActor
    {
        /// <summary>
        /// The actor name.
        /// </summary>
        public const string ActorName = "pingpong";

        private readonly Func<TPing, TPong> _pongFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="PingPongActor{TPing, TPong}"/> class.
        /// </summary>
        /// <param name="pongFactory">The pong factory.</param>
        public PingPongActor(Func<TPing, TPong> pongFactory)
        {
            _pongFactory = pongFactory.ThrowIfNull();
            // The reply goes to the sender of each ping, so a ping sent without a sender replies
            // to dead letters. If the factory throws, no reply is sent.
            Receive<TPing>(msg => Sender.Tell(_pongFactory(msg)));
        }

        /// <summary>
        /// Props the specified pong factory.
        /// </summary>
        /// <param name="pongFactory">The pong factory.</param>
        /// <returns>Props.</returns>
        public static Props Props(Func<TPing, TPong> pongFactory) => global::Akka.Actor.Props.Create(() => new PingPongActor<TPing, TPong>(pongFactory));
    }
}
