/*
 * Coordinates installing either a single software package or an operation mode. An install request
 * wipes and recreates the local repository folder, then stores the package operation, metadata
 * file path and timeout in fields. It then asks a child downloader actor to fetch the files. When
 * the download succeeds, those stored fields build the install command sent to the SDK
 * install-package actor; when it fails, any pending operation mode is cleared and a failure
 * notification is sent. Progress arrives through the pub-sub topic subscribed at start and is
 * forwarded to a notify actor, and a finished operation-mode install also updates the persisted
 * mode.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.SelreDor.SDK.Configurations;
using Ixdalin.SelreDor.SDK.Messages.Commands;
using Ixdalin.SelreDor.SDK.Messages.Events;
using SelreDor.UI.Akka.Notification.Services.Contract;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.PackageInstallation;
using SelreDor.UI.Akka.Services.Contract;
using Microsoft.Extensions.Options;
using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.ValueObject;
using SelreDor.UI.Akka.ValueObject.Contract;
using DownloadCompleted = SelreDor.UI.Akka.Messages.Event.DownloadCompleted;
using DownloadFailed = SelreDor.UI.Akka.Messages.Event.DownloadFailed;
using PackageOperation = Ixdalin.SelreDor.SDK.DTOs.PackageOperation;

namespace SelreDor.UI.Akka.Actors
{
    /// <summary>
    /// Installer Actor.
    /// </summary>
    public class InstallerActor : ReceiveActor
    {
        /// <summary>
        /// The name
        /// </summary>
        public const string Name = nameof(InstallerActor);
        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        private readonly ISelreDorUIAkkaActorFactory _actorFactory;
        private readonly INotificationActorFactory _notifyActorFactory;
        private readonly IOperationModeService _operationModeService;
        private readonly InstallerOptions _options;
        private readonly IFileSystem _fileSystemFacade;
        private readonly IActorRef _downloadActor;
        private readonly IActorRef _notifyActor;
        /// <summary>
        /// Topics subscribed in PreStart and unsubscribed in PostStop; the single topic carries the
        /// PackageInstallationUpdated messages handled in Ready.
        /// </summary>
        private readonly string[] _topicsSubscribe = new[]
        {
            nameof(PackageInstallationUpdated)
        };

        /// <summary>
        /// Per-request state written by either install handler and read only when DownloadCompleted
        /// arrives, so it always reflects the most recent request.
        /// </summary>
        private PackageOperation packageOperation;
        private string metadataFilePath;
        private TimeSpan timeout;

        /// <summary>
        /// Display name of the operation mode being installed; null or blank means the current work
        /// is a plain package install, which decides whether a finished installation touches the
        /// pending-mode record and persists a mode.
        /// </summary>
        private string _opModeInstalling;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallerActor"/> class.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <param name="actorFactory">The actor factory.</param>
        /// <param name="notifyActorFactory">The notify actor factory.</param>
        /// <param name="fileSystemFacade">The file system facade.</param>
        /// <param name="operationModeService">The operation mode service.</param>
        public InstallerActor(
            IOptions<InstallerOptions> options,
            ISelreDorUIAkkaActorFactory actorFactory,
            INotificationActorFactory notifyActorFactory,
            IFileSystem fileSystemFacade,
            IOperationModeService operationModeService)
        {
            _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
            _notifyActorFactory = notifyActorFactory;
            _options = options.ThrowIfNull(nameof(options)).Value;
            _fileSystemFacade = fileSystemFacade.ThrowIfNull(nameof(fileSystemFacade));
            _operationModeService = operationModeService.ThrowIfNull(nameof(operationModeService));

            _log = new Logging(Name, Context.GetLogger());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            // Both children are created through factories with this actor's context, so the
            // downloader and notifier live under this actor.
            _downloadActor = _actorFactory.CreateActor(DownloaderActor.Name, Context);
            _notifyActor = _notifyActorFactory.CreateActor(NotifyActor.Name, Context);

            // if there is a pending OM installation, resume it
            var pendingOM = _operationModeService.GetPendingInstallOperationMode();
            // Restoring the display name lets the PackageInstallationUpdated handler persist the
            // mode once the resumed installation reports it has finished.
            if (pendingOM != null)
            {
                _opModeInstalling = pendingOM.OperationModeItem.DisplayName;
                _operationModeService.ResumeOperationMode(pendingOM);
            }

            // Installs the Ready handlers as the actor's only behaviour; there is no other state
            // to switch to.
            Become(Ready);
        }

        /// <summary>
        /// Creates the props.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <param name="actorFactory">The actor factory.</param>
        /// <param name="notifyActorFactory">The notify actor factory.</param>
        /// <param name="fileSystemFacade">The file system facade.</param>
        /// <param name="operationModeService">The operation mode service.</param>
        /// <returns></returns>
        public static Props CreateProps(
            IOptions<InstallerOptions> options,
            ISelreDorUIAkkaActorFactory actorFactory,
            INotificationActorFactory notifyActorFactory,
            IFileSystem fileSystemFacade,
            IOperationModeService operationModeService) =>
            Props.Create<InstallerActor>(options, actorFactory, notifyActorFactory, fileSystemFacade, operationModeService);

        /// <inheritdoc />
        protected override void Unhandled(object message)
        {
            // Base Unhandled is not called, so unhandled messages are only logged and not
            // published to the event stream; the pub-sub SubscribeAck replies end up here too.
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        /// <inheritdoc />
        protected override void PreStart()
        {
            _log.Debug("Started.");
            // Subscribing with Self means the mediator delivers PackageInstallationUpdated
            // messages published on that topic directly to this actor.
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

            base.PreStart();
        }

        /// <inheritdoc />
        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

            base.PostStop();
        }

        private void Ready()
        {
            Receive<InstallSoftwarePackage>(msg =>
            {
                _log.Info(nameof(InstallSoftwarePackage), msg.PackageName ?? "");

                // The whole local repository is deleted and recreated on every request, so files
                // from any earlier download are gone before the new one starts.
                SetupRepository(_options.LocalRepositoryPath);
                var downloadLocation = GetPackageDestination(msg.FullPath);

                packageOperation = new PackageOperation(msg.ComponentName, msg.SoftwareVersion);
                // The separator is a literal backslash regardless of platform. For example,
                // repository "C:\Repo", FullPath "\\srv\pkgs\A.zip" and metadata "meta.json" give
                // the download folder "C:\Repo\A.zip" and the metadata path
                // "C:\Repo\A.zip\meta.json".
                metadataFilePath = downloadLocation + "\\" + msg.MetadataFilePath;
                // A zero timeout in the request means "use the configured default"; any other
                // value is passed through unchanged.
                timeout = msg.Timeout.Equals(TimeSpan.Zero) ? _options.DefaultTimeout : msg.Timeout;

                var file = new FileToDownload(msg.FullPath, downloadLocation);
                var files = new DownloadFiles(new List<IFileToDownload> { file });

                // The result is expected back as DownloadCompleted, handled below, which is when
                // the stored fields are used.
                _downloadActor.Tell(files);
            });

            Receive<InstallOperationMode>(msg =>
            {
                SetupRepository(_options.LocalRepositoryPath);
                string omDownloadLocation = GetPackageDestination(msg.OperationModeItem.FullPath);

                // Setting this marks the work as an operation-mode install for the
                // PackageInstallationUpdated handler.
                _opModeInstalling = msg.OperationModeItem.DisplayName;
                packageOperation = new PackageOperation(msg.OperationModeItem.Name, msg.OperationModeItem.Version);
                metadataFilePath = omDownloadLocation + "\\" + msg.OperationModeItem.MetadataFileName;
                timeout = msg.OperationModeItem.Timeout.Equals(TimeSpan.Zero) ? _options.DefaultTimeout : msg.OperationModeItem.Timeout;

                var filesToDownload = new List<IFileToDownload>();
                // The operation mode file is downloaded first, then each listed package, all in
                // one DownloadFiles request.
                filesToDownload.Add(new FileToDownload(msg.OperationModeItem.FullPath, omDownloadLocation));
                foreach (var package in msg.OperationModeItem.Packages)
                {
                    // Packages are resolved beside the mode file. For example, "\\srv\om\Mode1.om"
                    // with package "P1.zip" gives "\\srv\om\P1.zip", downloaded into a repository
                    // folder named "P1.zip".
                    var packageFullPath = Path.Combine(Directory.GetParent(msg.OperationModeItem.FullPath).FullName, package);
                    var packgeDownloadLocation = GetPackageDestination(packageFullPath);
                    filesToDownload.Add(new FileToDownload(packageFullPath, packgeDownloadLocation));
                }

                _downloadActor.Tell(new DownloadFiles(filesToDownload));
            });

            // Handlers are tried in registration order with their predicates, so an error result
            // is handled here first; a DownloadCompleted matching neither predicate goes to
            // Unhandled.
            Receive<DownloadCompleted>(
                msg => msg.Info.IsError,
                msg =>
                {
                    _log.Info("DownloadCompleted", "DownloadFailed");
                    // Clearing the name and the pending record keeps a failed download from being
                    // resumed by the constructor on the next start.
                    _opModeInstalling = string.Empty;
                    _operationModeService.RemovePendingInstallOperationMode();
                    _notifyActor.Tell(new DownloadFailed(packageOperation.Name));
                });

            Receive<DownloadCompleted>(
                msg => msg.Info.IsOk,
                msg =>
                {
                    _log.Info("DownloadCompleted");
                    // The correlation id is the package name plus a fresh GUID, for example
                    // "CompA-<guid>", and the command reuses the timeout and metadata path stored
                    // by the request.
                    var command = new InstallPackage(timeout, $"{packageOperation.Name}-{Guid.NewGuid()}", packageOperation, metadataFilePath);
                    SDKSystemActors.InstallPackageActor.Tell(command);
                });

            Receive<PackageInstallationUpdated>(msg =>
                                                {
                                                    _log.Info(nameof(PackageInstallationUpdated), "Package Name: "
                                                                                                  + msg.Package.Name +
                                                                                                  ", Installation Status: "
                                                                                                  + msg.Status);

                                                    var installationUpdated = new InstallationUpdated(
                                                        msg.Package.Name,
                                                        msg.Package.Version,
                                                        msg.Status.ConvertToOperationStatus(),
                                                        msg.Message);

                                                    // Finished covers both success and failure;
                                                    // intermediate statuses skip straight to the
                                                    // notification at the end.
                                                    if (installationUpdated.Finished)
                                                    {
                                                        // InstallationFinished is published for every
                                                        // finished install, whether a package or an
                                                        // operation mode.
                                                        _mediator.Tell(new Publish(nameof(InstallationFinished), new InstallationFinished()));

                                                        if (!string.IsNullOrWhiteSpace(_opModeInstalling))
                                                        {   // Operation Mode Installation
                                                            // The pending record is removed whether the install
                                                            // succeeded or failed, so a finished install is
                                                            // never resumed.
                                                            _operationModeService.RemovePendingInstallOperationMode();

                                                            if (installationUpdated.FinishedWithSuccess)
                                                            {
                                                                try
                                                                {
                                                                    // Only a successful install persists the mode; an
                                                                    // InvalidOperationException from this call is logged
                                                                    // and swallowed, so the name is still cleared and
                                                                    // the notification still sent.
                                                                    _operationModeService.PersistOperationMode(OperationModeStatus.FromDisplayName(_opModeInstalling));
                                                                }
                                                                catch (InvalidOperationException ex)
                                                                {
                                                                    _log.Error($"ERROR: {ex.Message}");
                                                                }
                                                            }

                                                            _opModeInstalling = string.Empty;
                                                        }
                                                    }

                                                    // Every update, finished or not, goes to a notify
                                                    // actor obtained from the factory for this message,
                                                    // not the _notifyActor field used for download
                                                    // failures.
                                                    _notifyActorFactory.CreateActor(NotifyActor.Name, Context).Tell(installationUpdated);
                                                });
        }

        /// <summary>
        /// Uses the last path segment as a folder name under the repository. For example, on
        /// Windows "\\srv\pkgs\A.zip" gives "&lt;repo&gt;\A.zip"; a trailing separator leaves an
        /// empty last segment, which gives the repository folder itself.
        /// </summary>
        private string GetPackageDestination(string path)
        {
            var folder = path.Split(Path.DirectorySeparatorChar).Last();
            folder = Path.Combine(_options.LocalRepositoryPath, folder);

            return folder;
        }

        /// <summary>
        /// Leaves an empty repository folder: any existing content is deleted first.
        /// </summary>
        private void SetupRepository(string repositoryFolder)
        {
            DeleteFolderIfExists(repositoryFolder);

            CreateFolder(repositoryFolder);
        }

        private void DeleteFolderIfExists(string folder)
        {
            if (_fileSystemFacade.Directory.Exists(folder))
            {
                // Attributes are reset to Normal before deleting, because a recursive
                // Directory.Delete fails on read-only files.
                RemoveFilesRestrictions(folder);
                _fileSystemFacade.Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Creates the folder if not exist.
        /// </summary>
        /// <param name="folder">The folder.</param>
        private void CreateFolder(string folder)
        {
            if (!_fileSystemFacade.Directory.Exists(folder))
            {
                _fileSystemFacade.Directory.CreateDirectory(folder);
            }
        }

        /// <summary>
        /// Removes the files retrictions.
        /// </summary>
        /// <param name="folder">The folder.</param>
        private void RemoveFilesRestrictions(string folder) =>
            _fileSystemFacade.Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .ForEach(file => _fileSystemFacade.File.SetAttributes(file, FileAttributes.Normal));
    }
}
