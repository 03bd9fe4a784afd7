/*
 * Routes component-info queries that arrive over distributed pub-sub to worker actors, one per
 * requestor. The actor subscribes to its topics in PreStart and unsubscribes in PostStop, and its
 * only mutable state is a map from requestor id to worker. A CollectComponentInfo creates a worker
 * and hands it the message. MappedComponentInfo replies go to that requestor's worker, and
 * ComponentInfoCollected is republished on its own topic before the worker is stopped.
 * MapComponentInfo never reaches a worker; it is republished on the "MapComponentInfo" topic.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Logging = Ixdalin.Foundation.Akka.LogHandler.Logging;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Messages.Queries;
using InstallationDomain.Akka.Services.Contract;
using System;
using System.Collections.Generic;
using Queries = InstallationDomain.Akka.Messages.Queries;

namespace InstallationDomain.Akka.Actors
{
    public class ClusterComponentInfoActor : ReceiveActor
    {
        #region Constructs

        public const string Name = "ClusterComponentInfoActor";
        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        private readonly IInstallationActorFactory _actorFactory;
        /// <summary>
        /// The same topic names drive both the subscribe and the unsubscribe calls, so the two stay
        /// paired.
        /// </summary>
        private readonly IEnumerable<string> _topicsSubscribe = new List<string> { "CollectComponentInfo", "MappedComponentInfo" };

        /// <summary>
        /// Holds one worker per requestor id; an entry lives from a CollectComponentInfo until the
        /// ComponentInfoCollected for the same id.
        /// </summary>
        private IDictionary<Guid, IActorRef> _workers;

        public ClusterComponentInfoActor(IInstallationActorFactory actorFactory)
        {
            _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));

            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            _workers = new Dictionary<Guid, IActorRef>();

            Become(Ready);
        }

        public static Props CreateProps(IInstallationActorFactory actorFactory)
        {
            return Props.Create<ClusterComponentInfoActor>(actorFactory);
        }

        /// <summary>
        /// Logs the type name of any message that no handler accepted and does not call the base
        /// method, so nothing else happens to it.
        /// </summary>
        protected override void Unhandled(object message)
        {
            this._log.Debug(message.GetType().Name, "Message Unhandle");
        }

        #endregion Constructs

        #region Life Cycle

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

            base.PostStop();
        }

        #endregion Life Cycle

        #region Receipt

        private void Ready()
        {
            // Registered before the unguarded handler because Akka tries handlers in order, so a
            // repeated request for a requestor that already has a worker is logged and dropped
            // instead of reaching Dictionary.Add, which throws on a duplicate key.
            Receive<Queries.CollectComponentInfo>(
                msg => _workers.ContainsKey(msg.RequestorId),
                msg => _log.Info(nameof(Queries.CollectComponentInfo), $"Already have a worker for this requestor {msg.RequestorId}")
            );
            Receive<Queries.CollectComponentInfo>(msg =>
            {
                _log.Info(nameof(Queries.CollectComponentInfo), $"Requestor: {msg.RequestorId}");

                var worker = _actorFactory.CreateActor("ComponentInfoActor", Context);
                _workers.Add(msg.RequestorId, worker);

                worker.Tell(msg);
            });

            Receive<Queries.MapComponentInfo>(msg =>
            {
                _log.Info(nameof(Queries.MapComponentInfo), $"Requestor: {msg.RequestorId}");

                _mediator.Tell(new Publish("MapComponentInfo", msg));
            });

            // Uses the same ordering guard: a reply for a requestor with no worker is logged and
            // dropped, so the handler below only runs when the worker lookup succeeds.
            Receive<Queries.MappedComponentInfo>(
                msg => !_workers.ContainsKey(msg.RequestorId),
                msg => _log.Info(nameof(Queries.MappedComponentInfo), $"Worker not found for this requestor {msg.RequestorId}."));

            Receive<Queries.MappedComponentInfo>(msg =>
            {
                _log.Info(nameof(Queries.MappedComponentInfo), $"Requestor: {msg.RequestorId}");

                _workers.TryGetValue(msg.RequestorId, out var worker);
                worker.Tell(msg);
            });

            Receive<Queries.ComponentInfoCollected>(
                msg => !_workers.ContainsKey(msg.RequestorId),
                msg => _log.Info(nameof(Queries.ComponentInfoCollected), $"Worker not found for this requestor {msg.RequestorId}."));

            // Publishes the result before stopping the worker and removing its entry; once the
            // entry is gone, a new CollectComponentInfo for the same id starts a fresh worker.
            Receive<Queries.ComponentInfoCollected>(msg =>
            {
                _log.Info(nameof(Queries.ComponentInfoCollected), $"Requestor: {msg.RequestorId}");
                _mediator.Tell(new Publish("ComponentInfoCollected", msg));

                _workers.TryGetValue(msg.RequestorId, out var worker);
                Context.Stop(worker);

                _workers.Remove(msg.RequestorId);
            });
        }

        #endregion Receipt
    }
}
