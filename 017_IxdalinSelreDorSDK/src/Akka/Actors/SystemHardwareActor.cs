using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.SelreDor.SDK.Messages.Commands;
using Ixdalin.SelreDor.SDK.Messages.Events;
using System;
using static Ixdalin.SelreDor.SDK.Configurations.SelreDorSDKAkka;

namespace Ixdalin.SelreDor.SDK.Akka.Actors
{
    /// <summary>
    /// Represents an actor in the actor system responsible for managing system hardware information.
    /// </summary>
    internal class SystemHardwareActor : ReceiveActor
    {
        #region Fields

        public const string NAME = nameof(SystemHardwareActor);

        /// <summary>
        /// The log instance associated with the actor.
        /// Used for logging debug, info, warning, and error messages.
        /// </summary>
        private readonly ILogging _log;

        /// <summary>
        /// The mediator for distributed pub/sub in a clustered environment.
        /// </summary>
        private readonly IActorRef _mediator;

        /// <summary>
        /// The actor responsible for interacting with the Sysmgmt service bus.
        /// Used to send messages related to system hardware information to the SelreDorActor.
        /// </summary>
        private readonly ICanTell _selredor;

        /// <summary>
        /// Represents the task of operation system.
        /// </summary>
        private ICancelable? _operationTask;

        /// <summary>
        /// The request currently awaiting a reply.
        /// </summary>
        private MapSystemHardwareDetails? _currentRequest;

        #endregion


        #region Constructor

        /// <summary>
        /// Starts in Ready, where only MapSystemHardwareDetails is handled.
        /// </summary>
        public SystemHardwareActor()
        {
            _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            _selredor = SelreDorActorRefs.GetServiceBusActor(Context);

            // Initialize
            Become(Ready);
        }

        /// <summary>
        /// The default constructor runs first. The given target then replaces the service bus actor
        /// as the destination of requests.
        /// </summary>
        public SystemHardwareActor(ICanTell selredor)
            : this()
        {
            // Setting
            _selredor = selredor;
        }

        #endregion


        #region Internal Functions

        /// <summary>
        /// Creates a new <see cref="Props"/> object for the <see cref="SystemHardwareActor"/>.
        /// </summary>
        /// <returns>A new <see cref="Props"/> object representing the <see cref="SystemHardwareActor"/>.</returns>
        public static Props CreateProps()
        {
            return Props.Create<SystemHardwareActor>();
        }


        internal static Props CreateProps(ICanTell selredor)
        {
            return Props.Create<SystemHardwareActor>(selredor);
        }

        #endregion


        #region Actor Functions

        /// <summary>
        /// Called before the actor starts processing messages.
        /// </summary>
        protected override void PreStart()
        {
            _log.Debug($"Started.");

            base.PreStart();
        }

        /// <summary>
        /// Called after the actor has stopped processing messages.
        /// </summary>
        protected override void PostStop()
        {
            _log.Debug($"Stopped.");

            base.PostStop();
        }

        /// <summary>
        /// Represents the main message handling logic of the actor in the ready state.
        /// </summary>
        private void Ready()
        {
            // The actor enters Busy and the timeout is scheduled before the request goes out. A
            // reply or timeout therefore always finds the actor in Busy, and only one mapping runs
            // at a time.
            Receive<MapSystemHardwareDetails>(msg =>
            {
                _log.Info(nameof(MapSystemHardwareDetails), $"RequesterId: {msg.RequesterId} - Operation Timeout: {msg.Timeout}");

                // Enter into the busy state
                _currentRequest = msg;
                Become(Busy);

                // Operation Timeout
                _operationTask = Context.System.Scheduler.ScheduleTellOnceCancelable(msg.Timeout, Self, new CancelOperation(msg.RequesterId), ActorRefs.NoSender);

                // Send task to SysMgt
                _selredor.Tell(msg, Self);
            });
        }

        /// <summary>
        /// Represents the behavior of the actor when it is in a busy state.
        /// </summary>
        private void Busy()
        {
            // The timeout fired before any reply. Subscribers get a failed
            // MappedSystemHardwareDetails for the requester, and the actor accepts requests again.
            Receive<CancelOperation>(msg =>
            {
                // Output
                _log.Info(nameof(CancelOperation), $"RequesterId: {msg.RequesterId}");

                // Notify
                var notify = new MappedSystemHardwareDetails(msg.RequesterId, new Exception("Operation Timeout Expired"));
                _mediator.Tell(new Publish(nameof(MappedSystemHardwareDetails), notify));

                // System Ready
                Become(Ready);
            });

            // The pending timeout is cancelled before returning to Ready so it does not fire
            // during a later request. The reply is then published unchanged.
            Receive<MappedSystemHardwareDetails>(msg =>
            {
                // Output
                _log.Info(nameof(MappedSystemHardwareDetails), "Busy", $"RequesterId: {msg.RequesterId} - Ok: {msg.Info.IsOk} - Error: {msg.Info.IsError}");

                // Reply to an earlier request
                if (!Equals(msg.RequesterId, _currentRequest?.RequesterId))
                    return;

                // Timeout not needed anymore
                _operationTask?.Cancel();

                // Notify
                _mediator.Tell(new Publish(nameof(MappedSystemHardwareDetails), msg));

                // System Ready
                Become(Ready);
            });
        }

        #endregion
    }
}
