/*
 * Creates the Windows platform actors by name as children of the actor context it is given. The
 * constructor runs each of its four services through ThrowIfNull once. The same service instances
 * are then handed to every actor the factory builds. An unrecognised name yields ActorRefs.Nobody
 * instead of throwing.
 */
using Akka.Actor;
using Ixdalin.Foundation;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
namespace Ixdalin.WindowsPlatform.Akka
{
    using Actors;

    /// <summary>
    /// Implementation of the <see cref="IWindowsPlatformActorFactory"/> contract.
    /// </summary>
    public class WindowsPlatformActorFactory : IWindowsPlatformActorFactory
    {
        /// <summary>
        /// The hardware actor receives the hardware and network services, and the software actor
        /// receives the operating system and software services.
        /// </summary>
        private readonly IHardwareInfoService _hardwareInfoService;
        private readonly INetworkInfoService _networkInfoService;
        private readonly IOperationalSystemService _operationalSystemService;
        private readonly ISoftwareService _softwareService;

        public WindowsPlatformActorFactory(IHardwareInfoService hardwareInfoService, INetworkInfoService networkInfoService, IOperationalSystemService operationalSystemService, ISoftwareService softwareService)
        {
            _hardwareInfoService = hardwareInfoService.ThrowIfNull(nameof(hardwareInfoService));
            _networkInfoService = networkInfoService.ThrowIfNull(nameof(networkInfoService));
            _operationalSystemService = operationalSystemService.ThrowIfNull(nameof(operationalSystemService));
            _softwareService = softwareService.ThrowIfNull(nameof(softwareService));
        }

        /// <summary>
        /// Matches ActorName case-sensitively against the actor class names, so
        /// "WindowsHardwareActor" creates that actor and any other text returns ActorRefs.Nobody,
        /// which callers have to test for. Each successful call adds a new child to Context.
        /// </summary>
        public IActorRef CreateActor(string ActorName, IUntypedActorContext Context)
            => ActorName switch
            {
                nameof(WindowsHardwareActor) => CreateWindowsHardwareActor(Context),
                nameof(WindowsSoftwareActor) => CreateWindowsSoftwareActor(Context),
                nameof(WindowsMetricsActor) => CreateWindowsMetricsActor(Context),

                _ => ActorRefs.Nobody
            };

        private IActorRef CreateWindowsHardwareActor(IUntypedActorContext context)
            => context.ActorOf(WindowsHardwareActor.CreateProps(_hardwareInfoService, _networkInfoService));

        private IActorRef CreateWindowsSoftwareActor(IUntypedActorContext context)
            => context.ActorOf(WindowsSoftwareActor.CreateProps(_operationalSystemService, _softwareService));

        /// <summary>
        /// The metrics actor takes none of the factory's services.
        /// </summary>
        private IActorRef CreateWindowsMetricsActor(IUntypedActorContext context)
            => context.ActorOf(WindowsMetricsActor.CreateProps());
    }
}
