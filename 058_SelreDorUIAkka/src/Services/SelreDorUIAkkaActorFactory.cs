/*
 * Builds the UI's actors by name, giving each one the services, options and registry lookups it
 * needs from the injected dependencies. CreateActor maps a fixed set of names to private helpers
 * and returns ActorRefs.Nobody for any other name. CreateAndRegisterActor reuses an actor already
 * registered under its type argument; if there is none, it creates one and registers it, so
 * repeated calls for the same type return the registered actor. Several helpers resolve actors
 * from the ActorRegistry at creation time, so those actors must be registered before the dependent
 * actor is requested. The scanner actors receive the factory itself so they can create further
 * actors.
 */
using Akka.Actor;
using Akka.Hosting;
using Microsoft.Extensions.Options;
using SelreDor.Security.Akka.Actors.Contracts;
using SelreDor.UI.About.Actors;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.Notification.Services.Contract;
using SelreDor.UI.Akka.Features.OperationMode.Actors;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDescription;
using SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDisplayInfo;
using SelreDor.UI.Akka.Features.SoftwarePackages.Services;
using SelreDor.UI.Akka.Features.SoftwarePackages.Services.Contract;
using System.IO.Abstractions;
using SelreDor.UI.Akka.Features.DrivesScanning.Actors;
using SelreDor.UI.Akka.Features.DrivesScanning.Services.Contract;
using SelreDor.UI.Akka.Features.SoftwarePackages.Actors;
using SelreDor.UI.Akka.Services.Contract;
using IPackageDescriptionService = SelreDor.UI.Akka.Features.SoftwarePackages.Services.IPackageDescriptionService;

namespace SelreDor.UI.Akka.Services
{
    internal sealed class SelreDorUIAkkaActorFactory : ISelreDorUIAkkaActorFactory
    {
        /// <summary>
        /// This field's type resolves through the alias to the SoftwarePackages.Services interface,
        /// not to any same-named interface in the Contract namespace.
        /// </summary>
        private readonly IPackageDescriptionService _packageDescriptionService;
        private readonly IPackageDisplayInfoService _packageDisplayInfoService;
        private readonly IOperationModeDescriptionService _operationModeDescriptionService;
        private readonly IOperationModeService _operationModeService;
        private readonly IDrivesService _drivesService;
        private readonly IFileSystem _fileSystem;
        private readonly IFileScanningService _fileScanningService;
        private readonly INotificationActorFactory _notificationActorFactory;
        private readonly IOptions<PackageDescriptionOptions> _packageDescriptionOptions;
        private readonly IOptions<PackageDisplayInfoOptions> _packageDisplayInfoOptions;
        /// <summary>
        /// Security options, handed to both validator actors.
        /// </summary>
        private readonly IOptions<SecurityOptions> _integrityOptions;
        private readonly IOptions<OperationModeDescriptionOptions> _operationModeDescriptionOptions;
        /// <summary>
        /// Used to reuse registered actors and to resolve dependencies, such as the security
        /// manager, when creating actors.
        /// </summary>
        private readonly ActorRegistry _actorRegistry;
        private readonly IOptions<ArtifactPriorityOptions> _artifactPriorityOptions;
        private readonly IOptions<ScannerOptions> _scannerOptions;
        /// <summary>
        /// Passed only to the package scanner actor.
        /// </summary>
        private readonly IRequiredActor<IDivarIPInformationActor> _divarIpInformationActor;

        public SelreDorUIAkkaActorFactory(IPackageDescriptionService packageDescriptionService,
            IPackageDisplayInfoService packageDisplayInfoService, IOperationModeDescriptionService operationModeDescriptionService,
            IOperationModeService operationModeService, IDrivesService drivesService, IFileSystem fileSystem, IFileScanningService fileScanningService,
            IOptions<PackageDescriptionOptions> packageDescriptionOptions,
            IOptions<PackageDisplayInfoOptions> packageDisplayInfoOptions, IOptions<SecurityOptions> integrityOptions,
            IOptions<OperationModeDescriptionOptions> operationModeDescriptionOptions,
            INotificationActorFactory notificationActorFactory, ActorRegistry actorRegistry, IOptions<ArtifactPriorityOptions> artifactPriorityOptions,
            IOptions<ScannerOptions> scannerOptions, IRequiredActor<IDivarIPInformationActor> divarIPInformationActor)
        {
            _divarIpInformationActor = divarIPInformationActor;
            _packageDescriptionService = packageDescriptionService;
            _packageDisplayInfoService = packageDisplayInfoService;
            _operationModeDescriptionService = operationModeDescriptionService;
            _operationModeService = operationModeService;
            _drivesService = drivesService;
            _fileSystem = fileSystem;
            _fileScanningService = fileScanningService;
            _notificationActorFactory = notificationActorFactory;
            _packageDescriptionOptions = packageDescriptionOptions;
            _packageDisplayInfoOptions = packageDisplayInfoOptions;
            _integrityOptions = integrityOptions;
            _operationModeDescriptionOptions = operationModeDescriptionOptions;
            _actorRegistry = actorRegistry;
            _artifactPriorityOptions = artifactPriorityOptions;
            _scannerOptions = scannerOptions;
        }

