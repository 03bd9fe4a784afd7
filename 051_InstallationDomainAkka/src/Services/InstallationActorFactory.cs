/*
 * Builds every actor of the installation domain by name and gives each one only the services and
 * options it needs. A caller passes an actor name and its own context. CreateActor maps the name
 * to a private creator, which calls ActorOf on that context, so the new actor becomes the caller's
 * child. The coordinator, installation, metadata, file download and dependencies actors also
 * receive this factory as a dependency. An unrecognised name returns ActorRefs.Nobody instead of
 * throwing.
 */
using Akka.Actor;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Actors;
using System.IO.Abstractions;
using Ixdalin.Security.Akka.Actors;
using Ixdalin.Security.Akka.Services.Contract;
using Ixdalin.Security.Signature.Services.Contract;
using InstallationDomain.Akka.Actors;
using InstallationDomain.Akka.Services.Contract;
using Microsoft.Extensions.Options;
using SharedDomain.Services;

namespace InstallationDomain.Akka.Services;

public class InstallationActorFactory : IInstallationActorFactory {
    /// <summary>
    /// Kept as the IOptions wrapper, not its value, and passed on in that form to the coordinator
    /// and installation actors.
    /// </summary>
    private readonly IOptions<InstallationOptions> _installationOptions;
    private readonly ISignatureValidator _signatureValidator;
    private readonly ISignatureFileSplitter _signatureJsonFileSplitter;
    private readonly IDirectory _directoryAccess;
    private readonly IFile _fileAccess;
    private readonly IManifestService _manifestService;
    private readonly IProcessService _processService;
    private readonly IComponentsInstalledService _componentsInstalledService;
    private readonly IInstallationPersistance _installationPersistance;
    private readonly MetadataOptions _metadataOptions;
    private readonly ComponentsOptions _componentsOptions;

    /// <summary>
    /// Only the process, installed-components and persistence services go through ThrowIfNull. The
    /// other services and both option values are stored as received.
    /// </summary>
    public InstallationActorFactory(
        IOptionsMonitor<MetadataOptions> metadataOptions,
        IOptionsMonitor<ComponentsOptions> componentsOptions,
        IOptions<InstallationOptions> installationOptions,
        IProcessService processService,
        IComponentsInstalledService componentsInstalledService,
        ISignatureValidator signatureValidator,
        ISignatureFileSplitter signatureJsonFileSplitter,
        IDirectory directoryAccess,
        IFile fileAccess,
        IManifestService manifestService,
        IInstallationPersistance installationPersistance) {
        _installationOptions = installationOptions;
        _signatureValidator = signatureValidator;
        _signatureJsonFileSplitter = signatureJsonFileSplitter;
        _directoryAccess = directoryAccess;
        _fileAccess = fileAccess;
        _manifestService = manifestService;
        // CurrentValue is read once, here. Actors built later receive these same objects, so a
        // configuration reload after construction does not reach them.
        _metadataOptions = metadataOptions.CurrentValue;
        _componentsOptions = componentsOptions.CurrentValue;
        _processService = processService.ThrowIfNull(nameof(processService));
        _componentsInstalledService = componentsInstalledService.ThrowIfNull(nameof(componentsInstalledService));
        _installationPersistance = installationPersistance.ThrowIfNull(nameof(installationPersistance));
    }

    /// <summary>
    /// Names are compared as exact, case-sensitive strings. Note that "InstallationActor" maps to
    /// CreateCommandExecutionActor and "WebClientDownloaderActor" to CreateWebClientActor. ActorOf
    /// is called without a name, so each call creates a separate, automatically named child.
    /// Messages sent to Nobody go to dead letters.
    /// </summary>
    public IActorRef CreateActor(string ActorName, IUntypedActorContext Context)
        => ActorName switch {
            "StartComponentActor" => CreateStartComponentActor(Context),
            "UpdateMetadataActor" => CreateUpdateMetadataActor(Context),
            "CompressedFileActor" => CreateCompressedFileActor(Context),
            "FileDownloadActor" => CreateFileDownloadActor(Context),
            "WebClientDownloaderActor" => CreateWebClientActor(Context),
            "DependenciesActor" => CreateDependenciesActor(Context),
            "CommandValidatorActor" => CreateCommandValidatorActor(Context),
            "ComponentInfoActor" => CreateComponentInfoActor(Context),
            "ComponentsInstalledActor" => CreateComponentsInstalledActor(Context),
            "SignatureValidationActor" => CreateSignatureValidationActor(Context),
            "InstallationCoordinatorActor" => CreateInstallationCoordinatorActor(Context),
            "InstallationActor" => CreateCommandExecutionActor(Context),
            "ProcessActor" => CreateProcessActor(Context),
            _ => ActorRefs.Nobody
        };

    /// <summary>
    /// Starting components needs both process control and the manifest service.
    /// </summary>
    private IActorRef CreateStartComponentActor(IUntypedActorContext context)
        => context.ActorOf(StartComponentActor.CreateProps(_processService, _manifestService));

    /// <summary>
    /// The only creator that uses a static Props with no injected dependencies.
    /// </summary>
    private IActorRef CreateProcessActor(IUntypedActorContext context)
        => context.ActorOf(ProcessActor.Props);

    /// <summary>
    /// The coordinator receives the installation options, this factory, the manifest service and
    /// persistence, which together are the widest set of dependencies given to any actor here.
    /// </summary>
    private IActorRef CreateInstallationCoordinatorActor(IUntypedActorContext context)
        => context.ActorOf(InstallationCoordinatorActor.CreateProps(_installationOptions, this, _manifestService, _installationPersistance));

    private IActorRef CreateCommandExecutionActor(IUntypedActorContext context)
        => context.ActorOf(InstallationActor.CreateProps(_installationOptions, this, _processService, _manifestService));

    private IActorRef CreateSignatureValidationActor(IUntypedActorContext context)
        => context.ActorOf(SignatureValidationActor.CreateProps(_signatureValidator, _signatureJsonFileSplitter, _fileAccess));

    /// <summary>
    /// Receives the metadata snapshot taken in the constructor, together with process, directory
    /// and file access, plus this factory.
    /// </summary>
    private IActorRef CreateUpdateMetadataActor(IUntypedActorContext context)
        => context.ActorOf(UpdateMetadataActor.CreateProps(_metadataOptions, this, _processService, _directoryAccess, _fileAccess));

    private IActorRef CreateCompressedFileActor(IUntypedActorContext context)
        => context.ActorOf(CompressedFileActor.CreateProps());

    private IActorRef CreateFileDownloadActor(IUntypedActorContext context)
        => context.ActorOf(FileDownloadActor.CreateProps(this));

    private IActorRef CreateWebClientActor(IUntypedActorContext context)
        => context.ActorOf(WebClientDownloaderActor.CreateProps());

    private IActorRef CreateDependenciesActor(IUntypedActorContext context)
        => context.ActorOf(DependenciesActor.CreateProps(this));

    private IActorRef CreateCommandValidatorActor(IUntypedActorContext context)
        => context.ActorOf(CommandValidatorActor.CreateProps());

    private IActorRef CreateComponentInfoActor(IUntypedActorContext context)
        => context.ActorOf(ComponentInfoActor.CreateProps());

    /// <summary>
    /// Receives the components snapshot, which holds the alias, installers, publishers and
    /// well-known names that ComponentsOptions validates.
    /// </summary>
    private IActorRef CreateComponentsInstalledActor(IUntypedActorContext context)
        => context.ActorOf(ComponentsInstalledActor.CreateProps(_componentsOptions, _componentsInstalledService));
}
