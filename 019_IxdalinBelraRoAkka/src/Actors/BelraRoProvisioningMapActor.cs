/*
 * Answers the three mapping queries used by the provisioning actor. Each query is passed to
 * IBelraRoProvisioningMap, and the Result becomes the matching Mapped* reply. Work is synchronous
 * inside the handler, so queries are processed one at a time in arrival order. The reply goes to
 * Sender, which for the provisioning actor's Ask is the temporary reply target that completes its
 * task.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.BelraRo.Akka.Services;
using Ixdalin.BelraRo.Akka.Messages.Queries;
using Ixdalin.Foundation;

// ReSharper disable once CheckNamespace
namespace Ixdalin.BelraRo.Akka.Actors
{
    /// <summary>
    /// Thin actor over IBelraRoProvisioningMap. Every request gets exactly one reply to its
    /// sender, holding either the mapped value or the error.
    /// </summary>
    public class BelraRoProvisioningMapActor : ReceiveActor
    {
        public const string Name = "ProvisioningInfo";

        private readonly ILogging _log;

        private readonly IBelraRoProvisioningMap _mapService;

        public BelraRoProvisioningMapActor(IBelraRoProvisioningMap belraRoProvisioningMapService)
        {
            _mapService = belraRoProvisioningMapService.ThrowIfNull(nameof(belraRoProvisioningMapService));
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());

            // Installs the three query handlers; without it every message would reach Unhandled.
            Become(Ready);
        }

        public static Props CreateProps(IBelraRoProvisioningMap belraRoProvisioningMapService)
        {
            return Props.Create<BelraRoProvisioningMapActor>(belraRoProvisioningMapService);
        }

        /// <summary>
        /// Does not call base, so messages other than the three queries are only logged.
        /// </summary>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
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

        /// <summary>
        /// MapRequestPayload carries no data; the service produces the payload on its own.
        /// </summary>
        private void Ready()
        {
            Receive<MapConnectionInfo>(msg =>
            {
                _log.Info(nameof(MapConnectionInfo), string.Empty);
                MappingConnectionInfo(msg);
            });

            Receive<MapRequestPayload>(msg =>
            {
                _log.Info(nameof(MapRequestPayload), string.Empty);
                MappingRequestPayload();
            });

            Receive<MapProvisioningInfo>(msg =>
            {
                _log.Info(nameof(MapProvisioningInfo), string.Empty);
                MappingProvisionInfo(msg);
            });
        }

        /// <summary>
        /// The error branch still replies, so an asking caller gets an error result instead of
        /// waiting out its timeout.
        /// </summary>
        private void MappingConnectionInfo(MapConnectionInfo msg)
        {
            var result = _mapService.MapConnectionInfo(msg.Content, msg.Keys);
            if (result.IsError)
            {
                _log.Error("Connection Info corrupted.");
                Sender.Tell(new MappedConnectionInfo(result.Error));
                return;
            }

            Sender.Tell(new MappedConnectionInfo(result.Ok));
        }

        private void MappingRequestPayload()
        {
            var result = _mapService.MapRequestInfo();
            if (result.IsError)
            {
                _log.Error("Request Payload corrupted.");
                Sender.Tell(new MappedRequestPayload(result.Error));
                return;
            }

            Sender.Tell(new MappedRequestPayload(result.Ok));
        }

        private void MappingProvisionInfo(MapProvisioningInfo msg)
        {
            var result = _mapService.MapProvisioningInfo(msg.Content, msg.Keys);
            if (result.IsError)
            {
                _log.Error("Provision Info corrupted.");
                Sender.Tell(new MappedProvisioningInfo(result.Error));
                return;
            }

            Sender.Tell(new MappedProvisioningInfo(result.Ok));
        }
    }
}
