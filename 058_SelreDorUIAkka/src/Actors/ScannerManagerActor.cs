/*
 * Listens on the actor system's event stream for operation-mode results and drives startup from
 * them. On creation it builds a notification actor and switches to Ready. PreStart subscribes to
 * the two event types and PostStop unsubscribes. A successfully persisted mode leads to a reboot
 * request on the operation mode service. A successfully mapped mode is stored in that service,
 * sent to the notifier and, unless it is UNDEFINED, starts scanner actors. Errors are logged, and
 * a failed mapping resets the mode to UNDEFINED and asks the service for the mode again.
 */
using System;
using Akka.Actor;
using Akka.Event;
using Akka.Util.Internal;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Events;
using SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDescription;
using SelreDor.UI.Akka.Features.Notification.Services.Contract;
using SelreDor.UI.Akka.Features.OperationMode.Actors;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using SelreDor.UI.Akka.Services.Contract;
using static SelreDor.UI.Domain.Enums;

namespace SelreDor.UI.Akka.Actors
{
    /// <summary>
    /// ScannerManagerActor Actor.
    /// </summary>
    public sealed class ScannerManagerActor : ReceiveActor
    {
        /// <summary>
        /// ScannerManagerActor name.
        /// </summary>
        public const string NAME = nameof(ScannerManagerActor);

        #region Attributes

        /// <summary>
        /// ISelreDorUIAkkaActorFactory reference.
        /// </summary>
        private readonly ISelreDorUIAkkaActorFactory _actorFactory;

        /// <summary>
        /// Holds the current operation mode and is asked either to reboot or to request the mode
        /// again.
        /// </summary>
        private readonly IOperationModeService _operationModeService;

        /// <summary>
        /// Logging adapter for this actor.
        /// </summary>
        private readonly ILoggingAdapter _log;

        /// <summary>
        /// User event stream
        /// </summary>
        private readonly EventStream _eventStream;

        /// <summary>
        /// Created in the constructor; receives an OperationModeCollectedEvent for every
        /// successfully mapped mode.
        /// </summary>
        private readonly IActorRef _notifyActor;

        /// <summary>
        /// topics that this actor receives messages from.
        /// </summary>
        private readonly Type[] _topicsSubscribe = new Type[]
        {
            typeof(DeviceOperationModePersisted),
            typeof(MappedDeviceOperationMode)
        };

        #endregion Attributes

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="actorFactory"></param>
        /// <param name="notifyActorFactory"></param>
        /// <param name="operationModeService"></param>
        public ScannerManagerActor
        (
            ISelreDorUIAkkaActorFactory actorFactory,
            INotificationActorFactory notifyActorFactory,
            IOperationModeService operationModeService 
        )
        {
            _actorFactory = actorFactory;
            _operationModeService = operationModeService;
            _log = Context.GetLogger();
            _eventStream = Context.System.EventStream;
            _notifyActor = notifyActorFactory.CreateActor("NotifyActor", Context);
            
            // Installs the Ready handlers as the actor's behaviour.
            Become(Ready);
        }

        /// <summary>
        /// Create Props for an actor of this type.
        /// </summary>
        /// <param name="actorFactory"></param>
        /// <param name="notifyActorFactory"></param>
        /// <param name="operationModeService"></param>
        /// <returns></returns>
        public static Props CreateProps
        (
            ISelreDorUIAkkaActorFactory actorFactory,
            INotificationActorFactory notifyActorFactory,
            IOperationModeService operationModeService
        )
        {
            // global:: is needed because, inside the SelreDor.UI namespace, the name Akka resolves
            // to SelreDor.UI.Akka and not to the Akka library. The three arguments are matched to
            // the constructor when the actor is created.
            return global::Akka.Actor.Props.Create<ScannerManagerActor>(actorFactory, notifyActorFactory, operationModeService);
        }

        /// <inheritdoc/>
        protected override void Unhandled(object message)
        {
            // Base Unhandled is not called, so messages that match no handler are only logged at
            // debug level and not published to the event stream. This includes events whose
            // Outcome passes neither predicate.
            _log.Debug("Message Unhandled " + message.GetType().Name);
        }

