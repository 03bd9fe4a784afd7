/*
 * Maps software update data for Ditto in one Ready state with five handlers. Four of them take
 * details from a message and build a JSON object with the feature service. They wrap it with the
 * Ditto service at a SoftwareUpdatable feature or status-property path, then reply to the sender
 * with the message's RequestorId. The fifth parses raw byte content into an operation result
 * without building a payload. When a handler throws and the actor restarts, ReportException sends
 * the cause back in the reply type that matches the failed request.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Ditto.Akka.Messages.Commands;
using Ixdalin.Ditto.Akka.Messages.Events;
using Ixdalin.Ditto.Akka.Services.Contract;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using System;

namespace Ixdalin.Ditto.Akka.Actors
{
    using ActorRef = global::Akka.Actor.IActorRef;
    using global::Akka.Actor;
    using global::Akka.Logger.Serilog;
    using ReceiveActor = global::Akka.Actor.ReceiveActor;

    public class SoftwareUpdatableFeatureMapActor : ReceiveActor
    {
        public const string Name = "SoftwareUpdatableFeatureMapActor";
        private readonly ILogging _log;
        private readonly IDittoService _dittoService;
        private readonly ISoftwareUpdatableFeatureService _featureService;

        public SoftwareUpdatableFeatureMapActor(IDittoService dittoService, ISoftwareUpdatableFeatureService featureService)
        {
            _dittoService = dittoService.ThrowIfNull(nameof(dittoService));
            _featureService = featureService.ThrowIfNull(nameof(featureService));
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());

            // Become installs the handlers registered in Ready; it runs in the constructor so the
            // actor can answer its first message.
            Become(Ready);
        }

        public static global::Akka.Actor.Props CreateProps(IDittoService dittoService, ISoftwareUpdatableFeatureService featureService)
        {
            return global::Akka.Actor.Props.Create<SoftwareUpdatableFeatureMapActor>(dittoService, featureService);
        }

        protected override void Unhandled(object message)
        {
            // Unmatched messages are logged at debug level only, since base.Unhandled is skipped.
            _log.Debug(message.GetType().Name, $"Message Unhandle");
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

        protected override void PreRestart(Exception cause, object message)
        {
            // Sender is passed in explicitly so ReportException can answer with the failure, after
            // which the default restart steps follow.
            ReportException(cause, message, Sender);
            base.PreRestart(cause, message);
        }

        // Actor State
        private void Ready()
        {
            Receive<MapSoftwareUpdatableOperationInfo>(msg =>
            {
                _log.Info(nameof(MapSoftwareUpdatableOperationInfo), $"Requestor: {msg.RequestorId}");
                // The raw bytes in msg.Content go straight to the service, and the result is sent
                // back as is, with no Ditto payload around it.
                var info = _featureService.GetSoftwareUpdatableOperationValues(msg.Content);

                Sender.Tell(new MappedSoftwareUpdatableOperationInfo(msg.RequestorId, info));
            });

            Receive<MapSoftwareUpdatableFeature>(msg =>
            {
                _log.Info(nameof(MapSoftwareUpdatableFeature), $"Requestor: {msg.RequestorId}");

                var feature = _featureService.CreateSoftwareUpdatableFeature(msg.Info);
                // The whole feature is written at /features/SoftwareUpdatable, while the next
                // three handlers target single properties under properties/status.
                var payload = _dittoService.CreateDittoPayload(msg.ThingId, msg.Command, DittoInfo.Features.Path.SoftwareUpdatable, feature);

                Sender.Tell(new MappedSoftwareUpdatableFeature(msg.RequestorId, payload));
            });

            Receive<MapSoftwareUpdatableInstalledDependenciesProperty>(msg =>
            {
                _log.Info(nameof(MapSoftwareUpdatableInstalledDependenciesProperty), $"Requestor: {msg.RequestorId}");

                var feature = _featureService.CreateInstalledDependenciesProperty(msg.Info);
                var payload = _dittoService.CreateDittoPayload(msg.ThingId, msg.Command, DittoInfo.Features.Path.SoftwareUpdatableInstalledDependencies, feature);

                Sender.Tell(new MappedSoftwareUpdatableInstalledDependenciesProperty(msg.RequestorId, payload));
            });

            Receive<MapSoftwareUpdatableLastOperationProperty>(msg =>
            {
                _log.Info(nameof(MapSoftwareUpdatableLastOperationProperty), $"RRequestor: {msg.RequestorId}");

                var feature = _featureService.CreateLastOperationProperty(msg.Info);
                var payload = _dittoService.CreateDittoPayload(msg.ThingId, msg.Command, DittoInfo.Features.Path.SoftwareUpdatableLastOperation, feature);

                Sender.Tell(new MappedSoftwareUpdatableLastOperationProperty(msg.RequestorId, payload));
            });

            Receive<MapSoftwareUpdatableLastFailedOperationProperty>(msg =>
            {
                _log.Info(nameof(MapSoftwareUpdatableLastFailedOperationProperty), $"Requestor: {msg.RequestorId}");

                // The same last-operation builder is used as in the previous handler; only the
                // target path differs, lastFailedOperation instead of lastOperation.
                var feature = _featureService.CreateLastOperationProperty(msg.Info);
                var payload = _dittoService.CreateDittoPayload(msg.ThingId, msg.Command, DittoInfo.Features.Path.SoftwareUpdatableLastFailedOperation, feature);

                Sender.Tell(new MappedSoftwareUpdatableLastFailedOperationProperty(msg.RequestorId, payload));
            });
        }

        /// <summary>
        /// Each check tests one request type and replies with the matching Mapped message built
        /// from the exception; the first match returns. A message of any other type, or null,
        /// matches nothing and gets no reply. The parameter named Sender hides the actor's own
        /// Sender property inside this method.
        /// </summary>
        private void ReportException(Exception cause, object message, ActorRef Sender)
        {
            if (message is MapSoftwareUpdatableFeature msg)
            {
                Sender.Tell(new MappedSoftwareUpdatableFeature(msg.RequestorId, cause));
                return;
            }

            if (message is MapSoftwareUpdatableInstalledDependenciesProperty msg1)
            {
                Sender.Tell(new MappedSoftwareUpdatableInstalledDependenciesProperty(msg1.RequestorId, cause));
                return;
            }

            if (message is MapSoftwareUpdatableLastOperationProperty msg2)
            {
                Sender.Tell(new MappedSoftwareUpdatableLastOperationProperty(msg2.RequestorId, cause));
                return;
            }

            if (message is MapSoftwareUpdatableLastFailedOperationProperty msg3)
            {
                Sender.Tell(new MappedSoftwareUpdatableLastFailedOperationProperty(msg3.RequestorId, cause));
                return;
            }

            if (message is MapSoftwareUpdatableOperationInfo msg4)
            {
                Sender.Tell(new MappedSoftwareUpdatableOperationInfo(msg4.RequestorId, cause));
                return;
            }
        }
    }
}
