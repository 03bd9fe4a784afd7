using Akka.Actor;
using Akka.Hosting;
using Akka.Pattern;
using Ixdalin.WindowsPlatform.Akka.Actors;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;
using Ixdalin.WindowsPlatform.Akka.Messages.Events.Contract;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using Ixdalin.WindowsPlatform.Akka.Strategies;
using System;

namespace Ixdalin.WindowsPlatform.Akka.Services
{
    /// <summary>
    /// Factory class for creating various actors, handling the creation of child actors based on provided contexts.
    /// </summary>
    public class ActorFactory : IActorFactory
    {
        #region Attributes

        private readonly IHardwareInfoService _hardwareInfoService;
        private readonly INetworkInfoService _networkInfoService;
        private readonly IOperationalSystemService _operationalSystemService;
        private readonly ISoftwareService _softwareService;

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActorFactory"/> class.
        /// </summary>
        /// <param name="hardwareInfoService">Service to fetch hardware information.</param>
        /// <param name="networkInfoService">Service to fetch networking information.</param>
        /// <param name="operationalSystemService">Service to interact with the operating system.</param>
        /// <param name="softwareService">Service to handle software-related information.</param>
        public ActorFactory(IHardwareInfoService hardwareInfoService, INetworkInfoService networkInfoService, IOperationalSystemService operationalSystemService, ISoftwareService softwareService)
        {
            // All four services are required even though each mapper uses only some of them. A
            // missing one fails here, not later when an actor is created.
            ArgumentNullException.ThrowIfNull(hardwareInfoService, nameof(hardwareInfoService));
            ArgumentNullException.ThrowIfNull(networkInfoService, nameof(networkInfoService));
            ArgumentNullException.ThrowIfNull(operationalSystemService, nameof(operationalSystemService));
            ArgumentNullException.ThrowIfNull(softwareService, nameof(softwareService));

            _hardwareInfoService = hardwareInfoService;
            _networkInfoService = networkInfoService;
            _operationalSystemService = operationalSystemService;
            _softwareService = softwareService;
        }

        #endregion Constructors

        #region Public methods

        #region Create actor

        /// <summary>
        /// Creates an actor of type <see cref="HardwareMapper"/>, <see cref="SoftwareMapper"/>, or <see cref="SystemMapper"/>.
        /// </summary>
        /// <param name="actorName">The name of the actor to be created.</param>
        /// <param name="context">The actor context in which the actor is created.</param>
        /// <returns>The created actor reference.</returns>
        public IActorRef CreateActor(string actorName, IUntypedActorContext context)
        {
            // Unknown names return ActorRefs.Nobody instead of throwing. Callers must check for
            // it, because messages sent to Nobody are not delivered.
            return actorName switch
            {
                nameof(HardwareMapper) => context.ActorOf(HardwareMapper.CreateProps(_hardwareInfoService, _networkInfoService)),
                nameof(SoftwareMapper) => context.ActorOf(SoftwareMapper.CreateProps(_operationalSystemService, _softwareService)),
                nameof(SystemMapper) => context.ActorOf(SystemMapper.CreateProps()),
                _ => ActorRefs.Nobody
            };
        }

        #endregion Create actor

        #region Create processor actor

        /// <summary>
        /// Creates a processor actor, either <see cref="SystemCallsProcessor"/> or <see cref="SystemProcessor"/>.
        /// </summary>
        /// <param name="actorName">The name of the processor actor.</param>
        /// <param name="context">The actor context in which the processor actor is created.</param>
        /// <param name="retries">The number of retry attempts for the supervisor.</param>
        /// <returns>The created processor actor reference.</returns>
        public IActorRef CreateActor(string actorName, IUntypedActorContext context, int retries = 0)
        {
            // Each processor is paired with the event type its strategy emits after retries run
            // out: ProcessedSystemCall for system calls and ProcessedServiceAction for service
            // actions. With the default of 0 retries, the first failure already produces that
            // event.
            return actorName switch
            {
                nameof(SystemCallsProcessor) => CreateProcessorActor<ProcessedSystemCall>(SystemCallsProcessor.CreateProps(), context, retries),
                nameof(SystemProcessor) => CreateProcessorActor<ProcessedServiceAction>(SystemProcessor.CreateProps(_operationalSystemService), context, retries),
                _ => ActorRefs.Nobody
            };
        }

        /// <summary>
        /// Creates a processor actor with a custom supervision strategy for better error handling and recovery.
        /// </summary>
        /// <typeparam name="T">The type of processed event.</typeparam>
        /// <param name="props">The properties of the actor.</param>
        /// <param name="context">The actor context in which the processor actor is created.</param>
        /// <param name="retries">The number of retry attempts for the supervisor.</param>
        /// <returns>The created processor actor reference.</returns>
        private static IActorRef CreateProcessorActor<T>(Props props, IUntypedActorContext context, int retries = 0) where T : ProcessedEvent
        {
            // Retries are counted over the child's whole life (no time window), so slow attempts
            // cannot reset the count. Every exception maps to Restart, so the retry limit is the
            // only point at which the child stops.
            RetryFallbackStrategy<T> supervisor = new(retries, -1, _ => Directive.Restart);

            // The processor runs as the child of a backoff supervisor that applies the strategy
            // above. Restarts are delayed between 1,000 ms and 2,000 ms, with up to 20% random
            // variation (randomFactor 0.2).
            Props supervisedProps = BackoffSupervisor.PropsWithSupervisorStrategy(
                    props, childName: nameof(SystemCallsProcessor), minBackoff: TimeSpan.FromMilliseconds(1_000), maxBackoff: TimeSpan.FromMilliseconds(2000), randomFactor: 0.2, supervisor
                );

            // The returned reference is the backoff supervisor, not the processor, and messages
            // reach the processor through it.
            return context.ActorOf(supervisedProps);
        }

        #endregion Create processor actor

        #endregion Public methods
    }
}
