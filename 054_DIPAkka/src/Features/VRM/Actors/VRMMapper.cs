/*
 * Actor that turns a published MapVRMConfiguration command into a VRM configuration lookup and
 * republishes the answer through distributed pub-sub. It subscribes to the command topic when
 * started and unsubscribes when stopped. The mapper service replies with MappedVRMConfiguration
 * straight to this actor, which then publishes it under that event's topic.
 */
using System;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Util.Internal;
using DIP.Akka.Extensions;
using DIP.Akka.Features.VRM.Messages.Commands;
using DIP.Akka.Features.VRM.Messages.Events;
using DIP.Akka.Features.VRM.Services.Contract;

namespace DIP.Akka.Features.VRM.Actors {
    public class VRMMapper : ReceiveActor {
        public const string Name = nameof(VRMMapper);

        private readonly ILoggingAdapter _log;
        private readonly IActorRef _mediator;
        private readonly IVRMConfigurationMapper _vrmConfigurationMapper;

        private readonly string[] _topicsSubscribe = new[] {
            MapVRMConfiguration.TOPIC
        };

        public VRMMapper(IVRMConfigurationMapper vrmConfigurationMapper) {
            ArgumentNullException.ThrowIfNull(vrmConfigurationMapper, nameof(vrmConfigurationMapper));
            _vrmConfigurationMapper = vrmConfigurationMapper;

            _log = Context.GetLogger();
            _mediator = DistributedPubSub.Get(Context.System).Mediator;

            Receive<MapVRMConfiguration>(msg => {
                _log.ReceiveMessageInfo(Name, msg, Sender);
                // Passing Self as the callback sends the later reply to this actor's mailbox
                // rather than to the requester, so every result leaves through the publish handler
                // below.
                _vrmConfigurationMapper.RequestDetails(msg.CorrelationId, Self);
            });

            Receive<MappedVRMConfiguration>(msg => {
                _log.ReceiveMessageInfo(Name, msg, Sender);
                // Subscribers to the result topic, not the command's sender, receive the outcome
                // and can match it by correlation id.
                _mediator.Tell(new Publish(MappedVRMConfiguration.TOPIC, msg));
            });
        }

        public static Props CreateProps(IVRMConfigurationMapper vrmConfigurationMapper) => Props.Create<VRMMapper>(vrmConfigurationMapper);

        protected override void PreStart() {
            // Without these subscriptions the actor would never see commands published on the
            // command topic.
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
            base.PreStart();
        }

        protected override void PostStop() {
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
            base.PostStop();
        }
    }
}
