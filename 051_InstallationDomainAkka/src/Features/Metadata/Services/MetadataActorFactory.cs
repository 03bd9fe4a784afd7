using System;

using InstallationDomain.Akka.Features.Installation.Services.Contract;
using InstallationDomain.Akka.Features.Metadata.Actors;
using InstallationDomain.Akka.Features.Metadata.Configurations;
using InstallationDomain.Akka.Features.Metadata.Services.Contract;
using InstallationDomain.Akka.Services.Contract;

using Akka.Actor;

using Ixdalin.Foundation.Akka.Actors;

using Microsoft.Extensions.Options;

using System.IO.Abstractions;

namespace InstallationDomain.Akka.Features.Metadata.Services;
/// <inheritdoc/>
public class MetadataActorFactory : IMetadataActorFactory
{
    /// <summary>
    /// These dependencies are captured once and shared by every actor this factory creates.
    /// CreateActor returns ActorRefs.Nobody for an unrecognised name instead of throwing, so
    /// callers must check the returned reference.
    /// </summary>
    private readonly MetadataOptions _metadataOptions;
    private readonly ICompressedFileFactory _compressedFileFactory;
    private readonly IDirectory _directoryAccess;
    private readonly IFile _fileAccess;
    private readonly IMetadataMapper _metadataMapper;
    private readonly IProcessService _processService;

    /// <summary>
    ///     Initializes a new instance of the <see cref="MetadataActorFactory"/> class.
    /// </summary>
    /// <param name="metadataOptions">
    ///     The metadata configuration options.
    /// </param>
    /// <param name="compressedFileFactory">
    ///     The compressed file factory.
    /// </param>
    /// <param name="directoryAccess">
    ///     The directory providing access to
    ///     logical paths, such as SAP_ROOT and others.
    /// </param>
    /// <param name="fileAccess">
    ///     The file provider providing access to
    ///     create and delete files.
    /// </param>
    /// <param name="metadataMapper">
    ///     The mapper to map metadata into commands.
    /// </param>
    /// <param name="processService">
    ///     The service to check and control processes.
    /// </param>
    /// <exception cref="ArgumentNullException">
    ///     <paramref name="metadataOptions"/> is <see langword="null"/>
    ///     <para>- or -</para>
    ///     <paramref name="compressedFileFactory"/> is <see langword="null"/>
    ///     <para>- or -</para>
    ///     <paramref name="directoryAccess"/> is <see langword="null"/>
    ///     <para>- or -</para>
    ///     <paramref name="fileAccess"/> is <see langword="null"/>
    ///     <para>- or -</para>
    ///     <paramref name="metadataMapper"/> is <see langword="null"/>
    ///     <para>- or -</para>
    ///     <paramref name="processService"/> is <see langword="null"/>
    /// </exception>
    public MetadataActorFactory(
        IOptions<MetadataOptions> metadataOptions,
        ICompressedFileFactory compressedFileFactory,
        IDirectory directoryAccess,
        IFile fileAccess,
        IMetadataMapper metadataMapper,
        IProcessService processService)
    {
        // Every dependency is checked before any is stored, so a failed construction never leaves
        // a partly initialised factory. The resolved options Value, not the IOptions wrapper, is
        // what actors receive.
        ArgumentNullException.ThrowIfNull(metadataOptions.Value);
        ArgumentNullException.ThrowIfNull(compressedFileFactory);
        ArgumentNullException.ThrowIfNull(directoryAccess);
        ArgumentNullException.ThrowIfNull(fileAccess);
        ArgumentNullException.ThrowIfNull(metadataMapper);
        ArgumentNullException.ThrowIfNull(processService);
        // The factory passes itself to DependenciesMetadataManager and MetadataUpdater, so those
        // actors create their children through these same dependencies. Only
        // MetadataIntegrityValidator gets a fixed actor name, so one parent context can hold just
        // one live instance; Akka rejects a second child with the same name.
        _metadataOptions = metadataOptions.Value;
        _compressedFileFactory = compressedFileFactory;
        _directoryAccess = directoryAccess;
        _fileAccess = fileAccess;
        _metadataMapper = metadataMapper;
        _processService = processService;
    }
    /// <inheritdoc/>
#pragma warning disable IDE0072
    public IActorRef CreateActor(string ActorName, IUntypedActorContext Context) => ActorName switch
#pragma warning restore IDE0072
    {
        nameof(MetadataDownloader) => Context.ActorOf(MetadataDownloader.CreateProps()),
        nameof(MetadataExtractor) => Context.ActorOf(MetadataExtractor.CreateProps(_compressedFileFactory, _metadataMapper)),
        nameof(MetadataIntegrityValidator) => Context.ActorOf(MetadataIntegrityValidator.CreateProps(_metadataOptions, _directoryAccess), nameof(MetadataIntegrityValidator)),
        nameof(ComponentMetadataValidator) => Context.ActorOf(ComponentMetadataValidator.CreateProps(_metadataOptions, _metadataMapper)),
        nameof(DependenciesMetadataManager) => Context.ActorOf(DependenciesMetadataManager.CreateProps(this)),
        nameof(MetadataUpdater) => Context.ActorOf(MetadataUpdater.CreateProps(_metadataOptions, this, _processService, _directoryAccess, _fileAccess)),
        nameof(ProcessActor) => Context.ActorOf<ProcessActor>(),
        _ => ActorRefs.Nobody
    };
}