        /// <inheritdoc/>
        protected override void PreStart()
        {
            // Subscribing here ties the subscription to the actor's start; from then on, the event
            // stream delivers both event types to Self.
            _topicsSubscribe.ForEach(topic =>
            {
                _eventStream.Subscribe(Self, topic);
            });
            base.PreStart();
        }

        /// <inheritdoc/>
        protected override void PostStop()
        {
            // Removes both subscriptions so the event stream stops delivering to an actor that has
            // stopped.
            _topicsSubscribe.ForEach( topic =>
            {
                _eventStream.Unsubscribe(Self, topic);
            });
            base.PostStop();
        }

        /// <summary>
        /// Ready state.
        /// </summary>
        public void Ready()
        {
            // Handlers are tried in registration order, and the first one whose predicate holds
            // handles the message. A failed persistence is only logged and requests no reboot.
            Receive<DeviceOperationModePersisted>(deviceOperationModePersisted => deviceOperationModePersisted.Outcome.IsError, deviceOperationModePersisted =>
            {
                _log.Error(deviceOperationModePersisted.Outcome.Error, "Error while persisting operation mode: " + deviceOperationModePersisted.Outcome.Error.Message);
            });
            
            Receive<DeviceOperationModePersisted>(msg => msg.Outcome.IsOk, msg =>
            {
                _log.Info($"Received operation mode persisted: {msg.Outcome.Ok}");
                // A reboot is requested only after the mode was persisted successfully.
                _operationModeService.RequestReboot();
            });

            Receive<MappedDeviceOperationMode>(mappedDeviceOperationMode => mappedDeviceOperationMode.Outcome.IsError, mappedDeviceOperationMode =>
            {
                _log.Error(mappedDeviceOperationMode.Outcome.Error, "Error while getting operation mode: " + mappedDeviceOperationMode.Outcome.Error.Message);
                // Clears the stored mode so it no longer holds the previous value, then asks the
                // service for the mode again.
                _operationModeService.SetOperationMode(OperationModeStatus.UNDEFINED);
                _operationModeService.RequestOperationModeAsync();
            });
            
            Receive<MappedDeviceOperationMode>(mappedDeviceOperationMode => mappedDeviceOperationMode.Outcome.IsOk, mappedDeviceOperationMode =>
            {
                _log.Info($"Received operation mode: {mappedDeviceOperationMode.Outcome.Ok}");
                // Converts the SDK operation mode into the UI OperationModeStatus that the checks
                // below compare.
                var operationMode = OperationModeStatus.FromOperationMode(mappedDeviceOperationMode.Outcome.Ok.OperationMode);
                _operationModeService.SetOperationMode(operationMode);
                
                // Sent before the UNDEFINED check, so the notifier is told of every mapped mode,
                // UNDEFINED included.
                _notifyActor.Tell(OperationModeCollectedEvent.Create(operationMode));

                // An UNDEFINED mode starts no scanner.
                if (operationMode == OperationModeStatus.UNDEFINED)
                    return;

                // Example: NONE creates OperationModeScannerActor and then PackageScannerActor;
                // any other defined mode creates only PackageScannerActor.
                if (operationMode == OperationModeStatus.NONE)
                {
                    _actorFactory.CreateAndRegisterActor<OperationModeScannerActor>("OperationModeScannerActor", Context);
                }
                
                _actorFactory.CreateAndRegisterActor<PackageScannerActor>("PackageScannerActor", Context);
            });
        }

        /// <summary>
        /// Event sent once the operation mode has been collected.
        /// </summary>
        public sealed record OperationModeCollectedEvent(OperationModeStatus OperationMode)
        {
            /// <summary>
            /// Factory method equivalent to calling the record constructor.
            /// </summary>
            public static OperationModeCollectedEvent Create(OperationModeStatus operationMode) => new OperationModeCollectedEvent(operationMode);
        }
    }
}
