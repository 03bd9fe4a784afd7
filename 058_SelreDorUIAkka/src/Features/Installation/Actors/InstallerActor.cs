/*
 * An Akka actor that turns install requests for software packages and operation modes into
 * InstallPackage commands, then follows the status events that come back. For each request it
 * hashes the metadata file to Base64 SHA-256, picks a timeout, falling back to the configured
 * default when the request's is zero, and makes a fresh correlation id and a metadata and binaries
 * location before handing the command to the installer actor service. Status updates arrive
 * through the distributed pub-sub topic subscribed in PreStart. ResolveUpdate drops repeats,
 * forwards each new update to the notification child actor and, on a finished status, clears
 * tracked state, settles any pending operation mode and publishes InstallationFinished. The
 * constructor resumes an operation mode left pending earlier, so _opModeInstalling may already be
 * set before the first status arrives.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Util.Internal;
using Ixdalin.SelreDor.SDK;
using Ixdalin.SelreDor.SDK.Extensions;
using Ixdalin.SelreDor.SDK.Features.Software;
using Ixdalin.SelreDor.SDK.Features.Software.DTOs;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;
using Microsoft.Extensions.Options;
using static SelreDor.Security.Akka.Features.Hash.Enums;
using SelreDor.Security.Akka.Features.Hash.Services.Contracts;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Akka.Features.Installation.Messages.Events;
using SelreDor.UI.Akka.Features.Installation.Services;
using SelreDor.UI.Akka.Features.Installation.ValueObjects;
using SelreDor.UI.Akka.Features.Notification.Services.Contract;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using SelreDor.UI.Akka.Services;
using static SelreDor.UI.Domain.Enums;
using PackageElement = Ixdalin.SelreDor.SDK.Features.Software.DTOs.PackageElement;
using OperationModeStatus = SelreDor.UI.Domain.Enums.OperationModeStatus;

namespace SelreDor.UI.Akka.Features.Installation.Actors
{
    [ExcludeFromCodeCoverage]
    public sealed class InstallerActor : ReceiveActor
    {
        /// <summary>
        /// Passed to ReceiveMessageInfo as this actor's label when logging incoming status events.
        /// </summary>
        public const string NAME = "InstallerActor";

        /// <summary>
        /// The same array drives Subscribe in PreStart and Unsubscribe in PostStop, so adding a
        /// topic here keeps both sides paired.
        /// </summary>
        private readonly string[] _topicsSubscribe = new string[]
        {
            InstallationStatusChanged.TOPIC
        };

        /// <summary>
        /// Status events seen for the installation in progress. Add returning false is how
        /// ResolveUpdate recognises an event equal to one already handled. The set is emptied when
        /// a finished status arrives.
        /// </summary>
        private readonly HashSet<InstallationStatusChanged> _installationStatusChanged = new();

        private readonly EventStream _eventStream;
        private readonly ISoftwareProvider _softwareProvider;
        private readonly IOperationModeService _operationModeService;
        private readonly IHashService _hashService;
        private readonly ILoggingAdapter _loggingAdapter;
        private readonly InstallerOptions _options;
        private readonly IActorRef _notifyActor;
        private readonly AutoUpdateOptions _autoUpdateOptions;
        private readonly IInstallerActorService _installerActorService;
        private readonly IActorRef _mediator;
        /// <summary>
        /// Display name of the operation mode being installed. Null or blank means the current
        /// installation is a plain package, and ResolveUpdate then leaves operation mode
        /// persistence alone.
        /// </summary>
        private string _opModeInstalling;

        public InstallerActor(IOptions<InstallerOptions> options,
                          INotificationActorFactory notifyActorFactory,
                          IOperationModeService operationModeService,
                          ISoftwareProvider softwareProvider,
                          IHashServiceSHA256 hashService,
                          IOptions<AutoUpdateOptions> autoUpdateOptions,
                          IInstallerActorService installerActorService)
        {
            // Options are read once here, so later configuration changes are not seen by a running
            // actor.
            _options = options.Value;
            _operationModeService = operationModeService;
            _softwareProvider = softwareProvider;
            _hashService = hashService;
            _autoUpdateOptions = autoUpdateOptions.Value;
            _installerActorService = installerActorService;
            _loggingAdapter = Context.GetLogger();
            _eventStream = Context.System.EventStream;
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            // The notification actor is created as a child of this actor under the name
            // "NotifyActor", so it stops when this actor stops.
            _notifyActor = notifyActorFactory.CreateActor("NotifyActor", Context);
            // A pending operation mode install found here gets its display name remembered so that
            // a later successful finish persists it. The service is then asked to resume that
            // install.
            var item = _operationModeService.GetPendingInstallOperationMode();
            if (item != null)
            {
                _opModeInstalling = item.OperationModeItem.DisplayName;
                _operationModeService.ResumeOperationMode(item);
            }

            // Registers the Ready handlers. Without this call no Receive is active and every
            // message falls through to Unhandled.
            Become(Ready);
        }

        public static Props CreateProps(IOptions<InstallerOptions> options,
                        INotificationActorFactory notifyActorFactory,
                        IOperationModeService operationModeService,
                        ISoftwareProvider softwareProvider,
                        IHashServiceSHA256 hashService,
                        IOptions<AutoUpdateOptions> autoUpdateOptions,
                        IInstallerActorService installerActorService)
        {
            // Props.Create matches these arguments to the constructor by order and type, so a
            // change to the constructor's parameter list must be mirrored here.
            return Props.Create<InstallerActor>(options,
                                                notifyActorFactory,
                                                operationModeService,
                                                softwareProvider,
                                                hashService,
                                                autoUpdateOptions,
                                                installerActorService);
        }

        /// <summary>
        /// Only logs at debug level and does not call the base implementation, so unmatched
        /// messages are not published as UnhandledMessage on the event stream.
        /// </summary>
        protected override void Unhandled(object message)
        {
            _loggingAdapter.Debug($"Message Unhandled {message.GetType().Name}");
        }

        protected override void PreStart()
        {
            _loggingAdapter.Debug("Started.");

            // Each topic is subscribed through the cluster mediator with Self as the subscriber,
            // so published InstallationStatusChanged messages arrive as ordinary messages.
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
            // Runs after the subscribe messages have been sent to the mediator.
            _installerActorService.StartMapCurrentInstallation();

            base.PreStart();
        }

        protected override void PostStop()
        {
            _loggingAdapter.Debug("Stopped.");

            // Mirrors the subscriptions made in PreStart so the mediator stops routing to this
            // stopped actor.
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

            base.PostStop();
        }

        private void Ready()
        {
            // The two handlers for this command type use opposite IsRemotePackage predicates, so
            // exactly one of them matches any command. This one handles packages with an empty
            // RemoteUrl.
            Receive<InstallSoftwarePackageCommand>(
                installSoftwarePackage => !installSoftwarePackage.IsRemotePackage(),
                installSoftwarePackage =>
                {
                    var package = new PackageElementValueObject(installSoftwarePackage.PackageInstaller.ComponentName,
                                                                installSoftwarePackage.PackageInstaller.Version);

                    // For example, "C:\pkgs\A" and "meta.json" give "C:\pkgs\A\meta.json".
                    var metadataFilePath = Path.Combine(installSoftwarePackage.PackageInstaller.Directory, installSoftwarePackage.PackageInstaller.MetadataFilePath);
                    // A zero timeout means "not set". For example, TimeSpan.Zero becomes
                    // _options.DefaultTimeout, while 00:05:00 is kept as is.
                    var timeout = installSoftwarePackage.PackageInstaller.Timeout.Equals(TimeSpan.Zero)
                        ? _options.DefaultTimeout
                        : installSoftwarePackage.PackageInstaller.Timeout;
                    // Stays empty if hashing fails, and the command is then sent with an empty
                    // hash.
                    var sha256 = string.Empty;
                    try
                    {
                        // The reader is opened only to reach its BaseStream, so the hash covers
                        // the raw file bytes rather than decoded text.
                        using var stream = new StreamReader(metadataFilePath);
                        sha256 = _hashService.ComputeHash(stream.BaseStream, HashEncode.BASE64);
                    }
                    catch (Exception ex)
                    {
                        // The log shows the metadata path as given in the request, not the
                        // combined full path.
                        _loggingAdapter.Error(ex,
                                     "Error computing hash for {0}",
                                     installSoftwarePackage.PackageInstaller.MetadataFilePath);
                    }
                    finally
                    {
                        // Because this runs in finally, the command is built and sent whether
                        // hashing succeeded or threw. InstallationCorrelationId joins name and id,
                        // e.g. "pkgA" and a new Guid give "pkgA-<guid>".
                        var commandCorrelationId = Guid.NewGuid();
                        var cmdInstallPackage = new InstallPackage(
                            commandCorrelationId,
                            timeout,
                            $"{package.Name}-{commandCorrelationId}",
                            new PackageElement(package.Name, package.Version),
                            metadataFilePath,
                            sha256);
                        _installerActorService.StartInstallingPackage(cmdInstallPackage);
                    }
                });

            // Remote variant, taken when RemoteUrl is non-empty: the command carries URLs built
            // from RemoteUrl instead of local paths.
            Receive<InstallSoftwarePackageCommand>(
                installSoftwarePackage => installSoftwarePackage.IsRemotePackage(),
                installSoftwarePackage =>
                {
                    var package = new PackageElementValueObject(installSoftwarePackage.PackageInstaller.ComponentName,
                                                                installSoftwarePackage.PackageInstaller.Version);

                    var sha256 = string.Empty;

                    // Picks the first artifact source whose key, joined under
                    // _autoUpdateOptions.Path, occurs anywhere in the package's FullPath. When
                    // none matches, FirstOrDefault yields a default entry whose Key is null.
                    var artifactValue = _autoUpdateOptions.ArtifactSources.FirstOrDefault(x => installSoftwarePackage.PackageInstaller.FullPath.Contains(Path.Combine(_autoUpdateOptions.Path, x.Key)));
                    // With no matching source the request is logged and dropped, and no command is
                    // sent.
                    if (artifactValue.Key == null)
                    {
                        _loggingAdapter.Error("No artifact source matches {0}", installSoftwarePackage.PackageInstaller.FullPath);
                        return;
                    }

                    // Strips the local artifact root from Directory to get the path relative to
                    // the source, appends the metadata file name and resolves it against
                    // RemoteUrl. For example, with Path "/upd", key "s1", Directory
                    // "/upd/s1/pkgA/1.0" and "meta.json", the relative part is
                    // "/pkgA/1.0/meta.json". Uri resolution treats a leading "/" as starting from
                    // the host root.
                    var metadataUrl = new Uri(new Uri(installSoftwarePackage.PackageInstaller.RemoteUrl),
                                  $"{installSoftwarePackage.PackageInstaller.Directory.Replace(Path.Combine(_autoUpdateOptions.Path, artifactValue.Key), string.Empty)}/{installSoftwarePackage.PackageInstaller.MetadataFilePath}").ToString();

                    // Passing RemoteUrl through Uri normalises it, for example by lower-casing the
                    // scheme and host.
                    string binariesUrl = new Uri(installSoftwarePackage.PackageInstaller.RemoteUrl).ToString();

                    try
                    {
                        // The hash is taken from the local copy of the metadata file under
                        // Directory, while the command points the installer at metadataUrl.
                        using (var stream = File.OpenRead(Path.Combine(installSoftwarePackage.PackageInstaller.Directory, installSoftwarePackage.PackageInstaller.MetadataFilePath)))
                        {
                            sha256 = _hashService.ComputeHash(stream, HashEncode.BASE64);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error log names the remote URL, not the local file that failed to
                        // open.
                        _loggingAdapter.Error(ex,
                                         "Error computing hash for {0}",
                                         metadataUrl);
                    }

                    var commandCorrelationId = Guid.NewGuid();

                    var timeout = installSoftwarePackage.PackageInstaller.Timeout.Equals(TimeSpan.Zero)
                        ? _options.DefaultTimeout
                        : installSoftwarePackage.PackageInstaller.Timeout;

                    // The seven-argument form adds binariesUrl, which the local package path
                    // leaves out.
                    var cmdInstallPackage = new InstallPackage(
                        commandCorrelationId,
                        timeout,
                        $"{package.Name}-{commandCorrelationId}",
                        new PackageElement(package.Name, package.Version),
                        metadataUrl,
                        sha256,
                        binariesUrl);

                    _installerActorService.StartInstallingPackage(cmdInstallPackage);
                });

            // Local operation mode install: the metadata is a local file and the binaries location
            // is a local folder.
            Receive<InstallOperationModeCommand>(
                installOperationMode => !installOperationMode.IsRemotePackage(),
                installOperationMode =>
                {
                    // Set first, so even if hashing fails the later finished status still clears
                    // the pending record and, on success, persists this mode.
                    _opModeInstalling = installOperationMode.OperationModeItem.DisplayName;
                    var package = new PackageElementValueObject(installOperationMode.OperationModeItem.Name,
                                                                installOperationMode.OperationModeItem.Version);

                    var sha256 = string.Empty;
                    var metadataFilePath = Path.Combine(installOperationMode.OperationModeItem.Directory,
                                                        installOperationMode.OperationModeItem.MetadataFileName);
                    // Path.Join keeps RootDirectory and appends "packages", e.g. "/opt/root" gives
                    // "/opt/root/packages". Unlike Path.Combine it does not drop the first part
                    // when the second is rooted.
                    var binariesUrl = Path.Join(installOperationMode.OperationModeItem.RootDirectory, "packages");

                    try
                    {
                        using var stream = File.OpenRead(metadataFilePath);
                        sha256 = _hashService.ComputeHash(stream, HashEncode.BASE64);
                    }
                    catch (Exception ex)
                    {
                        _loggingAdapter.Error(ex,
                                     "Error computing hash for {0}",
                                     metadataFilePath);
                    }

                    // Same zero-means-default rule as for packages.
                    var timeout = installOperationMode.OperationModeItem.Timeout.Equals(TimeSpan.Zero) ? _options.DefaultTimeout : installOperationMode.OperationModeItem.Timeout;

                    var commandCorrelationId = Guid.NewGuid();
                    var cmdInstallPackage = new InstallPackage(
                        commandCorrelationId,
                        timeout,
                        $"{package.Name}-{commandCorrelationId}",
                        new PackageElement(package.Name, package.Version),
                        metadataFilePath,
                        sha256,
                        binariesUrl);

                    _installerActorService.StartInstallingPackage(cmdInstallPackage);
                });

            // Remote operation mode install: both the metadata and binaries URLs are derived from
            // RemoteUrl.
            Receive<InstallOperationModeCommand>(
                installOperationMode => installOperationMode.IsRemotePackage(),
                installOperationMode =>
                {
                    // Same source matching as for remote packages, this time against the operation
                    // mode item's FullPath.
                    var artifactValue = _autoUpdateOptions.ArtifactSources.FirstOrDefault(x => installOperationMode.OperationModeItem.FullPath.Contains(Path.Combine(_autoUpdateOptions.Path, x.Key)));
                    if (artifactValue.Key == null)
                    {
                        _loggingAdapter.Error("No artifact source matches {0}", installOperationMode.OperationModeItem.FullPath);
                        return;
                    }

                    // Set only after a source matched, so a dropped request leaves any earlier
                    // value unchanged.
                    _opModeInstalling = installOperationMode.OperationModeItem.DisplayName;
                    var package = new PackageElementValueObject(installOperationMode.OperationModeItem.Name,
                                                                installOperationMode.OperationModeItem.Version);

                    var sha256 = string.Empty;

                    // Built the same way as the remote package metadata URL: the relative
                    // directory under the matched source, plus the metadata file name, resolved
                    // against RemoteUrl.
                    var metadataUrl = new Uri(new Uri(installOperationMode.OperationModeItem.RemoteUrl),
                                   $"{installOperationMode.OperationModeItem.Directory.Replace(Path.Combine(_autoUpdateOptions.Path, artifactValue.Key), string.Empty)}/{installOperationMode.OperationModeItem.MetadataFileName}").ToString();

                    string binariesUrl = new Uri(new Uri(new Uri(installOperationMode.OperationModeItem.RemoteUrl),
                                                      $""
                                                      + $"{installOperationMode.OperationModeItem.Directory.Replace(Path.Combine(_autoUpdateOptions.Path, artifactValue.Key), string.Empty).Replace(installOperationMode.OperationModeItem.GetOpModeFolderName(), string.Empty)}"), "packages").ToString();
                    try
                    {
                        using (var stream = File.OpenRead(Path.Combine(installOperationMode.OperationModeItem.Directory, installOperationMode.OperationModeItem.MetadataFileName)))
                        {
                            // As with remote packages, the hash comes from the local metadata file
                            // under Directory.
                            sha256 = _hashService.ComputeHash(stream, HashEncode.BASE64);
                        }
                    }
                    catch (Exception ex)
                    {
                        _loggingAdapter.Error(ex,
                             "Error computing hash for {0}",
                             metadataUrl);
                    }

                    var timeout = installOperationMode.OperationModeItem.Timeout.Equals(TimeSpan.Zero) ? _options.DefaultTimeout : installOperationMode.OperationModeItem.Timeout;

                    var commandCorrelationId = Guid.NewGuid();
                    var cmdInstallPackage = new InstallPackage(
                        commandCorrelationId,
                        timeout,
                        $"{package.Name}-{commandCorrelationId}",
                        new PackageElement(package.Name, package.Version),
                        metadataUrl,
                        sha256,
                        binariesUrl);

                    _installerActorService.StartInstallingPackage(cmdInstallPackage);
                });

            // When nothing is tracked, the request goes onto the local event stream for other
            // subscribers to act on. Otherwise the most recently enumerated tracked status is
            // re-sent to the notification actor.
            Receive<MapInstallationInProgressCommand>(msg =>
            {
                if (_installationStatusChanged.Count.Equals(0))
                {
                    _eventStream.Publish(msg);
                    return;
                }
                _notifyActor.Tell(InstallationStatusChangedEvent.Create(_installationStatusChanged.Last()));
            });

            // Status updates arriving through the pub-sub subscription.
            Receive<InstallationStatusChanged>(installationStatusChanged =>
            {
                _loggingAdapter.ReceiveMessageInfo(NAME, installationStatusChanged, Sender);

                ResolveUpdate(installationStatusChanged);
            });
        }

        private void ResolveUpdate(InstallationStatusChanged installationStatusChanged)
        {
            // An event equal to one already tracked is ignored entirely: it is not logged,
            // forwarded or used to finish.
            if(!_installationStatusChanged.Add(installationStatusChanged)) { return; }

            _loggingAdapter.Debug($"- Package Name: {installationStatusChanged.Package.Name}, \r\n"
                               + $"            Installation Status: {installationStatusChanged.Status}");

            // The status is mapped to an operation so that finishing and success can be tested
            // independently of the raw status values.
            var operation = installationStatusChanged.Status.ConvertToOperation();

            if (operation.IsFinished())
            {
                // Cleared before notifying, so a MapInstallationInProgressCommand received after a
                // finish goes back to the event stream path.
                _installationStatusChanged.Clear();

                if (!string.IsNullOrWhiteSpace(_opModeInstalling))
                {
                    // The pending operation mode record is removed on any finish, failed or
                    // successful, so it is not resumed on the next start.
                    _operationModeService.RemovePendingInstallOperationMode();

                    if (operation.IsFinishedWithSuccess())
                    {
                        try
                        {
                            // Only InvalidOperationException is caught and logged here. Any other
                            // exception propagates out of the message handler.
                            _operationModeService.PersistOperationMode(OperationModeStatus.FromDisplayName(_opModeInstalling));
                        }
                        catch (InvalidOperationException ex)
                        {
                            _loggingAdapter.Error("ERROR: " + ex.Message);                            
                        }
                    }

                    // Reset so that the next plain package install is not mistaken for an
                    // operation mode install.
                    _opModeInstalling = string.Empty;
                }

                // The pending software package record is cleared on every finish, including
                // operation mode installs.
                _softwareProvider.RemovePendingInstallSoftwarePackage();

                // Announces the end on the "InstallationFinished" topic, carrying the correlation
                // id of the status that finished it.
                _mediator.Tell(new Publish("InstallationFinished",new InstallationFinished(installationStatusChanged.CorrelationId)));
            }

            // Every newly seen status, including the finishing one, reaches the notification
            // actor. For a finish this happens after the cleanup above.
            _notifyActor.Tell(InstallationStatusChangedEvent.Create(installationStatusChanged));
        }

        /// <summary>
        /// Builds and sends the InstallPackage for a local package. The metadata path is Directory
        /// joined with MetadataFilePath, the hash falls back to empty on error, and a zero timeout
        /// falls back to the default. Because of the finally block, the command is always sent.
        /// </summary>
        private void InstallPackageElementHandler(InstallSoftwarePackageCommand installSoftwarePackage)
        {
            var package = new PackageElementValueObject(installSoftwarePackage.PackageInstaller.ComponentName,
                                                        installSoftwarePackage.PackageInstaller.Version);

            // e.g. "C:\pkgs\A" and "meta.json" give "C:\pkgs\A\meta.json".
            var metadataFilePath = Path.Combine(installSoftwarePackage.PackageInstaller.Directory, installSoftwarePackage.PackageInstaller.MetadataFilePath);
            var timeout = installSoftwarePackage.PackageInstaller.Timeout.Equals(TimeSpan.Zero)
                ? _options.DefaultTimeout
                : installSoftwarePackage.PackageInstaller.Timeout;
            var sha256 = string.Empty;
            try
            {
                using var stream = new StreamReader(metadataFilePath);
                sha256 = _hashService.ComputeHash(stream.BaseStream, HashEncode.BASE64);
            }
            catch (Exception ex)
            {
                _loggingAdapter.Error(ex,
                             "Error computing hash for {0}",
                             installSoftwarePackage.PackageInstaller.MetadataFilePath);
            }
            finally
            {
                var commandCorrelationId = Guid.NewGuid();
                var cmdInstallPackage = new InstallPackage(
                    commandCorrelationId,
                    timeout,
                    $"{package.Name}-{commandCorrelationId}",
                    new PackageElement(package.Name, package.Version),
                    metadataFilePath,
                    sha256);
                _installerActorService.StartInstallingPackage(cmdInstallPackage);
            }
        }

        /// <summary>
        /// Builds and sends the InstallPackage for a remote package. It derives the metadata URL
        /// from the matched artifact source and uses RemoteUrl itself as the binaries URL, while
        /// hashing the local metadata file.
        /// </summary>
        private void RemoteInstallPackageElementHandler(InstallSoftwarePackageCommand installSoftwarePackage)
        {
            var package = new PackageElementValueObject(installSoftwarePackage.PackageInstaller.ComponentName,
                                                        installSoftwarePackage.PackageInstaller.Version);

            var sha256 = string.Empty;

            // Chooses the first artifact source whose key, joined under _autoUpdateOptions.Path,
            // appears in FullPath. Its Key is then used to strip the local root from Directory.
            var artifactValue = _autoUpdateOptions.ArtifactSources.FirstOrDefault(x => installSoftwarePackage.PackageInstaller.FullPath.Contains(Path.Combine(_autoUpdateOptions.Path, x.Key)));

            var metadataUrl = new Uri(new Uri(installSoftwarePackage.PackageInstaller.RemoteUrl),
                          $"{installSoftwarePackage.PackageInstaller.Directory.Replace(Path.Combine(_autoUpdateOptions.Path, artifactValue.Key), string.Empty)}/{installSoftwarePackage.PackageInstaller.MetadataFilePath}").ToString();

            string binariesUrl = new Uri(installSoftwarePackage.PackageInstaller.RemoteUrl).ToString();

            try
            {
                using (var stream = File.OpenRead(Path.Combine(installSoftwarePackage.PackageInstaller.Directory, installSoftwarePackage.PackageInstaller.MetadataFilePath)))
                {
                    sha256 = _hashService.ComputeHash(stream, HashEncode.BASE64);
                }
            }
            catch (Exception ex)
            {
                _loggingAdapter.Error(ex,
                                 "Error computing hash for {0}",
                                 metadataUrl);
            }

            var commandCorrelationId = Guid.NewGuid();

            var timeout = installSoftwarePackage.PackageInstaller.Timeout.Equals(TimeSpan.Zero)
                ? _options.DefaultTimeout
                : installSoftwarePackage.PackageInstaller.Timeout;

            var cmdInstallPackage = new InstallPackage(
                commandCorrelationId,
                timeout,
                $"{package.Name}-{commandCorrelationId}",
                new PackageElement(package.Name, package.Version),
                metadataUrl,
                sha256,
                binariesUrl);

            _installerActorService.StartInstallingPackage(cmdInstallPackage);
        }

        /// <summary>
        /// Builds and sends the InstallPackage for a local operation mode and records its display
        /// name for ResolveUpdate. The binaries location is RootDirectory/packages.
        /// </summary>
        private void InstallOperationModeHandler(InstallOperationModeCommand installOperationMode)
        {
            _opModeInstalling = installOperationMode.OperationModeItem.DisplayName;
            var package = new PackageElementValueObject(installOperationMode.OperationModeItem.Name,
                                                        installOperationMode.OperationModeItem.Version);

            var sha256 = string.Empty;
            var metadataFilePath = Path.Combine(installOperationMode.OperationModeItem.Directory,
                                                        installOperationMode.OperationModeItem.MetadataFileName);
            var binariesUrl = Path.Join(installOperationMode.OperationModeItem.RootDirectory, "packages");

            try
            {
                using var stream = File.OpenRead(metadataFilePath);
                sha256 = _hashService.ComputeHash(stream, HashEncode.BASE64);
            }
            catch (Exception ex)
            {
                _loggingAdapter.Error(ex,
                             "Error computing hash for {0}",
                             metadataFilePath);
            }

            var timeout = installOperationMode.OperationModeItem.Timeout.Equals(TimeSpan.Zero) ? _options.DefaultTimeout : installOperationMode.OperationModeItem.Timeout;

            var commandCorrelationId = Guid.NewGuid();
            var cmdInstallPackage = new InstallPackage(
                commandCorrelationId,
                timeout,
                $"{package.Name}-{commandCorrelationId}",
                new PackageElement(package.Name, package.Version),
                metadataFilePath,
                sha256,
                binariesUrl);

            _installerActorService.StartInstallingPackage(cmdInstallPackage);
        }

        /// <summary>
        /// Builds and sends the InstallPackage for a remote operation mode. The binaries URL is the
        /// "packages" folder beside the operation mode folder, resolved against RemoteUrl.
        /// </summary>
        private void RemoteInstallOperationModeHandler(InstallOperationModeCommand installOperationMode)
        {
            _opModeInstalling = installOperationMode.OperationModeItem.DisplayName;
            var package = new PackageElementValueObject(installOperationMode.OperationModeItem.Name,
                                                        installOperationMode.OperationModeItem.Version);

            var sha256 = string.Empty;

            var artifactValue = _autoUpdateOptions.ArtifactSources.FirstOrDefault(x => installOperationMode.OperationModeItem.FullPath.Contains(Path.Combine(_autoUpdateOptions.Path, x.Key)));

            var metadataUrl = new Uri(new Uri(installOperationMode.OperationModeItem.RemoteUrl),
                           $"{installOperationMode.OperationModeItem.Directory.Replace(Path.Combine(_autoUpdateOptions.Path, artifactValue.Key), string.Empty)}/{installOperationMode.OperationModeItem.MetadataFileName}").ToString();

            // The operation mode folder name is stripped from the relative directory before
            // "packages" is resolved, so the URL targets the parent of the mode's folder.
            string binariesUrl = new Uri(new Uri(new Uri(installOperationMode.OperationModeItem.RemoteUrl),
                                              $""
                                              + $"{installOperationMode.OperationModeItem.Directory.Replace(Path.Combine(_autoUpdateOptions.Path, artifactValue.Key), string.Empty).Replace(installOperationMode.OperationModeItem.GetOpModeFolderName(), string.Empty)}"), "packages").ToString();
            try
            {
                using (var stream = File.OpenRead(Path.Combine(installOperationMode.OperationModeItem.Directory, installOperationMode.OperationModeItem.MetadataFileName)))
                {
                    sha256 = _hashService.ComputeHash(stream, HashEncode.BASE64);
                }
            }
            catch (Exception ex)
            {
                _loggingAdapter.Error(ex,
                     "Error computing hash for {0}",
                     metadataUrl);
            }

            var timeout = installOperationMode.OperationModeItem.Timeout.Equals(TimeSpan.Zero) ? _options.DefaultTimeout : installOperationMode.OperationModeItem.Timeout;

            var commandCorrelationId = Guid.NewGuid();
            var cmdInstallPackage = new InstallPackage(
                commandCorrelationId,
                timeout,
                $"{package.Name}-{commandCorrelationId}",
                new PackageElement(package.Name, package.Version),
                metadataUrl,
                sha256,
                binariesUrl);

            _installerActorService.StartInstallingPackage(cmdInstallPackage);
        }

        /// <summary>
        /// Same decision as the MapInstallationInProgressCommand handler in Ready: publish when
        /// nothing is tracked, otherwise re-send the last tracked status.
        /// </summary>
        private void Handle(MapInstallationInProgressCommand msg)
        {
            if (_installationStatusChanged.Count.Equals(0))
            {
                _eventStream.Publish(msg);
                return;
            }
            _notifyActor.Tell(InstallationStatusChangedEvent.Create(_installationStatusChanged.Last()));
        }
        /// <summary>
        /// Logs the incoming status with its sender, then hands it to ResolveUpdate.
        /// </summary>
        private void Handle(InstallationStatusChanged installationStatusChanged)
        {
            _loggingAdapter.ReceiveMessageInfo(NAME, installationStatusChanged, Sender);

            ResolveUpdate(installationStatusChanged);
        }

        public sealed record InstallSoftwarePackageCommand(DTOs.PackageInstaller PackageInstaller)
        {
            public static InstallSoftwarePackageCommand Create(DTOs.PackageInstaller packageInstaller) => new(packageInstaller);
            /// <summary>
            /// Remote means a non-empty RemoteUrl. This is the predicate that splits the two
            /// Receive handlers for this command.
            /// </summary>
            public bool IsRemotePackage() => !string.IsNullOrEmpty(PackageInstaller.RemoteUrl);
        }

        public sealed record InstallOperationModeCommand(DTOs.OperationModeItem OperationModeItem)
        {
            public static InstallOperationModeCommand Create(DTOs.OperationModeItem operationModeItem) => new(operationModeItem);
            /// <summary>
            /// Same rule for operation modes: a null or empty RemoteUrl selects the local handler.
            /// </summary>
            public bool IsRemotePackage() => !string.IsNullOrEmpty(OperationModeItem.RemoteUrl);
        }

        public sealed record MapInstallationInProgressCommand(Guid CorrelationId)
        {
            /// <summary>
            /// Each Create makes a new Guid, so two requests never share a correlation id.
            /// </summary>
            public static MapInstallationInProgressCommand Create() => new(Guid.NewGuid());
        }

        /// <summary>
        /// BinariesURL defaults to null, matching the local package case that supplies no binaries
        /// location.
        /// </summary>
        public sealed record InstallPackageElementCommand(Guid CorrelationId,
                                                          TimeSpan Timeout,
                                                          string InstallationCorrelationId,
                                                          PackageElementValueObject Package,
                                                          string MetadataURL,
                                                          string MetadataFileSHA256,
                                                          string BinariesURL = null);

        public sealed record InstallationStatusChangedEvent(InstallationStatusChanged InstallationStatusChanged)
        {
            public static InstallationStatusChangedEvent Create(InstallationStatusChanged installationStatusChanged) => new(installationStatusChanged);
            /// <summary>
            /// True for any of the five error statuses listed below or for FINISH_SUCCESS.
            /// </summary>
            public bool Finished => FinishedWithError || FinishedWithSuccess;
            /// <summary>
            /// FINISH_ERROR_ALREADYUPDATED counts as an error finish, so views reading this flag
            /// treat it as a failure.
            /// </summary>
            public bool FinishedWithError => InstallationStatusChanged.Status is InstallationStatus.FINISH_ERROR or InstallationStatus.FINISH_ERROR_DOWNLOAD_BINARIES or InstallationStatus.FINISH_ERROR_TIMEOUT_METADATA or InstallationStatus.FINISH_ERROR_METADATA or InstallationStatus.FINISH_ERROR_ALREADYUPDATED;
            public bool FinishedWithSuccess=> InstallationStatusChanged.Status is InstallationStatus.FINISH_SUCCESS;
            public bool Started => InstallationStatusChanged.Status is InstallationStatus.START;
            public bool Downloading => InstallationStatusChanged.Status is InstallationStatus.DOWNLOADING;
            public bool Installing => InstallationStatusChanged.Status is InstallationStatus.INSTALLING;
            public bool FinishedErrorTimeoutMetadata => InstallationStatusChanged.Status is InstallationStatus.FINISH_ERROR_TIMEOUT_METADATA;
            /// <summary>
            /// Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4.
            /// </summary>
            public int Progress => (int)Math.Round((double)InstallationStatusChanged.Progress);
            /// <summary>
            /// Yields null rather than throwing when there is no SubPackage.
            /// </summary>
            public string SubPackageDisplayName => InstallationStatusChanged?.SubPackage?.DisplayName;
            public string SubPackageName => InstallationStatusChanged?.SubPackage?.Name;
        }
    }
}
