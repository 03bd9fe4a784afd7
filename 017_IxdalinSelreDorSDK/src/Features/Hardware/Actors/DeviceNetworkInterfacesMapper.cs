/*
 * Maps a device's network interfaces through the peer-to-peer handler, serving one request at a
 * time. Ready takes a MapDeviceNetworkInterfaces command, stores who sent it and its correlation
 * id, then moves to Mapping. It publishes the command with this actor as sender and arms a receive
 * timeout from the command. Mapping waits for a MappedDeviceNetworkInterfaces with that id and
 * forwards it to the stored requester. If the timeout expires first, it sends a failed result with
 * a timeout exception. Both outcomes reset state and return to Ready. A second command sent during
 * Mapping finds no handler and is unhandled, not queued.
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
    /// Describes the DeviceNetworkInterfacesMapper.
    /// This Actor is the responsible for mapping the Device Network Interfaces details.
    /// </summary>
    public class DeviceNetworkInterfacesMapper : ReceiveActor
    {
        public const string Name = "DeviceNetworkInterfacesMapper";
        
        private readonly ILoggingAdapter _log;
        private readonly ISelreDorPeerToPeerHandler _selredorHandler;

        /// <summary>
        /// Guid.Empty and Nobody.Instance mark that no request is pending.
        /// </summary>
        private Guid _operationId;
        private IActorRef _sender;

        public DeviceNetworkInterfacesMapper(ISelreDorPeerToPeerHandler selredorHandler)
        {
            ArgumentNullException.ThrowIfNull(selredorHandler);

            _selredorHandler = selredorHandler;
            _log = Context.GetLogger();

            BecomeReady();
        }

        public static Props CreateProps(ISelreDorPeerToPeerHandler selredorHandler) =>
            Props.Create(() => new DeviceNetworkInterfacesMapper(selredorHandler));

        /// <summary>
        /// A throw while handling MapDeviceNetworkInterfaces still answers the sender, with a
        /// failed result wrapping the cause. After the restart the new instance starts in Ready.
        /// </summary>
        protected override void PreRestart(Exception? cause, object? message)
        {
            if (message is MapDeviceNetworkInterfaces msg)
            {
                MappedDeviceNetworkInterfaces resultFail = new(msg.CorrelationId, cause);
                Sender.Tell(resultFail);
            }

            base.PreRestart(cause, message);
        }

        private void Ready()
        {
            Receive<MapDeviceNetworkInterfaces>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Stored because the reply's Sender will not be the original requester.
                _sender = Sender;
                _operationId = msg.CorrelationId;

                Become(Mapping);

                // With Self as sender, the result can be routed back here rather than to the
                // requester.
                _selredorHandler.PublishMessage(Context, msg, Self);

                // The timer restarts on every message received, so stale replies delay the
                // timeout.
                SetReceiveTimeout(msg.Timeout);
            });
        }

        private void Mapping()
        {
            Receive<ReceiveTimeout>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender, _operationId);

                // Carries the stored id so the requester can match the failure to its command.
                MappedDeviceNetworkInterfaces resultFail = new(_operationId, new Exception("Operation Timeout Expired"));
                _sender.Tell(resultFail);

                BecomeReady();
            });

            Receive<MappedDeviceNetworkInterfaces>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // A reply for an earlier request is dropped; the current request keeps waiting.
                if (msg.CorrelationId != _operationId)
                {
                    return;
                }

                // Stops the timer; without this, ReceiveTimeout would keep arriving once the actor
                // is Ready again.
                SetReceiveTimeout(null);

                _sender.Tell(msg);
                BecomeReady();                
            });
        }

        /// <summary>
        /// Called from the constructor and from both exits of Mapping, so state is always cleared
        /// when entering Ready.
        /// </summary>
        private void BecomeReady()
        {
            _sender = Nobody.Instance;
            _operationId = Guid.Empty;
            Become(Ready);
        }
    }    
}
