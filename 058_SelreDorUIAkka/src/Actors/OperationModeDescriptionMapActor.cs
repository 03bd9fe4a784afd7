/*
 * Parses a request's content into an operation mode description with the injected service and
 * replies to the sender with OperationModeDescriptionMapped, carrying the same requester id. If
 * parsing throws and the actor is restarted, PreRestart first sends a failure result for that
 * requester. This way the parent still gets an answer and can clear its entry and stop this child.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using System;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.Services.Contract;

namespace SelreDor.UI.Akka.Actors
{
    /// <summary>
    /// Operation mode description mapper actor.
    /// </summary>
    public class OperationModeDescriptionMapActor : ReceiveActor
    {
        /// <summary>
        /// The name
        /// </summary>
        public const string Name = nameof(OperationModeDescriptionMapActor);
        private readonly ILogging _log;
        private readonly IOperationModeDescriptionService _operationModeDescriptionService;

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationModeDescriptionMapActor"/> class.
        /// </summary>
        /// <param name="operationModeDescriptionService">The operation mode description service.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public OperationModeDescriptionMapActor(IOperationModeDescriptionService operationModeDescriptionService)
        {
            _operationModeDescriptionService = operationModeDescriptionService.ThrowIfNull(nameof(operationModeDescriptionService));
            _log = new Logging(Name, Context.GetLogger());

            Become(Ready);
        }

        /// <summary>
        /// Creates the props.
        /// </summary>
        /// <param name="operationModeDescriptionService">The operation mode description service.</param>
        /// <returns></returns>
        public static Props CreateProps(IOperationModeDescriptionService operationModeDescriptionService)
        {
            return Props.Create<OperationModeDescriptionMapActor>(operationModeDescriptionService);
        }

        /// <inheritdoc />
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        /// <inheritdoc />
        protected override void PreStart()
        {
            _log.Debug("started.");
        }

        /// <inheritdoc />
        protected override void PostStop()
        {
            _log.Debug("stopped.");
        }

        /// <inheritdoc />
        protected override void PreRestart(Exception cause, object message)
        {
            // The message passed in is the one whose processing threw, and Sender still refers to
            // its sender. For example, a parse error "X" sends the parent
            // OperationModeDescriptionMapped(id, MapOperationModeDescriptionFailed("X")).
            if (message is MapOperationModeDescription mapMsg)
            {
                Sender.Tell(new OperationModeDescriptionMapped(mapMsg.RequesterId, new MapOperationModeDescriptionFailed(cause.Message)));
            }

            // The base implementation still runs, so the default restart clean-up (stopping
            // children, calling PostStop) is kept.
            base.PreRestart(cause, message);
        }

        private void Ready()
        {
            Receive<MapOperationModeDescription>(msg =>
                                                 {
                                                     // Any exception thrown here propagates to
                                                     // supervision and ends in the PreRestart reply above
                                                     // instead of a normal result.
                                                     var operationModeDesc = _operationModeDescriptionService.ParseOperationModeDescription(msg.Content);
                                                     Sender.Tell(new OperationModeDescriptionMapped(msg.RequesterId, operationModeDesc));
                                                 });
        }
    }
}
