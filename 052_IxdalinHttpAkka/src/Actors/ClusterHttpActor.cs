/*
 * Receives HTTP request commands from the cluster's distributed pub-sub, hands each one to a fresh
 * child worker, and publishes the worker's completion event back to the cluster. On start it
 * subscribes itself to the two command topics through the mediator, and on stop it unsubscribes.
 * Each incoming command creates a child, named after its topic, through the injected factory. When
 * that worker replies with an executed event, the worker is stopped and the event is published on
 * the matching event topic.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using Ixdalin.Http.Akka.Services.Contract;

namespace Ixdalin.Http.Akka.Actors
{
    internal class ClusterHttpActor : ReceiveActor
    {
        public const string NAME = "ClusterHttpActor";

        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        private readonly IHttpActorFactory _actorFactory;
        /// <summary>
        /// Both command topics are listed here, and the same array drives the subscribe in PreStart
        /// and the unsubscribe in PostStop, so the two stay in step.
        /// </summary>
        private readonly string[] _topicsSubscribe = new string[]
        {
            Configurations.HttpAkka.Topics.Commands.HttpRequest,
            Configurations.HttpAkka.Topics.Commands.HttpRequestSequence
        };

        public ClusterHttpActor(IHttpActorFactory actorFactory)
        {
            _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());

            // Ready installs all four message handlers. Any other message falls through to
            // Unhandled and is only logged at debug level.
            Become(Ready);
        }

        public static Props CreateProps(IHttpActorFactory actorFactory) => 
            Props.Create(() => new ClusterHttpActor(actorFactory));

        #region Akka events

        protected override void Unhandled(object message) => 
            _log.Debug(message.GetType().Name, "Message Unhandle");

        protected override void PreStart()
        {
            _log.Debug("Started.");
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

            base.PreStart();
        }

        #endregion

        #region Reception functions

        private void Ready()
        {
            Receive<HttpRequest>(msg =>
                CreateWorkerToHandleRequest(Configurations.HttpAkka.Topics.Commands.HttpRequest, msg)
            );

            Receive<HttpRequestSequence>(msg =>
                CreateWorkerToHandleRequest(Configurations.HttpAkka.Topics.Commands.HttpRequestSequence, msg)
            );

            // Sender is the worker that ran the request, so it is stopped before its result is
            // published.
            Receive<HttpRequestExecuted>(msg =>
                PublishViaMediator(Sender, Configurations.HttpAkka.Topics.Events.HttpRequestExecuted, msg)
            );

            Receive<HttpRequestSequenceExecuted>(msg =>
                PublishViaMediator(Sender, Configurations.HttpAkka.Topics.Events.HttpRequestSequenceExecuted, msg)
            );
        }

        #endregion

        #region Generic methods

        private void CreateWorkerToHandleRequest<T>(string msgType, T msg)
        {
            var workerName = GetProperActorName(msgType);
            var worker = _actorFactory.CreateActor(workerName, Context);

            worker.Tell(msg);
        }

        private void PublishViaMediator<T>(IActorRef worker, string topic, T msg)
        {
            Context.Stop(worker);
            _mediator.Tell(new Publish(topic, msg));
        }

        /// <summary>
        /// Maps a command topic to the worker name the factory builds. Only the two command topics
        /// reach here; any other input would yield an empty string.
        /// </summary>
        private string GetProperActorName(string msgType) =>
            msgType switch {
                Configurations.HttpAkka.Topics.Commands.HttpRequest => HttpActor.Name,
                Configurations.HttpAkka.Topics.Commands.HttpRequestSequence => HttpSequenceActor.Name,
                _ => string.Empty,
            };

        #endregion
    }
}
