using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.SelreDor.SDK.Messages.Commands;
using Ixdalin.SelreDor.SDK.Messages.Events;
using System;
using static Ixdalin.SelreDor.SDK.Configurations.SelreDorSDKAkka;
using Akka.Actor;
using Akka.Logger.Serilog;
using Akka.Cluster.Tools.PublishSubscribe;

namespace Ixdalin.SelreDor.SDK.Akka.Actors
{
    /// <summary>
    /// Represents an actor in the actor system responsible for managing system information.
    /// </summary>
    internal class SystemActor : ReceiveActor
    {
        #region Fields

        /// <summary>
        /// Used as the log source name passed to Logging.
        /// </summary>
        public const string NAME = nameof(SystemActor);

        /// <summary>
        /// The log instance associated with the actor.
        /// Used for logging debug, info, warning, and error messages.
        /// </summary>
        private readonly ILogging _log;

        /// <summary>
        /// The <see cref="IActorRef"/> for the mediator actor.
        /// Used for sending messages to the mediator actor.
        /// </summary>
        private readonly IActorRef _mediator;

        /// <summary>
        /// The actor responsible for interacting with the Sysmgmt service bus.
        /// Used to send messages related to system information to the SelreDorActor.
        /// </summary>
        private readonly ICanTell _selredor;

        /// <summary>
        /// Represents the task of operation mode.
        /// </summary>
        private ICancelable _operationTask;

        #endregion

        #region Constructor

        /// <summary>
        /// Default wiring resolves the service bus actor through SelreDorActorRefs and starts in
        /// Ready, so only collect or persist requests are accepted at first.
        /// </summary>
        public SystemActor()
        {
            _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            _selredor = SelreDorActorRefs.GetServiceBusActor(Context);

            // Initialize
            Become(Ready);
        }

        /// <summary>
        /// The default constructor runs first, so the service bus lookup still happens. The given
        /// target then replaces it, so requests can go to any ICanTell.
        /// </summary>
        public SystemActor(ICanTell selredor)
            : this()
        {
            // Setting
            _selredor = selredor;
        }

        #endregion


        #region Internal Functions

        /// <summary>
        /// Creates a new <see cref="Props"/> object for the <see cref="SystemActor"/>.
        /// </summary>
        /// <returns>A new <see cref="Props"/> object representing the <see cref="SystemActor"/>.</returns>
        public static Props CreateProps()
        {
            return Props.Create<SystemActor>();
        }


        /// <summary>
        /// Routes requests to the given target instead of the service bus actor.
        /// </summary>
        internal static Props CreateProps(ICanTell selredor)
        {
            return Props.Create<SystemActor>(selredor);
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
            // Each request switches to a busy state and schedules its timeout before it is sent.
            // The reply comes back to Self, which is passed as sender, and is handled after this
            // handler returns, so it always finds the busy state. This keeps one operation running
            // at a time.
            Receive<CollectOperationMode>(msg =>
            {
                _log.Info(nameof(CollectOperationMode), $"RequesterId: {msg.RequesterId} - Operation Timeout: {msg.Timeout}");

                // Enter into the busy state
                Become(BusyCollect);

                // Operation Timeout
                SetOperationScheduler(msg); 

                // Send task to SysMgt
                _selredor.Tell(msg, Self);
            });

            Receive<PersistOperationMode>(msg =>
            {
                _log.Info(nameof(PersistOperationMode), $"RequesterId: {msg.RequesterId} - Operation Timeout: {msg.Timeout}");

                // Enter into the busy state
                Become(BusyPersist);

                // Operation Timeout
                SetOperationScheduler(msg);

                // Send task to SysMgt
                _selredor.Tell(msg, Self);
            });
        }

