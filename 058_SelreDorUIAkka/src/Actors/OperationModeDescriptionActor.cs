/*
 * Routes operation mode description mapping requests to short-lived mapper children, keyed by
 * requester id. Each accepted request records its sender in _workers, creates a new mapper child
 * and forwards the message. When the child replies with OperationModeDescriptionMapped, the entry
 * is removed, the result goes to the recorded requester, and the child is stopped. A repeat
 * request for an id still in progress is logged and dropped, as is a result for an unknown id.
 */
using System;
using System.Collections.Generic;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Microsoft.Extensions.Options;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.Services.Contract;

namespace SelreDor.UI.Akka.Actors
{
    /// <summary>
    /// Supervisor for operation mode description mapping and persistence
    /// </summary>
    public class OperationModeDescriptionActor : ReceiveActor
    {
        /// <summary>
        /// The name
        /// </summary>
        public const string Name = nameof(OperationModeDescriptionActor);
        private readonly ILogging _log;
        private readonly ISelreDorUIAkkaActorFactory _actorFactory;

        /// <summary>
        /// Maps a requester id to the actor that sent the request (not to the mapper child), so the
        /// mapped result can be routed back to it.
        /// </summary>
        private readonly IDictionary<Guid, IActorRef> _workers;

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationModeDescriptionActor"/> class.
        /// </summary>
        /// <param name="actorFactory">The actor factory.</param>
        public OperationModeDescriptionActor(
            ISelreDorUIAkkaActorFactory actorFactory)
        {
            _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));

            _log = new Logging(Name, Context.GetLogger());

            _workers = new Dictionary<Guid, IActorRef>();

            Become(Ready);
        }

        /// <summary>
        /// Creates the props.
        /// </summary>
        /// <param name="actorFactory">The actor factory.</param>
        /// <returns></returns>
        public static Props CreateProps(ISelreDorUIAkkaActorFactory actorFactory) =>
            Props.Create<OperationModeDescriptionActor>(actorFactory);

        /// <inheritdoc />
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        /// <inheritdoc />
        protected override void PreStart()
        {
            _log.Debug("Started.");

            base.PreStart();
        }

        /// <inheritdoc />
        protected override void PostStop()
        {
            _log.Debug("Stopped.");

            base.PostStop();
        }

        private void Ready()
        {
            // Registered before the general handler so a duplicate requester id is caught here and
            // never starts a second mapper.
            Receive<MapOperationModeDescription>(
                msg => _workers.ContainsKey(msg.RequesterId),
                msg => _log.Info(nameof(MapOperationModeDescription), $"Already working for this requestor {msg.RequesterId}"));

            Receive<MapOperationModeDescription>(msg =>
                                                 {
                                                     _log.Info(nameof(MapOperationModeDescription), $"Requester: {msg.RequesterId}");
                                                     var mapperActor = _actorFactory.CreateActor(OperationModeDescriptionMapActor.Name, Context);
                                                     // The sender is recorded before forwarding; because
                                                     // Tell is called inside this actor, the child sees
                                                     // this actor as Sender and replies here.
                                                     _workers.Add(msg.RequesterId, Sender);
                                                     mapperActor.Tell(msg);
                                                 });

            // Registered first so the general handler below only ever sees ids that are present.
            Receive<OperationModeDescriptionMapped>(
                msg => !_workers.ContainsKey(msg.RequesterId),
                msg => _log.Info(nameof(OperationModeDescriptionMapped), $"Requester {msg.RequesterId} not found."));

            Receive<OperationModeDescriptionMapped>(msg =>
                                                    {
                                                        _log.Info(nameof(OperationModeDescriptionMapped), $"Requester: {msg.RequesterId}");
                                                        // This lookup always succeeds, because the guarded
                                                        // handler above has already filtered out missing
                                                        // ids.
                                                        _workers.TryGetValue(msg.RequesterId, out IActorRef requester);
                                                        _workers.Remove(msg.RequesterId);
                                                        requester.Tell(msg);

                                                        // Sender is the mapper child that produced the
                                                        // result; each child serves exactly one request and
                                                        // is stopped afterwards.
                                                        Context.Stop(Sender);
                                                    });
        }
    }
}
