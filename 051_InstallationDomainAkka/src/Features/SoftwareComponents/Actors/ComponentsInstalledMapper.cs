/*
 * Relays the installed-components flow over the cluster's distributed pub-sub mediator. A collect
 * request is republished as a map request under the same correlation id. The mapped reply comes
 * back to this actor, which merges in operating-system info, filters the components and
 * republishes them as the collected result. Subscriptions follow the actor's lifecycle, and
 * success, failure and a crash while handling a mapped reply each end in a
 * CollectedComponentsInstalled for that correlation id.
 */
using System.Collections.Generic;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Ixdalin.Foundation.Collections.Generic;
using Microsoft.Extensions.Options;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.SoftwareComponents.Configurations;
using InstallationDomain.Akka.Features.SoftwareComponents.DTO;
using InstallationDomain.Akka.Features.SoftwareComponents.Services.Contract;
using AkkaEventLoggingAdapter = Akka.Event.ILoggingAdapter;
using AkkaEventLogging = Akka.Event.Logging;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Events;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Actors
{
    public class ComponentsInstalledMapper : ReceiveActor
    {
        public const string Name = nameof(ComponentsInstalledMapper);
        private readonly AkkaEventLoggingAdapter _log;
        private readonly IActorRef _mediator;
        private readonly IOperationSystemMapper _operationSystemMapper;
        private readonly IComponentsInstalledHandler _componentsInstalledHandler;

        private readonly ComponentsOptions _options;
        /// <summary>
        /// These are the two topics this actor listens on. The same array drives both subscribe and
        /// unsubscribe, so the two stay in step.
        /// </summary>
        private readonly string[] _topicsSubscribe = new string[]
        {
            CollectComponentsInstalled.TOPIC,
            MappedComponentsInstalled.TOPIC
        };

        public ComponentsInstalledMapper(
            IOptions<ComponentsOptions> options,
            IOperationSystemMapper operationSystemMapper,
            IComponentsInstalledHandler componentsInstalledHandler)
        {
            ArgumentNullException.ThrowIfNull(options.Value);
            ArgumentNullException.ThrowIfNull(operationSystemMapper);
            ArgumentNullException.ThrowIfNull(componentsInstalledHandler);

            _options = options.Value;
            _operationSystemMapper = operationSystemMapper;
            _componentsInstalledHandler = componentsInstalledHandler;

            _log = AkkaEventLogging.GetLogger(Context);
            _mediator = DistributedPubSub.Get(Context.System).Mediator;

            Receive<CollectComponentsInstalled>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Only the correlation id is carried forward; the mapped reply and the
                // operating-system lookup use it to refer back to this request.
                var e = new MapComponentsInstalled(msg.CorrelationId);
                _mediator.Tell(new Publish(MapComponentsInstalled.TOPIC, e));
            });

            // The two MappedComponentsInstalled handlers are told apart by predicate. A message
            // whose outcome is neither an error nor ok matches neither handler and goes unhandled.
            Receive<MappedComponentsInstalled>(
                msg => msg.Outcome.IsError,
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    var e = new CollectedComponentsInstalled(msg.CorrelationId, msg.Outcome.Error);
                    _mediator.Tell(new Publish(CollectedComponentsInstalled.TOPIC, e));
                });

            Receive<MappedComponentsInstalled>(
                msg => msg.Outcome.IsOk,
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    // Merge and filter receive a newly built dictionary of the Ok entries rather
                    // than the message's own collection.
                    IDictionary<string, ComponentDetails> components =
                        msg.Outcome.Ok.ToDictionary(
                            kvp => kvp.Key,
                            kvp => kvp.Value);

                    // Operating-system info is merged in only when the mapper holds an entry for
                    // this correlation id; otherwise the components go straight to filtering.
                    if (_operationSystemMapper.TryGetSoftwareInfo(msg.CorrelationId, out var operationSystem))
                    {
                        components =
                            _componentsInstalledHandler.MergeComponents(
                                components,
                                operationSystem.Ok);
                    }

                    // Filtering runs after the merge, so any merged operating-system entries are
                    // subject to the same options.
                    components = _componentsInstalledHandler.FilterComponents(
                        components,
                        _options);

                    var e = new CollectedComponentsInstalled(
                        msg.CorrelationId,
                        components.AsReadOnly());
                    _mediator.Tell(new Publish(CollectedComponentsInstalled.TOPIC, e));
                });
        }

        public static Props CreateProps(
            IOptions<ComponentsOptions> options,
            IOperationSystemMapper operationSystemMapper,
            IComponentsInstalledHandler componentsInstalledHandler)
            => Props.Create(() => new ComponentsInstalledMapper(options, operationSystemMapper, componentsInstalledHandler));

        /// <summary>
        /// If the crash happened while handling a mapped reply, the exception is published as the
        /// collected result. This way, subscribers waiting on that correlation id still get an
        /// answer.
        /// </summary>
        protected override void PreRestart(Exception cause, object message)
        {
            if (message is MappedComponentsInstalled msg)
            {
                var e = new CollectedComponentsInstalled(msg.CorrelationId, cause);
                _mediator.Tell(new Publish(CollectedComponentsInstalled.TOPIC, e));
            }

            // The base implementation stops child actors and calls PostStop, which unsubscribes
            // both topics. After the restart, PreStart subscribes them again.
            base.PreRestart(cause, message);
        }

        protected override void PreStart()
        {
            // Subscribing here instead of in the constructor lets every restart resubscribe after
            // PostStop has unsubscribed.
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
            base.PreStart();
        }

        protected override void PostStop()
        {
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
            base.PostStop();
        }
    }
}