        /// <summary>
        /// Represents the behavior of the actor when it is in a busy state.
        /// </summary>
        private void BusyCollect()
        {
            // Raised by the scheduled timeout when no reply came in time. Subscribers get a failed
            // OperationModeCollected for the requester, and the actor accepts new work again.
            Receive<CancelOperation>(msg =>
            {
                // Output
                _log.Info(nameof(CancelOperation), $"RequesterId: {msg.RequesterId}");

                // Notify
                var notify = new OperationModeCollected(msg.RequesterId, new Exception("Operation Timeout Expired"));
                // Published under the event type name, which equals
                // Topics.Events.OperationModeCollected that subscribers listen on.
                _mediator.Tell(new Publish(nameof(OperationModeCollected), notify));

                // System Ready
                Become(Ready);
            });

            // The pending timeout is cancelled before returning to Ready so it does not fire
            // during a later request. The reply is then published unchanged.
            Receive<OperationModeCollected>(msg =>
            {
                // Output
                _log.Info(nameof(OperationModeCollected), "Busy", $"RequesterId: {msg.RequesterId} - Ok: {msg.Info.IsOk} - Error: {msg.Info.IsError}");

                // Timeout not needed anymore
                _operationTask?.Cancel();

                // Notify
                _mediator.Tell(new Publish(nameof(OperationModeCollected), msg));

                // System Ready
                Become(Ready);
            });

            // Error
            Receive<PersistOperationMode>(msg =>
            {                
                // A persist request during a collection is refused, not queued. The requester
                // learns of it only through a failed OperationModePersisted event.
                _log.Warning(nameof(PersistOperationMode), $"RequesterId: {msg.RequesterId} - Busy collection the current operation mode, try later.");

                // Notify
                var notify = new OperationModePersisted(msg.RequesterId, new Exception("Busy collection the current operation mode, try later."));
                _mediator.Tell(new Publish(nameof(OperationModePersisted), notify));
            });
        }

        /// <summary>
        /// Busy state while a persist is pending. It mirrors BusyCollect with the collect and
        /// persist event types swapped.
        /// </summary>
        private void BusyPersist()
        {
            Receive<CancelOperation>(msg =>
            {
                // Output
                _log.Info(nameof(CancelOperation), $"RequesterId: {msg.RequesterId}");

                // Notify
                var notify = new OperationModePersisted(msg.RequesterId, new Exception("Operation Timeout Expired"));
                _mediator.Tell(new Publish(nameof(OperationModePersisted), notify));

                // System Ready
                Become(Ready);
            });

            Receive<OperationModePersisted>(msg =>
            {
                // Output
                _log.Info(nameof(OperationModePersisted), "Busy", $"RequesterId: {msg.RequesterId} - Ok: {msg.Info.IsOk} - Error: {msg.Info.IsError}");

                // Timeout not needed anymore
                _operationTask?.Cancel();

                // Notify
                _mediator.Tell(new Publish(nameof(OperationModePersisted), msg));

                // System Ready
                Become(Ready);
            });

            // Error
            Receive<CollectOperationMode>(msg =>
            {
                _log.Warning(nameof(CollectOperationMode), $"RequesterId: {msg.RequesterId} - Busy persisting the operation mode, try later.");

                // Notify
                var notify = new OperationModeCollected(msg.RequesterId, new Exception("Busy persisting the operation mode, try later."));
                _mediator.Tell(new Publish(nameof(OperationModeCollected), notify));
            });
        }

        /// <summary>
        /// Schedules a single CancelOperation to Self after msg.Timeout, for example 30 seconds
        /// after the request goes out. The handle is kept so the reply can cancel it.
        /// </summary>
        private void SetOperationScheduler(PersistOperationMode msg)
        {
            _operationTask = Context.System.Scheduler.ScheduleTellOnceCancelable(msg.Timeout, Self, new CancelOperation(msg.RequesterId), ActorRefs.NoSender);
        }

        private void SetOperationScheduler(CollectOperationMode msg)
        {
            _operationTask = Context.System.Scheduler.ScheduleTellOnceCancelable(msg.Timeout, Self, new CancelOperation(msg.RequesterId), ActorRefs.NoSender);
        }

        #endregion
    }



}
