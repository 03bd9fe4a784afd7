namespace DIP.Akka.Features.Operation.Actors
{
    using System;
    using System.Linq;
    using global::Akka.Actor;
    using global::Akka.Cluster.Tools.PublishSubscribe;
    using global::Akka.Event;
    using global::Akka.Util.Internal;
    using DIP.Akka.Extensions;
    using DIP.Akka.Features.Operation.DTO;
    using DIP.Akka.Features.Operation.Messages.Commands;
    using DIP.Akka.Features.Operation.Messages.Events;
    using DIP.Akka.Services.Contract;

    /// <summary>
    /// Defines an akka based actor object which will be responsible of retrieve the operation system information.
    /// </summary>
    public class DIPOperationManager : ReceiveActor
    {
        /// <summary>
        /// A string containing the current for name.
        /// </summary>
        public const string Name = nameof(DIPOperationManager);

        private readonly ILoggingAdapter _log;
        private readonly IActorRef _mediator;
        private readonly IOperationSystemProcessor _operationSystemProcessor;
        /// <summary>
        /// Every topic here is subscribed in PreStart and unsubscribed in PostStop, so a new
        /// command topic must be added here as well as given a Receive handler.
        /// </summary>
        private readonly string[] _topicsSubscribe = [
           // commands
           MapDIPOperationStatus.TOPIC,
           MapDIPOperationMode.TOPIC,
           PersistDIPOperationMode.TOPIC,
           Features.GARTEVO.Messages.Commands.MapGARTEVOLicenses.TOPIC,
           DIPRebootCommand.TOPIC,
       ];

        /// <summary>
        /// Initializes a new instance of the <see cref="DIPOperationManager"/> class.
        /// </summary>
        /// <param name="operationSystemProcessor">An interface instance implementing the <see cref="IOperationSystemProcessor"/>.</param>
        public DIPOperationManager(IOperationSystemProcessor operationSystemProcessor)
        {
            // This check runs before any handler is registered, so a null processor fails actor
            // creation.
            ArgumentNullException.ThrowIfNull(operationSystemProcessor);

            _operationSystemProcessor = operationSystemProcessor;
            _log = Logging.GetLogger(Context);
            _mediator = DistributedPubSub.Get(Context.System).Mediator;

            // Handle the incoming command message requested in order to retrieve operation system info.
            Receive<MapDIPOperationStatus>(msg =>
            {
                // Always log the function call using the function name
                _log.ReceiveMessageInfo(Name, msg, Sender);

                string operationModeValue = _operationSystemProcessor.GetOperationMode();

                _operationSystemProcessor.TryGetOperationSystemInfo(msg.CorrelationId, out var operationInfo);
                _operationSystemProcessor.TryGetHardwareInfo(msg.CorrelationId, out var dipHardware);
                // Keeps the first six characters, e.g. "ABCDEFGH" becomes "ABCDEF". A null
                // hardware result or SKU gives null, and a SKU shorter than six characters throws,
                // so the failure reply then comes from PreRestart.
                var serialNumber_6digits = dipHardware.Ok?.SystemSKUNumber?.Remove(6);

                var operationStatusInfo = new DIPOperationStatusDetails(operationModeValue, serialNumber_6digits, operationInfo.AsReadOnly());
                var mappedDIPSystemInfoGenerateReportRequest = new MappedDIPOperationStatus(msg.CorrelationId, operationStatusInfo);

                _mediator.Tell(new Publish(MappedDIPOperationStatus.TOPIC, mappedDIPSystemInfoGenerateReportRequest));
            });

            // Handle the incoming command message requested in order to retrieve operation mode.
            Receive<MapDIPOperationMode>(msg =>
            {
                // Always log the function call using the function name
                _log.ReceiveMessageInfo(Name, msg, Sender);

                string operationModeValue = _operationSystemProcessor.GetOperationMode();

                var mappedDIPSystemInfoGenerateReportRequest = new MappedDIPOperationMode(msg.CorrelationId, new DIPOperationModeDetails(operationModeValue));

                _mediator.Tell(new Publish(MappedDIPOperationMode.TOPIC, mappedDIPSystemInfoGenerateReportRequest));
            });

            // Handle the incoming command message requested in order to set new operation mode.
            Receive<PersistDIPOperationMode>(msg =>
            {
                // Always log the function call using the function name
                _log.ReceiveMessageInfo(Name, msg, Sender);
                // Unknown modes are answered with a failed DIPOperationModePersisted and return
                // before SetOperationMode, so nothing is stored.
                if (!OperationModes.GetOperationModes().Contains(msg.OperationMode))
                {
                    var exception = new Exception("Operation Mode Value Invalid");
                    var dipOperationModePersisted_failed = new DIPOperationModePersisted(msg.CorrelationId, exception);
                    _mediator.Tell(new Publish(DIPOperationModePersisted.TOPIC, dipOperationModePersisted_failed));

                    return;
                }

                // The mode is stored before the success event is published. If storing throws,
                // PreRestart publishes a failure for this correlation ID instead.
                _operationSystemProcessor.SetOperationMode(msg.OperationMode);

                var dipOperationModePersisted = new DIPOperationModePersisted(msg.CorrelationId, new DIPOperationModeDetails(msg.OperationMode));

                _mediator.Tell(new Publish(DIPOperationModePersisted.TOPIC, dipOperationModePersisted));
            });

            // Handle the incoming command message requested in order to execute dip reboot.
            Receive<DIPRebootCommand>(msg =>
            {
                // Always log the function call using the function name
                _log.ReceiveMessageInfo(Name, msg, Sender);
            });
        }

        /// <summary>
        /// Factory method used in order to construct the <see cref="DIPOperationManager"/>.
        /// </summary>
        /// <param name="operationSystemProcessor">An interface instance implementing the <see cref="IOperationSystemProcessor"/>.</param>
        /// <returns>The actor properties being used in order to create the <see cref="DIPOperationManager"/> object.</returns>
        public static Props CreateProps(IOperationSystemProcessor operationSystemProcessor)
            => Props.Create<DIPOperationManager>(operationSystemProcessor);

        /// <inheritdoc/>
        protected override void PreStart()
        {
            // PreStart also runs after each restart, which restores the subscriptions that
            // PostStop removed.
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
            base.PreStart();
        }

        /// <inheritdoc/>
        protected override void PostStop()
        {
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
            base.PostStop();
        }

        /// <inheritdoc/>
        protected override void PreRestart(Exception reason, object message)
        {
            // The message that caused the exception is passed in here, so each request type still
            // gets a reply on its own topic carrying the exception and the original correlation
            // ID.
            switch (message)
            {
                case MapDIPOperationStatus msg:
                    {
                        var mappedDIPSystemInfoRequest = new MappedDIPOperationStatus(msg.CorrelationId, reason);
                        _mediator.Tell(new Publish(MappedDIPOperationStatus.TOPIC, mappedDIPSystemInfoRequest));
                    }

                    break;
                case MapDIPOperationMode msg:
                    {
                        var mappedDIPSystemInfoRequest = new MappedDIPOperationMode(msg.CorrelationId, reason);
                        _mediator.Tell(new Publish(MappedDIPOperationMode.TOPIC, mappedDIPSystemInfoRequest));
                    }

                    break;
                case PersistDIPOperationMode msg:
                    {
                        var persistDIPOperationMode = new DIPOperationModePersisted(msg.CorrelationId, reason);
                        _mediator.Tell(new Publish(DIPOperationModePersisted.TOPIC, persistDIPOperationMode));
                    }

                    break;
                // DIPRebootCommand and any other message get no failure reply.
                default:
                    break;
            }

            // The base call runs PostStop, which unsubscribes all topics. Akka then calls PreStart
            // after the restart, which subscribes them again.
            base.PreRestart(reason, message);
        }
    }
}
