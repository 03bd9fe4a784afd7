using Akka.Actor;
using System;

namespace Ixdalin.Foundation.Akka.Actors
{
    /// <summary>
    /// Class OutboundGatewayActor.
    /// Implements the <see cref="ReceiveActor" />
    /// </summary>
    /// <typeparam name="TMessage">The type of the message.</typeparam>
    /// <seealso cref="ReceiveActor" />
    public class OutboundGatewayActor<TMessage> : ReceiveActor
    {
        private readonly Action<TMessage> _receive;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutboundGatewayActor{TMessage}"/> class.
        /// </summary>
        /// <param name="receive">The receive.</param>
        public OutboundGatewayActor(Action<TMessage> receive)
        {
            _receive = receive.ThrowIfNull();
            // The lambda calls the stored field. The action runs one message at a time, and an
            // exception from it goes to the actor's supervisor.
            Receive<TMessage>(msg => _receive(msg));
        }

        /// <summary>
        /// Creates the props.
        /// </summary>
        /// <param name="receive">The receive.</param>
        /// <returns>Props.</returns>
        public static Props CreateProps(Action<TMessage> receive) => Props.Create(() => new OutboundGatewayActor<TMessage>(receive));
    }
}
