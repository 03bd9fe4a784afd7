/*
 * Creates child actors by name for the installation feature, each under the actor context passed
 * in and built from the dependencies this factory received through injection. Option values are
 * unwrapped once in the constructor, and the same instances go to every actor that needs them.
 * InstallationCoordinator, InstallCommandsValidationCoordinator and InstallationExecutor receive
 * this factory itself, so they can create their own children through the same name lookup.
 */
using System.IO.Abstractions;

using Akka.Actor;
using Akka.Hosting;

using InstallationDomain.Akka.Actors;
using InstallationDomain.Akka.Features.Hashing.Actors;
using InstallationDomain.Akka.Features.Installation.Actors;
using InstallationDomain.Akka.Features.Installation.Configurations;
using InstallationDomain.Akka.Features.Installation.Services.Contract;
using InstallationDomain.Akka.Features.Metadata.Actors;
using InstallationDomain.Akka.Features.Metadata.Configurations;
using InstallationDomain.Akka.Features.Metadata.Services.Contract;
using InstallationDomain.Akka.Features.Start.Actors;
using InstallationDomain.Akka.Services.Contract;

using Microsoft.Extensions.Options;

namespace InstallationDomain.Akka.Features.Installation.Services;

internal sealed class InstallationActorFactory : IInstallationActorFactory
{
    private readonly MetadataOptions _metadataOptions;
    private readonly IMetadataActorFactory _metadataActorFactory;
    private readonly IDirectory _directoryAccess;
    private readonly IFile _fileAccess;
    private readonly InstallationOptions _installationOptions;
    private readonly IMetadataMapper _metadataMapper;
    private readonly IProcessService _processService;
    private readonly IDataPersistance _dataPersistence;
    /// <summary>
    /// Shared handle to the FileHashValidator actor; the same reference is passed to both
    /// InstallationCoordinator and MetadataManager.
    /// </summary>
    private readonly IRequiredActor<FileHashValidator> _fileHashValidator;

    /// <summary>
    /// Throws ArgumentNullException for a missing option value or dependency; the argument named
    /// metadataChecksumValidator is the one stored as _fileHashValidator.
    /// </summary>
    public InstallationActorFactory(
        IOptions<MetadataOptions> metadataOptions,
        IMetadataActorFactory metadataActorFactory,
        IDirectory directoryAccess,
        IFile fileAccess,
        IOptions<InstallationOptions> installationOptions,
        IMetadataMapper metadataMapper,
        IProcessService processService,
        IDataPersistance dataPersistence,
        IRequiredActor<FileHashValidator> metadataChecksumValidator)
    {
        // Value is read once here and stored; CreateActor never reads the IOptions wrappers again.
        ArgumentNullException.ThrowIfNull(metadataOptions.Value);
        ArgumentNullException.ThrowIfNull(metadataActorFactory);
        ArgumentNullException.ThrowIfNull(directoryAccess);
        ArgumentNullException.ThrowIfNull(fileAccess);

        _metadataOptions = metadataOptions.Value;
        _metadataActorFactory = metadataActorFactory;
        _directoryAccess = directoryAccess;
        _fileAccess = fileAccess;

        ArgumentNullException.ThrowIfNull(installationOptions.Value);
        ArgumentNullException.ThrowIfNull(processService);
        ArgumentNullException.ThrowIfNull(metadataMapper);
        ArgumentNullException.ThrowIfNull(dataPersistence);
        ArgumentNullException.ThrowIfNull(metadataChecksumValidator);

        _installationOptions = installationOptions.Value;
        _metadataMapper = metadataMapper;
        _processService = processService;
        _dataPersistence = dataPersistence;
        _fileHashValidator = metadataChecksumValidator;
    }

    /// <summary>
    /// Compares ActorName with type names using ordinal, case-sensitive matching. For example,
    /// "InstallationExecutor" gives a new InstallationExecutor child, while "installationExecutor"
    /// or any unknown name returns ActorRefs.Nobody instead of throwing, so callers have to check
    /// for Nobody. Each call creates a new child of Context with a generated name, so asking for
    /// the same name twice yields a second actor rather than the existing one.
    /// </summary>
    public IActorRef CreateActor(string ActorName, IUntypedActorContext Context)
    {
        return ActorName switch
        {
            nameof(StartComponentActor) => Context.ActorOf(StartComponentActor.CreateProps(_processService, _metadataMapper)),
            nameof(InstallationCoordinator) => Context.ActorOf(InstallationCoordinator.CreateProps(_installationOptions, _metadataOptions, this, _dataPersistence, _fileHashValidator)),
            nameof(MetadataManager) => Context.ActorOf(MetadataManager.CreateProps(_metadataOptions, _metadataActorFactory, _directoryAccess, _fileAccess, _metadataMapper, _fileHashValidator)),
            nameof(InstallCommandsValidationCoordinator) => Context.ActorOf(InstallCommandsValidationCoordinator.CreateProps(this)),
            nameof(InstallCommandValidator) => Context.ActorOf(InstallCommandValidator.CreateProps()),
            nameof(InstallationExecutor) => Context.ActorOf(InstallationExecutor.CreateProps(_installationOptions, this, _processService, _metadataMapper)),
            nameof(Ixdalin.Foundation.Akka.Actors.ProcessActor) => Context.ActorOf<Ixdalin.Foundation.Akka.Actors.ProcessActor>(),
            nameof(GitHealer) => Context.ActorOf(GitHealer.Props),
            nameof(Binaries.Actors.BinariesDownloader) => Context.ActorOf(Binaries.Actors.BinariesDownloader.Props),
            _ => ActorRefs.Nobody
        };
    }
}