        /// <summary>
        /// The actor is created from the context's ActorSystem, so it is a top-level actor, not a
        /// child of the calling actor.
        /// </summary>
        public IActorRef CreateActor(string actorName, IUntypedActorContext context)
        {
            return CreateActor(actorName, context.System);
        }

        /// <summary>
        /// Names are matched exactly and case-sensitively. An unknown name yields ActorRefs.Nobody
        /// rather than an exception. Each call creates a new actor, and its name is generated
        /// because ActorOf is given none.
        /// </summary>
        public IActorRef CreateActor(string actorName, ActorSystem system)
        {
            return actorName switch
            {
                "PackageScannerActor" => CreatePackageScannerActor(system, _divarIpInformationActor),
                "PackageDescriptionValidatorActor" => CreatePackageDescriptionValidatorActor(system),
                "DriveScannerActor" => CreateDriveScannerActor(system),
                "FilterPackageActor" => CreateFilterPackageActor(system),
                "OperationModeScannerActor" => CreateOperationModeScannerActor(system),
                "OperationModeValidatorActor" => CreateOperationModeValidatorActor(system),
                "PackageDisplayInfoMapActor" => CreatePackageDisplayInfoMapActor(system),
                _ => ActorRefs.Nobody,
            };
        }

        /// <summary>
        /// The registry is keyed by T, not by actorName, so when T is already registered the name
        /// is ignored. Example: two calls with T = PackageScannerActor create the actor once, and
        /// the second call returns the same reference.
        /// </summary>
        public IActorRef CreateAndRegisterActor<T>(string actorName, IUntypedActorContext context)
        {
            if (_actorRegistry.TryGet<T>(out var actorRef))
            {
                return actorRef;
            }
                
            actorRef = CreateActor(actorName, context.System);
            _actorRegistry.Register<T>(actorRef);
            return actorRef;
        }

        private IActorRef CreatePackageDisplayInfoMapActor(ActorSystem actorSystem)
        {
            // This helper needs no registry lookup, so it works whatever the registration order.
            return actorSystem.ActorOf(PackageDisplayInfoMapActor.CreateProps(_packageDisplayInfoService));
        }

        private IActorRef CreatePackageDescriptionValidatorActor(ActorSystem actorSystem)
        {
            // Get throws MissingActorRegistryEntryException if no ISecurityManager is registered,
            // and that exception propagates out of CreateActor.
            return actorSystem.ActorOf(PackageDescriptionValidatorActor.CreateProps(_integrityOptions,
                _actorRegistry.Get<ISecurityManager>()));
        }
        
        /// <summary>
        /// Uses the same options and security manager lookup as the package description validator.
        /// </summary>
        private IActorRef CreateOperationModeValidatorActor(ActorSystem actorSystem)
        {
            return actorSystem.ActorOf(OperationModeValidatorActor.CreateProps(_integrityOptions,
                _actorRegistry.Get<ISecurityManager>()));
        }

        private IActorRef CreateDriveScannerActor(ActorSystem actorSystem)
        {
            // The drive scanner gets the notification factory, the drives service and the priority
            // options; nothing is looked up in the registry.
            return actorSystem.ActorOf(DriveScannerActor.CreateProps(_notificationActorFactory, _drivesService, _artifactPriorityOptions));
        }
        
        private IActorRef CreateFilterPackageActor(ActorSystem actorSystem)
        {
            // Reads the display info options' Value once, at creation, and requires
            // PackageDisplayInfoActor to be registered already.
            return actorSystem.ActorOf(FilterPackageActor.CreateProps(_packageDisplayInfoOptions.Value, _notificationActorFactory, _fileSystem, _actorRegistry.Get<PackageDisplayInfoActor>()));
        }

        private IActorRef CreateOperationModeScannerActor(ActorSystem actorSystem)
        {
            // Passes this factory so the scanner can create further actors by name.
            return actorSystem.ActorOf(OperationModeScannerActor.CreateProps(_operationModeDescriptionOptions,
                _scannerOptions, this, _notificationActorFactory, _fileScanningService,
                _operationModeDescriptionService, _fileSystem));
        }

        private IActorRef CreatePackageScannerActor(ActorSystem actorSystem, IRequiredActor<IDivarIPInformationActor> divarIpInformationActor)
        {
            // Also receives the required-actor handle stored by the constructor, passed through
            // unchanged.
            return actorSystem.ActorOf(PackageScannerActor.CreateProps(_packageDescriptionOptions, _scannerOptions,
                this, _notificationActorFactory, _fileScanningService, _operationModeService,
                _packageDescriptionService, _fileSystem, divarIpInformationActor));
        }
    }
}
