/*
 * Handles one hardware-mapping request at a time, as an actor with two states. In Ready, a
 * MapDeviceHardware command is accepted: the actor stores the requester and correlation id,
 * switches to Mapping, passes the command to the peer-to-peer handler with itself as sender, and
 * starts a receive timeout. In Mapping, a MappedDeviceHardware reply with the same id is forwarded
 * to the stored requester. If the timeout fires first, the requester gets a failed result instead.
 * Either way the actor returns to Ready. Mapping has no handler for new commands, so a command
 * arriving then is unhandled rather than queued.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.SelreDor.SDK.Extensions;
using Ixdalin.SelreDor.SDK.Features.Hardware.DTO;
using Ixdalin.SelreDor.SDK.Features.Hardware.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Hardware.Messages.Events;
using Ixdalin.SelreDor.SDK.Messages.Contract;
using Ixdalin.SelreDor.SDK.Services.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Hardware.Actors
{
    /// <summary>
    /// Describes the DeviceHardwareMapper.
    /// This Actor is the responsible for mapping the Device Hardware details.
    /// </summary>
    public class DeviceHardwareMapper : ReceiveActor
    {
        public const string Name = "DeviceHardwareMapper";

        private readonly ILoggingAdapter _log;
        private readonly ISelreDorPeerToPeerHandler _selredorHandler;

        /// <summary>
        /// _operationId and _sender describe the request in flight; Guid.Empty and Nobody.Instance
        /// mean there is none.
        /// </summary>
        private Guid _operationId;
        private IActorRef _sender;

        public DeviceHardwareMapper(ISelreDorPeerToPeerHandler selredorHandler)
        {
            ArgumentNullException.ThrowIfNull(selredorHandler);

            _selredorHandler = selredorHandler;
            _log = Context.GetLogger();

            BecomeReady();
        }

        public static Props CreateProps(ISelreDorPeerToPeerHandler selredorHandler) =>
            Props.Create(() => new DeviceHardwareMapper(selredorHandler));

        /// <summary>
        /// If a MapDeviceHardware handler throws, the sender gets a failed result carrying the
        /// cause. The restart then builds a new instance, whose constructor puts it back in Ready.
        /// </summary>
        protected override void PreRestart(Exception? cause, object? message)
        {
            if (message is MapDeviceHardware msg)
            {
                MappedDeviceHardware resultFail = new(msg.CorrelationId, cause);
                Sender.Tell(resultFail);
            }

            base.PreRestart(cause, message);
        }

        private void Ready()
        {
            Receive<MapDeviceHardware>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Sender changes with every message, so the requester is saved for when the reply
                // arrives later from elsewhere.
                _sender = Sender;
                _operationId = msg.CorrelationId;

                Become(Mapping);

                // Self is passed as the Sender argument so the result can be addressed back to
                // this actor instead of the requester.
                _selredorHandler.PublishMessage(Context, msg, Self);

                // Any message received restarts this idle timer, including a reply with a stale
                // id. Such a reply pushes the timeout back.
                SetReceiveTimeout(msg.Timeout);
            });
        }

        private void Mapping()
        {
            Receive<ReceiveTimeout>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender, _operationId);

                // The failure reuses the stored id so the requester can match it to its command.
                MappedDeviceHardware resultFail = new(_operationId, new Exception("Operation Timeout Expired"));
                _sender.Tell(resultFail);

                BecomeReady();
            });

            Receive<MappedDeviceHardware>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // A reply for an earlier request is dropped; the current request keeps waiting.
                if (msg.CorrelationId != _operationId)
                {
                    return;
                }

                // Cancels the timer before replying. Otherwise ReceiveTimeout would keep arriving
                // after the actor is back in Ready.
                SetReceiveTimeout(null);

                _sender.Tell(msg);
                BecomeReady();                
            });
        }

        /// <summary>
        /// Used by the constructor and by both ways out of Mapping, so request state is cleared
        /// every time Ready is entered.
        /// </summary>
        private void BecomeReady()
        {
            _sender = Nobody.Instance;
            _operationId = Guid.Empty;
            Become(Ready);
        }
    }    
}
