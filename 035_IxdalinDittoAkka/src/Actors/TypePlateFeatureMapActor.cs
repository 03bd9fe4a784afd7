/*
 * Answers MapTypePlateFeature requests. The feature service builds a type plate JSON object from
 * the hardware details in the message. The Ditto service wraps it with the thing id and command at
 * the TypePlate path, and a MappedTypePlateFeature goes back to the sender under the same
 * RequestorId. A restart caused by a failing request replies with the exception instead.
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

    public class TypePlateFeatureMapActor : ReceiveActor
    {
        public const string Name = "TypePlateFeatureMapActor";
        private readonly ILogging _log;
        private readonly IDittoService _dittoService;
        private readonly ITypePlateFeatureService _featureService;

        public TypePlateFeatureMapActor(IDittoService dittoService, ITypePlateFeatureService featureService)
        {
            _dittoService = dittoService.ThrowIfNull(nameof(dittoService));
            _featureService = featureService.ThrowIfNull(nameof(featureService));
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());

            // Sets the Ready behaviour; the Receive calls inside Ready only take effect through
            // this call.
            Become(Ready);
        }

        public static global::Akka.Actor.Props CreateProps(IDittoService dittoService, ITypePlateFeatureService featureService)
        {
            // Props.Create hands both services to the constructor by matching arguments, so their
            // order must fit the constructor's parameters.
            return global::Akka.Actor.Props.Create<TypePlateFeatureMapActor>(dittoService, featureService);
        }

        protected override void Unhandled(object message)
        {
            // Logs and swallows: skipping base.Unhandled keeps unmatched messages out of the
            // default handling.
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
            // Messages of other types fail without a reply; only a type plate request is answered
            // with the cause.
            if (message is MapTypePlateFeature msg)
            {
                Sender.Tell(new MappedTypePlateFeature(msg.RequestorId, cause));
            }

            base.PreRestart(cause, message);
        }

        // Actor State
        private void Ready()
        {
            Receive<MapTypePlateFeature>(msg =>
            {
                _log.Info(nameof(MapTypePlateFeature), $"Requestor: {msg.RequestorId}");

                var feature = _featureService.CreateTypePlateFeature(msg.Info);
                var payload = _dittoService.CreateDittoPayload(msg.ThingId, msg.Command, DittoInfo.Features.Path.TypePlate, feature);

                Sender.Tell(new MappedTypePlateFeature(msg.RequestorId, payload));
            });
        }

    }
}
