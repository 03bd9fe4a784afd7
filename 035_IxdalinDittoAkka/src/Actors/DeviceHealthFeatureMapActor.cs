/*
 * Turns device health mapping requests into payloads for a Ditto thing and replies to the sender
 * with either the payload or an error. Each of the four request types follows the same path: start
 * a one-shot 30-second timer, ask the feature service for values, build a feature or property path
 * from the provider and sensor IDs, let the Ditto service wrap them into a payload, reply, then
 * cancel the timer. Failures reach the requester through ReportException, either from PreRestart
 * when a handler throws or from the timer's CancelOperation message.
 */
using System;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Commands;
using Ixdalin.Ditto.Akka.Messages.Events;
using Ixdalin.Ditto.Akka.Services.Contract;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;

namespace Ixdalin.Ditto.Akka.Actors
{
    public class DeviceHealthFeatureMapActor : ReceiveActor
    {
        public const string Name = nameof(DeviceHealthFeatureMapActor);
        private readonly ILogging _log;
        private readonly IDittoService _dittoService;
        private readonly IDeviceHealthFeatureService _featureService;
        /// <summary>
        /// Delay before the timer delivers a CancelOperation to this actor; fixed at 30 seconds in
        /// the constructor.
        /// </summary>
        private readonly TimeSpan _operationTimeout;
        /// <summary>
        /// Timer of the message currently being handled; each mapping handler replaces it, which
        /// holds because the actor processes one message at a time.
        /// </summary>
        private ICancelable _scheduler;
        public DeviceHealthFeatureMapActor(IDittoService dittoService, IDeviceHealthFeatureService featureService)
        {
            _dittoService = dittoService.ThrowIfNull(nameof(dittoService));
            _featureService = featureService.ThrowIfNull(nameof(featureService));
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _operationTimeout = TimeSpan.FromSeconds(30);
            // Registers the four mapping handlers and the CancelOperation handler; without this
            // call every message would go to Unhandled.
            Become(Ready);
        }
        public static Props CreateProps(IDittoService dittoService, IDeviceHealthFeatureService featureService)
            => Props.Create<DeviceHealthFeatureMapActor>(dittoService, featureService);
        /// <summary>
        /// Unmatched messages are only logged by type name and get no reply.
        /// </summary>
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
        protected override void PreRestart(Exception cause, object message)
        {
            // Runs when a handler throws: ReportException matches the failing message, so the
            // requester gets the response type it expects, carrying the exception instead of a
            // payload.
            ReportException(cause, message, Sender);
            base.PreRestart(cause, message);
        }
        private void Ready()
        {
            #region MapDeviceHealthFeature
            Receive<MapDeviceHealthFeature>(msg =>
            {
                _log.Info(nameof(MapDeviceHealthFeature), $"Requestor: {msg.RequestorId}");
                // The timer starts before any work, so a CancelOperation with this sender and
                // message is queued unless the Cancel call below runs first.
                _scheduler = CreateScheduler(Sender, msg);
                var values = _featureService.CreateDeviceHealthFeature(msg.Info);
                // Example: ProviderID "P1" gives "/features/DeviceHealth:P1".
                var path = "/features/DeviceHealth:{ProviderID}".Replace("{ProviderID}", msg.Info.ProviderID); ;
                var ditto_payload = _dittoService.CreateDittoPayload(msg.ThingId, msg.Command, path, values);
                Sender.Tell(new MappedDeviceHealthFeature(msg.RequestorId, ditto_payload));
                // Reached only when every step above succeeded; if one throws, the timer stays
                // scheduled.
                _scheduler.Cancel();
            });
            #endregion
            #region MapDeviceHealthActiveSensorProperty
            Receive<MapDeviceHealthActiveSensorProperty>(msg =>
            {
                _log.Info(nameof(MapDeviceHealthActiveSensorProperty), $"Requestor: {msg.RequestorId}");
                _scheduler = CreateScheduler(Sender, msg);
                var values = _featureService.CreateActiveSensorProperty(msg.Info);
                // Both placeholders are replaced, so ProviderID "P1" and SensorID "S2" give
                // "/features/DeviceHealth:P1/properties/status/activeSensors/S2/value".
                var path = "/features/DeviceHealth:{ProviderID}/properties/status/activeSensors/{SensorID}/value".Replace("{ProviderID}", msg.Info.ProviderID).Replace("{SensorID}", msg.Info.SensorID);
                var ditto_payload = _dittoService.CreateDittoPayload(msg.ThingId, msg.Command, path, values);
                Sender.Tell(new MappedDeviceHealthActiveSensorProperty(msg.RequestorId, ditto_payload));
                _scheduler.Cancel();
            });
            #endregion
            #region MapDeviceHealthStateProperty
            Receive<MapDeviceHealthStateProperty>(msg =>
            {
                _log.Info(nameof(MapDeviceHealthStateProperty), $"Requestor: {msg.RequestorId}");
                _scheduler = CreateScheduler(Sender, msg);
                string values = _featureService.CreateProviderStateProperty(msg.Info);
                // Example: ProviderID "P1" gives
                // "/features/DeviceHealth:P1/properties/status/state".
                var path = "/features/DeviceHealth:{ProviderID}/properties/status/state".Replace("{ProviderID}", msg.Info.ProviderID); ;
                var ditto_payload = _dittoService.CreateDittoPayload(msg.ThingId, msg.Command, path, values);
                Sender.Tell(new MappedDeviceHealthStateProperty(msg.RequestorId, ditto_payload));
                _scheduler.Cancel();
            });
            #endregion
            #region MapDeviceHealthLastPingProperty
            Receive<MapDeviceHealthLastPingProperty>(msg =>
            {
                _log.Info(nameof(MapDeviceHealthLastPingProperty), $"Requestor: {msg.RequestorId}");
                _scheduler = CreateScheduler(Sender, msg);
                string values = _featureService.CreateProviderLastPingProperty(msg.Info);
                var path = "/features/DeviceHealth:{ProviderID}/properties/status/lastPing".Replace("{ProviderID}", msg.Info.ProviderID); ;
                var ditto_payload = _dittoService.CreateDittoPayload(msg.ThingId, msg.Command, path, values);
                Sender.Tell(new MappedDeviceHealthLastPingProperty(msg.RequestorId, ditto_payload));
                _scheduler.Cancel();
            });
            #endregion
            // The scheduler sends this with no sender, so the reply target and the message that
            // picks the response type both come from the record.
            Receive<CancelOperation>(msg => { _log.Info(nameof(CancelOperation), "Operation Cancel By Timeout"); ReportException(new Exception("Timeout Expired"), msg.Message, msg.Sender); });
        }
        private void ReportException(Exception cause, object message, IActorRef Sender)
        {
            // Replies go to the IActorRef parameter, which shadows the actor's Sender property;
            // this lets the timeout path reach the original requester.
            switch (message)
            {
                case MapDeviceHealthFeature msg:
                    Sender.Tell(new MappedDeviceHealthFeature(msg.RequestorId, cause));
                    break;
                case MapDeviceHealthActiveSensorProperty msg:
                    Sender.Tell(new MappedDeviceHealthActiveSensorProperty(msg.RequestorId, cause));
                    break;
                case MapDeviceHealthStateProperty msg:
                    Sender.Tell(new MappedDeviceHealthStateProperty(msg.RequestorId, cause));
                    break;
                case MapDeviceHealthLastPingProperty msg:
                    Sender.Tell(new MappedDeviceHealthLastPingProperty(msg.RequestorId, cause));
                    break;
                // Messages of any other type get no reply.
                default: break;
            }
        }
        /// <summary>
        /// Self is the recipient and ActorRefs.NoSender the sender, so the requester has to travel
        /// inside CancelOperation.
        /// </summary>
        private ICancelable CreateScheduler<TMessage>(IActorRef Sender, TMessage Message) => Context.System.Scheduler.ScheduleTellOnceCancelable(_operationTimeout, Self, new CancelOperation(Sender, Message), ActorRefs.NoSender);
        /// <summary>
        /// Private nested record, so only this actor can create the message it sends to itself.
        /// </summary>
        private record CancelOperation(IActorRef Sender, object Message);
    }
}
