using Akka.Actor;
using System;

namespace Ixdalin.Foundation.Akka.Actors
{
    /// <summary>
    /// Class GatewayActor.
    /// Implements the <see cref="ReceiveActor" />
    /// </summary>
    /// <typeparam name="TMessage">The type of the t message.</typeparam>
    /// <seealso cref="ReceiveActor" />
    public class GatewayActor<TMessage> : ReceiveActor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GatewayActor{TMessage}"/> class.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <exception cref="ArgumentNullException">action</exception>
        public GatewayActor(Action<TMessage> action)
        {
            // A null action fails at actor creation rather than on the first message.
            ArgumentNullException.ThrowIfNull(action);

            // Only TMessage is handled; ReceiveActor treats other messages as unhandled. The
            // action runs one message at a time on this actor.
            Receive<TMessage>(action);
        }

        /// <summary>
        /// Gets the name of the actor.
        /// </summary>
        /// <value>The name of the actor.</value>
        public string Name => "GatewayActor";

        /// <summary>
        /// Creates the props.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>Props.</returns>
        public static Props CreateProps(Action<TMessage> action) => Props.Create(() => new GatewayActor<TMessage>(action));
    }
}
