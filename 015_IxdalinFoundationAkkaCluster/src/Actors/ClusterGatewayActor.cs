/*
 * Connects local code to the cluster's distributed publish-subscribe mediator. When the actor
 * starts it looks up the mediator and subscribes itself to every configured topic. After that, a
 * Forward command is republished on its own topic, and any other message whose exact runtime type
 * is in the configured list is handed to the receive callback. CreateProps builds the actor from
 * the same three arguments its constructor validates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Ixdalin.Foundation.Akka.Cluster.Commands;
using Collection = Ixdalin.Foundation.Collections.Generic;

namespace Ixdalin.Foundation.Akka.Cluster.Actors
{
    public class ClusterGatewayActor : UntypedActor
    {
        /// <summary>
        /// Assigned in PreStart rather than in the constructor, so OnReceive relies on PreStart
        /// having already run.
        /// </summary>
        private IActorRef _mediator;
        private readonly Action<object> _receive;
        private readonly ICollection<Type> _receiveTypes;
        private readonly ICollection<string> _topics;

        #region Constructors
        public ClusterGatewayActor(IEnumerable<string> topics, IEnumerable<Type> receiveTypes, Action<object> receive)
        {
            _receive = receive.ThrowIfNull(nameof(receive));
            // Both sequences are copied into arrays at construction, so later changes to the
            // caller's sequences have no effect.
            _receiveTypes = receiveTypes.ThrowIfNull(nameof(receiveTypes)).ToArray();
            _topics = topics.ThrowIfNull(nameof(topics)).ToArray();
        }
        #endregion

        public string Name => "ClusterGatewayActor";
        #region Methods
        protected override void OnReceive(object message)
        {
            if (message is Forward cmd)
            {
                _mediator.Tell(new Publish(cmd.Topic, cmd.Message), Self);
            }
            else
            {
                // The match uses the exact runtime type, so a subclass of a listed type is not
                // passed on. Messages that match nothing are dropped silently and are not reported
                // as unhandled.
                if (_receiveTypes.Contains(message.GetType()))
                {
                    _receive?.Invoke(message);
                }
            }
        }
        protected override void PreStart()
        {
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            foreach (var topic in _topics)
            {
                _mediator.Tell(new Subscribe(topic, Self));
            }
        }
        #endregion

        public static Props CreateProps(IEnumerable<string> topics, IEnumerable<Type> receiveTypes, Action<object> receive) => Props.Create<ClusterGatewayActor>(topics, receiveTypes, receive);
    }
}
