/*
 * Routes package description mapping requests to short-lived worker children and relays each
 * result back to the original requester. A MapPackageDescription creates a worker through the
 * actor factory, records the sender under the request's RequestorId and forwards the message. When
 * the PackageDescriptionMapped comes back, the entry is removed, the result goes to that requester
 * and the worker is stopped. RequestorId is the only correlation key, so at most one request per
 * id is in flight.
 */
using System;
using System.Collections.Generic;

using Akka.Actor;
using Akka.Logger.Serilog;

using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;

using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.Services.Contract;

namespace SelreDor.UI.Akka.Actors
{
    /// <summary>
    /// Package Description Actor.
    /// </summary>
    public class PackageDescriptionActor : ReceiveActor
    {
        /// <summary>
        /// Name of Actor
        /// </summary>
        public const string Name = "PackageDescriptionInfo";

        private readonly ILogging _log;
        private readonly ISelreDorUIAkkaActorFactory _actorFactory;

        /// <summary>
        /// Keyed by RequestorId and holding the requester's reference, not the worker's; an entry
        /// exists only while its request is in flight.
        /// </summary>
        private readonly IDictionary<Guid, IActorRef> _workers;

        /// <summary>
        /// <see cref="PackageDescriptionActor"/> Constructor.
        /// </summary>
        /// <param name="actorFactory"></param>
        public PackageDescriptionActor(ISelreDorUIAkkaActorFactory actorFactory)
        {
            _actorFactory = actorFactory.ThrowIfNull();
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _workers = new Dictionary<Guid, IActorRef>();
            Become(Ready);
        }

        /// <summary>
        /// Create Actor Props.
        /// </summary>
        /// <param name="actorFactory"></param>
        /// <returns></returns>
        public static Props CreateProps(ISelreDorUIAkkaActorFactory actorFactory)
        {
            return Props.Create<PackageDescriptionActor>(actorFactory);
        }

        /// <summary>
        /// Unhandle logger.
        /// </summary>
        /// <param name="message">Message</param>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        /// <summary>
        /// Prestart hook
        /// </summary>
        protected override void PreStart()
        {
            _log.Debug("Started.");
            base.PreStart();
        }

        /// <summary>
        /// Poststop hook
        /// </summary>
        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            base.PostStop();
        }

        private void Ready()
        {
            // Guarded handlers come first because Akka tries handlers in registration order. A
            // duplicate id that is still in flight is logged and dropped with no reply.
            Receive<MapPackageDescription>(
                msg => _workers.ContainsKey(msg.RequestorId),
                msg =>
                {
                    _log.Info("MapPackageDescription", $"Already working for this requestor {msg.RequestorId}");
                });

            Receive<MapPackageDescription>(msg =>
            {
                _log.Info("MapPackageDescription", $"Requestor: {msg.RequestorId}");
                var worker = _actorFactory.CreateActor("PackageDescriptionMapActor", Context);
                _workers.Add(msg.RequestorId, Sender);
                // Told from inside the actor, so the worker sees this actor as Sender and replies
                // here.
                worker.Tell(msg);
            });

            // Results for unknown ids, such as a second reply for an id already answered, are
            // logged and ignored.
            Receive<PackageDescriptionMapped>(
                msg => !_workers.ContainsKey(msg.RequestorId),
                msg =>
                {
                    _log.Info("PackageDescriptionMapped", $"Requestor {msg.RequestorId} not found.");
                });

            Receive<PackageDescriptionMapped>(msg =>
            {
                _log.Info("PackageDescriptionMapped", $"Requestor: {msg.RequestorId}");
                _workers.TryGetValue(msg.RequestorId, out var requestor);
                _workers.Remove(msg.RequestorId);

                requestor.Tell(msg);
                // Sender here is the worker that answered; stopping it means each worker serves
                // one request.
                Context.Stop(Sender);
            });
        }
    }
}
