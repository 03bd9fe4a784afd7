/*
 * Coordinates requests to map an operation mode description. Each MapOperationModeDescription gets
 * a new worker actor, and the requester is remembered under the message's correlation id. When an
 * OperationModeDescriptionMapped comes back, the requester is looked up by that id, removed, sent
 * the result, and the replying worker is stopped.
 */
using Akka.Actor;
using Akka.Event;
using SelreDor.UI.CrossCutting.Extensions;
using SelreDor.UI.Akka.Features.OperationMode.Messages.Commands;
using SelreDor.UI.Akka.Features.OperationMode.Messages.Events;
using SelreDor.UI.Akka.Services.Contract;
using Ixdalin.Foundation;
using System;
using System.Collections.Generic;


namespace SelreDor.UI.Akka.Features.OperationMode.Actors
{
    /// <summary>
    /// Actor to request the current status of SelreDor Operation Mode for the UI.
    /// </summary>
    internal sealed class OperationModeDescriptionActor : ReceiveActor
    {
        /// <summary>
        /// The name of this actor type.
        /// </summary>
        public const string NAME = nameof(OperationModeDescriptionActor);

        /// <summary>
        /// Needed to create the child actors.
        /// </summary>
        private readonly ISelreDorUIAkkaActorFactory _actorFactory;

        /// <summary>
        /// Provides writing to console.
        /// </summary>
        private readonly ILoggingAdapter _log;

        /// <summary>
        /// Dictionary with the requesting actors.
        /// </summary>
        private readonly IDictionary<Guid, IActorRef> _workers;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="actorFactory"></param>
        public OperationModeDescriptionActor(ISelreDorUIAkkaActorFactory actorFactory)
        {
            _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
            _log = Context.GetLogger();
            _workers = new Dictionary<Guid, IActorRef>();

            Become(Ready);
        }

        /// <summary>
        /// Props to create an configured instance.
        /// </summary>
        public static Props CreateProps(ISelreDorUIAkkaActorFactory actorFactory)
        {
            return Props.Create<OperationModeDescriptionActor>(actorFactory);
        }

        /// <summary>
        /// Only logs, instead of calling the base implementation, so messages that no handler
        /// matches are not reported further.
        /// </summary>
        protected override void Unhandled(object message)
        {
            _log.Debug("Message Unhandled " + message.GetType().Name);
        }

        protected override void PreStart()
        {
            _log.Debug("Started.");
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            base.PostStop();
        }

        private void Ready()
        {
            // Handlers are tried in registration order, so this guard must stay above the general
            // handler. Without it, a repeated correlation id would make the Dictionary.Add below
            // throw on the duplicate key.
            Receive<MapOperationModeDescription>(msg => _workers.ContainsKey(msg.CorrelationId),
                msg => _log.Info($"Already working for this requestor {msg.CorrelationId}")
            );
            Receive<MapOperationModeDescription>(msg =>
            {
                _log.Info(msg, Sender);

                var worker = _actorFactory.CreateActor(OperationModeDescriptionMapActor.NAME, Context);
                // Stores the requester, not the worker. Tell from inside this actor makes Self the
                // sender, so the worker's reply returns here and is routed by this key.
                _workers.Add(msg.CorrelationId, Sender);
                worker.Tell(msg);
            });

            // Registered first for the same reason: a result whose id was never stored, or was
            // already answered, is logged and dropped.
            Receive<OperationModeDescriptionMapped>(msg => !_workers.ContainsKey(msg.CorrelationId),
                msg => _log.Info($"Requester {msg.CorrelationId} not found.")
            );

            Receive<OperationModeDescriptionMapped>(msg =>
            {
                _log.Info(nameof(OperationModeDescriptionMapped), $"Requester: {msg.CorrelationId}");

                // Despite its name, the value is the requester saved on arrival. Removing it frees
                // the id for a new request.
                _workers.TryGetValue(msg.CorrelationId, out var worker);
                _workers.Remove(msg.CorrelationId);

                worker.Tell(msg);
                // Sender is the worker that replied; it serves one request and is stopped once the
                // answer is passed on.
                Context.Stop(Sender);
            });
        }
    }
}
