/*
 * Turns network interface details into a Ditto payload on request. A MapNetworkInterfaceFeature
 * message is converted by the feature service into a JSON feature. The Ditto service then wraps it
 * at the NetworkInterfaces path, and the actor answers with a MappedNetworkInterfaceFeature
 * carrying the requester's id. If handling throws and the actor restarts, the failure is sent back
 * in the same reply type.
 */
using Ixdalin.Ditto.Akka.Messages.Commands;
using Ixdalin.Ditto.Akka.Messages.Events;
using Ixdalin.Ditto.Akka.Services.Contract;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using System;

namespace Ixdalin.Ditto.Akka.Actors
{
    using global::Akka.Actor;
    using global::Akka.Logger.Serilog;
    using ReceiveActor = global::Akka.Actor.ReceiveActor;

    public class NetworkInterfacesFeatureMapActor : ReceiveActor
    {
        public const string Name = "NetworkInterfacesFeatureMapActor";
        private readonly ILogging _log;
        private readonly IDittoService _dittoService;
        private readonly INetworkInterfacesFeatureService _featureService;

        public NetworkInterfacesFeatureMapActor(IDittoService dittoService, INetworkInterfacesFeatureService featureService)
        {
            _dittoService = dittoService.ThrowIfNull(nameof(dittoService));
            _featureService = featureService.ThrowIfNull(nameof(featureService));
            // Name is passed to the logger, so log lines from this actor are tagged with the actor
            // name.
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());

            // Registers the Ready handlers; without this call no Receive is set up and every
            // message would go to Unhandled.
            Become(Ready);
        }

        public static global::Akka.Actor.Props CreateProps(IDittoService dittoService, INetworkInterfacesFeatureService featureService)
        {
            return global::Akka.Actor.Props.Create<NetworkInterfacesFeatureMapActor>(dittoService, featureService);
        }

        protected override void Unhandled(object message)
        {
            // base.Unhandled is not called, so unmatched messages are only logged at debug level.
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
            // Only a failed MapNetworkInterfaceFeature gets a reply; it carries the exception
            // instead of a payload, under the same RequestorId.
            if (message is MapNetworkInterfaceFeature msg)
            {
                Sender.Tell(new MappedNetworkInterfaceFeature(msg.RequestorId, cause));
            }

            base.PreRestart(cause, message);
        }

        // Actor State
        private void Ready()
        {
            Receive<MapNetworkInterfaceFeature>(msg =>
            {
                _log.Info(nameof(MapNetworkInterfaceFeature), $"Requestor: {msg.RequestorId}");

                var feature = _featureService.CreateNetworkInterfacesFeature(msg.Info);
                var payload = _dittoService.CreateDittoPayload(msg.ThingId, msg.Command, DittoInfo.Features.Path.NetworkInterfaces, feature);

                // RequestorId is echoed so the caller can match this reply to its request.
                Sender.Tell(new MappedNetworkInterfaceFeature(msg.RequestorId, payload));
            });
        }

    }
}
