/*
 * Builds the Ditto payload for a hardware drives feature. The feature service turns the request's
 * Info into a feature object, the Ditto service wraps it with the thing id and command under the
 * HardwareDrives feature path, and the result goes back to the sender as a Mapped reply. If
 * handling throws and the actor restarts, a Mapped reply carrying the exception is sent instead.
 */
using System;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Ditto.Akka.Messages.Commands;
using Ixdalin.Ditto.Akka.Messages.Events;
using Ixdalin.Ditto.Akka.Services.Contract;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;

namespace Ixdalin.Ditto.Akka.Actors
{
    public class HardwareDrivesFeatureMapActor : ReceiveActor
    {
        /// <summary>
        /// DittoMapActor's GetProperActorName returns this name to select this worker for
        /// MapHardwareDrivesFeature requests.
        /// </summary>
        public const string Name = "HardwareDrivesFeatureMapActor";

        private readonly ILogging _log;
        private readonly IDittoService _dittoService;
        private readonly IHardwareDrivesFeatureService _featureService;

        public HardwareDrivesFeatureMapActor(IDittoService dittoService, IHardwareDrivesFeatureService featureService)
        {
            _dittoService = dittoService.ThrowIfNull(nameof(dittoService));
            _featureService = featureService.ThrowIfNull(nameof(featureService));

            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            Become(Ready);
        }

        public static Props CreateProps(IDittoService dittoService, IHardwareDrivesFeatureService featureService) =>
            Props.Create<HardwareDrivesFeatureMapActor>(dittoService, featureService);

        protected override void Unhandled(object message) => _log.Debug(message.GetType().Name, "Message Unhandle");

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

        /// <summary>
        /// Runs when the actor is about to restart after an exception. If the failing message was a
        /// MapHardwareDrivesFeature, a MappedHardwareDrivesFeature carrying the exception is sent,
        /// so the requestor still gets an answer for its RequestorId.
        /// </summary>
        protected override void PreRestart(Exception cause, object message)
        {
            if (message is MapHardwareDrivesFeature msg)
            {
                Sender.Tell(new MappedHardwareDrivesFeature(msg.RequestorId, cause));
            }

            base.PreRestart(cause, message);
        }

        private void Ready()
        {
            Receive<MapHardwareDrivesFeature>(msg =>
            {
                _log.Info(nameof(MapHardwareDrivesFeature), $"Requestor: {msg.RequestorId}");

                var feature = _featureService.CreateHardDrivesFeature(msg.Info);

                // Ditto path at which the feature object is placed in the payload.
                const string FeaturesAttributePath = "/features/HardwareDrives";
                var payload = _dittoService.CreateDittoPayload(msg.ThingId, msg.Command, FeaturesAttributePath, feature);

                // Replying to Sender lets the coordinator match this result to the pending request
                // by RequestorId.
                Sender.Tell(new MappedHardwareDrivesFeature(msg.RequestorId, payload));
            });
        }
    }
}
