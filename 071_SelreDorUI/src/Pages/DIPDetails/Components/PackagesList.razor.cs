/*
 * OnParametersSet registers the hub handlers once the connection is up, then asks the software
 * provider for the in-progress installation, the installed packages and the available packages.
 * Each hub handler runs its work through InvokeAsync and edits two lists: rows and every announced
 * installer. After each change, Refresh reconciles one row against the installer list.
 * Installation updates drive one shared progress model that the rows and the parent's modal both
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Options;
using SelreDor.UI.Akka;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.Installation.Actors;
using SelreDor.UI.Akka.Services;
using SelreDor.UI.Shared;
using SelreDor.UI.ViewModels;
using SelreDor.UI.ViewModels.Package;
using static SelreDor.UI.Akka.Features.Notification.Actors.NotifyActor;
using static SelreDor.UI.Akka.Features.SoftwarePackages.Actors.FilterPackageActor;

namespace SelreDor.UI.Pages.DIPDetails.Components;

/// <summary>
/// The software packages of this machine: each installed package with its version and the newer versions the
/// scanner found. Selecting a version hands it to the parent (SoftwareSelection installs it); installation updates
/// show on the package's row and in the progress modal. In SystemManagerOnly mode only the system manager package
/// (PackageDescription:SystemManagerPackageName) is listed, and the parent hears whether it has a newer version.
/// </summary>
public partial class PackagesList : ComponentBase
{
    public enum PackagesListMode
    {
        All,
        SystemManagerOnly
    }

    /// <summary>
    /// One row per package name, matched ignoring case; rows are added here but never removed.
    /// </summary>
    private readonly List<SoftwarePackageViewModel> _softwarePackages = new();
    /// <summary>
    /// Every announced installer not yet withdrawn, possibly several per package; Refresh
    /// re-attaches those a row lacks.
    /// </summary>
    private readonly List<PackageInstallerViewModel> _packageInstallers = new();
    /// <summary>
    /// Row last passed to PackageSelected, or null when none is selected.
    /// </summary>
    private SoftwarePackageViewModel _selectedPackage;
    /// <summary>
    /// Progress of the current or last installation, seeded from a pending install or created by
    /// the first status update.
    /// </summary>
    private InstallationProgressViewModel _installationViewModel;
    /// <summary>
    /// OnParametersSet runs on every parameter change, so this keeps the hub handlers from being
    /// registered twice.
    /// </summary>
    private bool _hubsConnected;
    private bool _loading = true;
    /// <summary>
    /// Derived from the progress model's Finished flag; handed to ToSoftwarePackageViewModel when a
    /// row is built from an installer.
    /// </summary>
    private bool _installationRunning;

    [Inject] private ISoftwareProvider SoftwareProvider { get; set; }

    [Inject] private IOptions<ReleaseNotesOptions> ReleaseNotesOptions { get; set; }

    [Inject] private IOptions<PackageDescriptionOptions> PackageDescriptionOptions { get; set; }

    [Parameter] public HubConnection SoftwareHubConnection { get; set; }

    [Parameter] public EventCallback<SelectedSoftwareViewModel> SelectedItemChanged { get; set; }

    [Parameter] public EventCallback<bool> IsInstallingChanged { get; set; }

    [Parameter] public PackagesListMode PackagesMode { get; set; } = PackagesListMode.All;

    [Parameter] public EventCallback<bool> AvailableSelreDorUpdateChanged { get; set; }

    [CascadingParameter] public ISoftwareSelection SoftwareSelection { get; set; }

    protected override void OnParametersSet()
    {
        // Setup waits for a connected hub; the first parameter set after connecting performs it.
        if (_hubsConnected || SoftwareHubConnection?.State != HubConnectionState.Connected)
        {
            return;
        }

        // These strings are the hub method names the server invokes and must match them exactly.
        SoftwareHubConnection.On<IEnumerable<SoftwarePackageInstalled>>("OnSoftwarePackagesNotified", HandlePackagesInstalled);
        SoftwareHubConnection.On<PackageInstallerAvailableEvent>("OnAvailablePackageVersionNotified", HandlePackageAvailable);
        SoftwareHubConnection.On<PackageInstallerUnavailableEvent>("OnUnavailablePackageNotified", HandlePackageUnavailable);
        SoftwareHubConnection.On<InstallerActor.InstallationStatusChangedEvent>("OnSofwareInstallationUpdatedNotified", HandleInstallationUpdate);
        _hubsConnected = true;

        // A pending install found at start seeds the progress model, so later updates reuse its
        // name, version and timeout.
        var pending = SoftwareProvider.GetPendingInstallSoftwarePackage<InstallerActor.InstallSoftwarePackageCommand>();
        if (pending?.PackageInstaller is { } installer)
        {
            _installationViewModel = new InstallationProgressViewModel(installer.PackageName, installer.Version, installer.Timeout);
        }

        // Replies arrive through the handlers registered above, which is why these requests come
        // after the registration.
        SoftwareProvider.RequestInstallationInProgress();
        SoftwareProvider.RequestSoftwarePackages(package => IsListed(package.Name));
        SoftwareProvider.CollectAvailablePackages();
    }

    /// <summary>
    /// In All mode every name passes; in SystemManagerOnly mode only the configured name passes,
    /// ignoring case, so a configured "Pkg" also accepts "PKG".
    /// </summary>
    private bool IsListed(string packageName) =>
        PackagesMode == PackagesListMode.All ||
        string.Equals(packageName, PackageDescriptionOptions.Value.SystemManagerPackageName, StringComparison.OrdinalIgnoreCase);

    private string ReleaseNotesPrefix => ReleaseNotesOptions.Value.FilenamePrefix;

    internal void HandlePackagesInstalled(IEnumerable<SoftwarePackageInstalled> packages)
    {
        // Hub callbacks arrive outside the renderer; InvokeAsync runs the body on the component's
        // synchronisation context so list edits and StateHasChanged happen there.
        InvokeAsync(() =>
        {
            // Packages that are not visible, or that this mode does not list, are skipped.
            foreach (var installed in packages.Where(package => package.Visible && IsListed(package.PackageName)))
            {
                var package = Find(installed.PackageName);
                if (package is null)
                {
                    package = SoftwarePackageViewModel.Create(installed.PackageName, installed.SoftwareVersion, false, ReleaseNotesPrefix);
                    _softwarePackages.Add(package);
                }

                package.SetCurrentVersion(installed.SoftwareVersion).SetComponentName(installed.ComponentName);
                // Refresh re-attaches stored installers and recomputes the up-to-date flag against
                // the new current version.
                Refresh(package);
            }

            // Cleared even when the reply is empty or fully filtered, so the first reply always
            // ends the loading state.
            _loading = false;
            StateHasChanged();
        });
    }

    internal void HandlePackageAvailable(PackageInstallerAvailableEvent available)
    {
        var installer = available.PackageInstaller;
        // Filtered before InvokeAsync, so installers of unlisted packages are never stored.
        if (!IsListed(installer.PackageName))
        {
            return;
        }

        InvokeAsync(() =>
        {
            var viewModel = PackageInstallerViewModel.Create(installer.PackageName, installer.Version, installer.MetadataFilePath,
                                                             installer.Directory, installer.FullPath, installer.ComponentName,
                                                             installer.Timeout, installer.License, installer.RemoteUrl, installer.Priority)
                                                     .SetPackageInstallerReference(installer);
            // There is no duplicate check here; HandlePackageUnavailable's RemoveAll drops every
            // matching entry.
            _packageInstallers.Add(viewModel);

            // The result may be a row already in _softwarePackages or a new one; the Contains
            // check adds it only in the second case.
            var package = viewModel.ToSoftwarePackageViewModel(_softwarePackages, _installationRunning, _installationViewModel, ReleaseNotesPrefix, out _);
            if (!_softwarePackages.Contains(package))
            {
                _softwarePackages.Add(package);
            }

            package.AddOrReplaceAvailableVersion(viewModel);
            Refresh(package);
            StateHasChanged();
        });
    }

    internal void HandlePackageUnavailable(PackageInstallerUnavailableEvent unavailable)
    {
        var installer = unavailable.PackageInstaller;

        InvokeAsync(() =>
        {
            // Stored installers are removed before the row is touched, so the Refresh below cannot
            // re-attach the withdrawn version.
            _packageInstallers.RemoveAll(PackageInstallerViewModel.IsPackageInstalled(installer));

            var package = Find(installer.PackageName);
            if (package is null)
            {
                return;
            }

            package.RemoveVersion(installer.Version, installer.FullPath);
            Refresh(package);
            // A selected row with no version left is deselected, which reports null to the parent.
            if (_selectedPackage == package && !package.HasAvailableVersions)
            {
                PackageSelected(null);
            }

            StateHasChanged();
        });
    }

    internal void HandleInstallationUpdate(InstallerActor.InstallationStatusChangedEvent installationStatusChanged)
    {
        InvokeAsync(() =>
        {
            var status = installationStatusChanged.InstallationStatusChanged;
            // Created on the first update when nothing seeded it; each value is taken from the
            // selected row first, otherwise from the status message.
            _installationViewModel ??= new InstallationProgressViewModel(_selectedPackage?.PackageName ?? status.Package?.Name,
                                                                         _selectedPackage?.VersionSelectedToInstall ?? status.Package?.Version,
                                                                         _selectedPackage?.Timeout ?? status.Timeout);
            // A new installation gets a fresh model; the previous name, version and timeout are
            // kept only when no row is selected.
            if (installationStatusChanged.Started)
            {
                _installationViewModel = new InstallationProgressViewModel(_selectedPackage?.PackageName ?? _installationViewModel.PackageName,
                                                                           _selectedPackage?.VersionSelectedToInstall ?? _installationViewModel.SoftwareVersion,
                                                                           _selectedPackage?.Timeout ?? _installationViewModel.Timeout);
            }

            _installationViewModel.CorrelationId = status.CorrelationId;
            _installationViewModel.Status = status.Status.ConvertToOperation();
            _installationViewModel.GlobalProgress = installationStatusChanged.Progress;
            _installationViewModel.SubComponentName = installationStatusChanged.SubPackageDisplayName;
            // Download figures change only on downloading updates; otherwise the previous values
            // remain.
            if (installationStatusChanged.Downloading)
            {
                _installationViewModel.DownloadProgress = status.DownloadDetails.SubPackageProgress;
                _installationViewModel.SubComponentSize = status.DownloadDetails.SubPackageSizeInMB;
            }

            // An unfinished model means an installation is running; only the row whose name equals
            // the model's package name (case-sensitive) is marked installing.
            _installationRunning = !_installationViewModel.Finished;
            foreach (var package in _softwarePackages)
            {
                package.SetInstalling(_installationRunning && package.PackageName.Equals(_installationViewModel.PackageName))
                       .VerifyContainsError(_installationViewModel);
            }

            // The parent is told on every update, not only on changes, and the modal is shown with
            // the shared model each time.
            IsInstallingChanged.InvokeAsync(_installationRunning);
            SoftwareSelection?.ShowModal(_installationViewModel);

            // The installed list changes with a successful installation: ask for it again.
            if (installationStatusChanged.FinishedWithSuccess)
            {
                SoftwareProvider.RequestSoftwarePackages(package => IsListed(package.Name));
            }

            StateHasChanged();
        });
    }

    /// <summary>
    /// First row whose name matches ignoring case, or null.
    /// </summary>
    private SoftwarePackageViewModel Find(string packageName) =>
        _softwarePackages.Find(package => package.PackageName.Equals(packageName, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Keeps only the versions above the installed one; a package with nothing newer is up to date.
    /// </summary>
    private void Refresh(SoftwarePackageViewModel package)
    {
        // Re-attaches this package's stored installers that the row does not yet contain, compared
        // by version and path, e.g. when the row was first created from the installed-packages
        // list.
        foreach (var installer in _packageInstallers.Where(installer => installer.PackageName.Equals(package.PackageName, StringComparison.OrdinalIgnoreCase) && package.ContainsVersion(installer.Version, installer.FullPath) is null))
        {
            package.AddOrReplaceAvailableVersion(installer);
        }

        package.UpdateAvailableVersion();
        package.SetIsUpdated(!string.IsNullOrEmpty(package.CurrentVersion) && !package.HasAvailableVersions);

        // In this mode rows exist only for the system manager package, so Any reports whether it
        // has a newer version; this runs on every Refresh.
        if (PackagesMode == PackagesListMode.SystemManagerOnly)
        {
            AvailableSelreDorUpdateChanged.InvokeAsync(_softwarePackages.Any(softwarePackage => softwarePackage.HasAvailableVersions));
        }
    }

    private void PackageSelected(SoftwarePackageViewModel package)
    {
        _selectedPackage = package;
        // The parent receives the row only when it has a non-empty version chosen to install; a
        // selected row with no chosen version reports null.
        SelectedItemChanged.InvokeAsync(package?.VersionSelectedToInstall is { Length: > 0 } ? package : null);
    }

    private void PackageVersionSelected(SoftwarePackageViewModel package, string version)
    {
        package.SetVersionSelectedToInstall(version);
        // Changing the version on the selected row re-announces the selection; on other rows the
        // choice is only recorded.
        if (_selectedPackage == package)
        {
            PackageSelected(package);
        }
    }
}
