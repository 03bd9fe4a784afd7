/*
 * Parses the content of a MapOperationModeDescription through the injected service and answers the
 * sender with an OperationModeDescriptionMapped carrying the request's correlation id. Three
 * outcomes are answered: a parsed value, a failure when the service returns null, and, through
 * PreRestart, a failure built from the exception message when handling throws. The correlation id
 * is what lets the coordinating actor route the reply.
 */
using Akka.Actor;
using Akka.Event;
using SelreDor.UI.Akka.Features.OperationMode.Messages.Commands;
using SelreDor.UI.Akka.Features.OperationMode.Messages.Events;
using SelreDor.UI.Akka.Features.OperationMode.Services.Contract;
using SelreDor.UI.Akka.Features.OperationMode.ValueObjects;
using Ixdalin.Foundation;
using System;

namespace SelreDor.UI.Akka.Features.OperationMode.Actors
{
    /// <summary>
    /// Maps JSON formatted OperationMode <c>MapOperationModeDescription</c> to the OperationModeDescription value object.
    /// </summary>
    internal sealed class OperationModeDescriptionMapActor : ReceiveActor
    {
        /// <summary>
        /// The name of this actor type.
        /// </summary>
        public const string NAME = nameof(OperationModeDescriptionMapActor);

        /// <summary>
        /// Provides writing to console.
        /// </summary>
        private readonly ILoggingAdapter _log;

        /// <summary>
        /// Needed to parse the content to delivery type.
        /// </summary>
        private readonly IOperationModeDescriptionService _operationModeDescriptionService;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="operationModeDescriptionService"></param>
        public OperationModeDescriptionMapActor(IOperationModeDescriptionService operationModeDescriptionService)
        {
            _operationModeDescriptionService = operationModeDescriptionService.ThrowIfNull(nameof(operationModeDescriptionService));
            _log = Context.GetLogger();
            Become(Ready);
        }

        /// <summary>
        /// Props to create an configured instance.
        /// </summary>
        public static Props CreateProps(IOperationModeDescriptionService operationModeDescriptionService)
        {
            return Props.Create<OperationModeDescriptionMapActor>(operationModeDescriptionService);
        }

        protected override void Unhandled(object message)
        {
            _log.Debug("Message Unhandled " + message.GetType().Name);
        }

        protected override void PreStart()
        {
            _log.Debug("started.");
        }

        protected override void PostStop()
        {
            _log.Debug("stopped.");
        }

        protected override void PreRestart(Exception cause, object message)
        {
            // Runs when handling a message threw and the actor is being restarted. If that message
            // was a map request, the exception text is returned as a failure so the requester
            // still gets an answer.
            if (message is MapOperationModeDescription msg)
            {
                Sender.Tell(new OperationModeDescriptionMapped(msg.CorrelationId,
                    new MapOperationModeDescriptionFailed(cause.Message)));
            }
            // The base call keeps Akka's normal restart steps, which stop children and call
            // PostStop.
            base.PreRestart(cause, message);
        }

        private void Ready()
        {
            Receive<MapOperationModeDescription>(msg =>
            {
                // A null result is treated as a parse failure; an exception thrown here reaches
                // PreRestart if the supervisor restarts this actor.
                var dositrc = _operationModeDescriptionService.ParseOperationModeDescription(msg.Content);

                if (dositrc is not null)
                {
                    Sender.Tell(new OperationModeDescriptionMapped(msg.CorrelationId, dositrc));
                }
                else
                {
                    // A null parse still gets a reply, with a fixed failure message in place of
                    // the value, so the coordinator can release the requester's entry.
                    Sender.Tell(new OperationModeDescriptionMapped(msg.CorrelationId,
                        new MapOperationModeDescriptionFailed("Failed to parse OperationModeDescription.")));
                }
            });
        }
    }
}
