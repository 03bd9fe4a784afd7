/*
 * Coordinates package display info mapping requests by spawning one PackageDisplayInfoMapActor
 * child per MapPackageDisplayInfo and routing its answer back to whoever asked. The requestor's
 * reference is kept in _workers under the message's RequestorId until the worker replies with a
 * PackageDisplayInfoMapped carrying the same id. The reply is then forwarded to the requestor and
 * the worker is stopped. A second request with an id still in flight is only logged, so each
 * RequestorId has at most one mapping running at a time.
 */
using System;
using System.Collections.Generic;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.DependencyInjection;
using Ixdalin.Foundation.Akka.LogHandler;
using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.Services.Contract;

namespace SelreDor.UI.Akka.Actors
{
    /// <summary>
    /// Actor responsible to map package display info values.
    /// </summary>
    public class PackageDisplayInfoActor : ReceiveActor
    {
        /// <summary>
        /// The actor name.
        /// </summary>
        public const string Name = nameof(PackageDisplayInfoActor);

        /// <summary>
        /// Logger instance.
        /// </summary>
        private readonly ILogging _log;

        /// <summary>
        /// Actor factory.
        /// </summary>
        private readonly ISelreDorUIAkkaActorFactory _actorFactory;

        /// <summary>
        /// The workers.
        /// </summary>
        private readonly IDictionary<Guid, IActorRef> _workers;

        /// <summary>
        /// Gets the <see cref="PackageDisplayInfoActor"/> properties.
        /// </summary>
        /// <returns>the <see cref="PackageDisplayInfoActor"/> properties.</returns>
        public static Props CreateProps(
            ISelreDorUIAkkaActorFactory actorFactory)
        {
            return Props.Create(() => new PackageDisplayInfoActor(actorFactory));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageDisplayInfoActor"/> class.
        /// </summary>
        /// <param name="actorFactory">Actor factory.</param>
        public PackageDisplayInfoActor(
            ISelreDorUIAkkaActorFactory actorFactory
            )
        {
            _actorFactory = actorFactory.ThrowIfNull();
            _log = new Logging(Name, Context.GetLogger());
            // Keyed by RequestorId; the value is the requesting actor, not the worker, so a reply
            // can be routed back once the worker answers.
            _workers = new Dictionary<Guid, IActorRef>();
   
            Become(Ready);
        }

        /// <inheritdoc/>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        /// <inheritdoc/>
        protected override void PreStart()
        {
            _log.Debug("Started.");
            base.PreStart();
        }

        /// <inheritdoc/>
        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            base.PostStop();
        }

        /// <summary>
        /// State 'ready'. In this state the actor reacts to messages.
        /// </summary>
        private void Ready()
        {
            // Guard case, registered before the general handler because ReceiveActor tries
            // handlers in registration order: a duplicate RequestorId is dropped without starting
            // a worker or replying.
            Receive<MapPackageDisplayInfo>(
                msg => _workers.ContainsKey(msg.RequestorId),
                msg =>
                {
                    _log.Info(nameof(MapPackageDisplayInfo), $"Already working for this requestor {msg.RequestorId}");

                    return;
                });

            Receive<MapPackageDisplayInfo>(
                msg =>
                {
                    _log.Info(nameof(MapPackageDisplayInfo), $"Requestor: {msg.RequestorId}");

                    var worker = _actorFactory.CreateActor(
                        PackageDisplayInfoMapActor.Name,
                        Context);

                    // Sender here is the requestor, captured now because Sender changes with every
                    // message.
                    _workers.Add(msg.RequestorId, Sender);

                    worker.Tell(msg);
                });

            // A reply whose RequestorId has no entry is logged and discarded; nothing is
            // forwarded.
            Receive<PackageDisplayInfoMapped>(
                msg => !_workers.ContainsKey(msg.RequestorId),
                msg =>
                {
                    _log.Info(nameof(PackageDisplayInfoMapped), $"Requestor {msg.RequestorId} not found.");

                    return;
                });

            Receive<PackageDisplayInfoMapped>(
                msg =>
                {
                    _log.Info(nameof(PackageDisplayInfoMapped), $"Requestor: {msg.RequestorId}");

                    // The guard above ensures the entry exists, so the lookup result is not
                    // checked; removing it frees the id for a new request.
                    _workers.TryGetValue(msg.RequestorId, out var requestorActorRef);
                    _workers.Remove(msg.RequestorId);

                    requestorActorRef.Tell(msg);
                    // Sender is the worker that answered; stopping it ends the
                    // one-request-per-worker lifetime.
                    Context.Stop(Sender);
                });
        }
    }
}
