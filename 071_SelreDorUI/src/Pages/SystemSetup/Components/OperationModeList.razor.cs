/*
 * Lists the operation modes that can be installed and tracks a running install, using events that
 * arrive over a SignalR hub connection. On the first parameter set with a connected hub,
 * OnParametersSetAsync restores any pending install from OperationModeService and registers four
 * hub handlers. It then checks the internet and starts a package download, and ReadyToSelect
 * requests mode, install-progress and package data. Available and unavailable events add or remove
 * versions in _operationModes, status events drive the progress modal, and the installed-package
 * list gates which modes are accepted. Handlers run their work through InvokeAsync, and they share
 * the selection, the installing marker and the last pending update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Threading.Tasks;
using Ixdalin.SelreDor.SDK.Messages.Contract;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Options;
using Serilog;
using SelreDor.UI.About.ViewModels;
using SelreDor.UI.Akka;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Akka.Features.Notification.Actors;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using SelreDor.UI.Akka.Features.Installation.Actors;
using SelreDor.UI.Akka.Features.SoftwarePackages.Actors;
using SelreDor.UI.Akka.Services;
using SelreDor.UI.Akka.Services.Contract;
using static SelreDor.UI.Akka.ValueObjects;
using SelreDor.UI.Components;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.Resources;
using SelreDor.UI.Shared;
using SelreDor.UI.ViewModels;
using SelreDor.UI.ViewModels.OperationMode;
using static SelreDor.UI.Akka.Features.Notification.Actors.NotifyActor;
using static SelreDor.UI.Akka.Features.SoftwarePackages.Actors.FilterPackageActor;
using OperationModeItem = SelreDor.UI.Akka.DTOs.OperationModeItem;

namespace SelreDor.UI.Pages.SystemSetup.Components;

public partial class OperationModeList : ComponentBase
{
    /// <summary>
    /// One entry per DisplayName. A second event for the same DisplayName adds a version to the
    /// existing entry instead of a new row.
    /// </summary>
    private readonly List<OperationModeViewModel> _operationModes = new();
    /// <summary>
    /// Set once the handlers are registered. Without it, every later parameter set would register
    /// them on the connection again.
    /// </summary>
    private bool _hubsConnected;

    /// <summary>
    /// Created either from the pending install at startup or from the first status event, then
    /// reused for every later update.
    /// </summary>
    private InstallationProgressViewModel _installationViewModel;

    /// <summary>
    /// Limits the pending-install lookup to one pass. The early return for a nameless entry leaves
    /// it unset.
    /// </summary>
    private bool _pendingInstallationChecked;
    /// <summary>
    /// True only when the selected mode has more than one version and at least one of them is newer
    /// than the selected version.
    /// </summary>
    private bool _afterInstallationShow = false;

    /// <summary>
    /// Item1 holds the mode name, compared case-insensitively with the package name in status
    /// events. It is cleared when that package finishes with success.
    /// </summary>
    private Tuple<string, OperationModeItem> _currentlyInstallingOperationMode;
    /// <summary>
    /// The last status snapshot. Its CorrelationId and Finished flag are used to drop repeated
    /// events for an install that has already ended.
    /// </summary>
    private PendingInstallationUpdate _pendingInstallationUpdate;
    /// <summary>
    /// Installed packages reported by the hub. HandleOperationModeAvailable waits until this list
    /// is non-empty.
    /// </summary>
    private List<SoftwarePackageInstalled> _softwarePackages = new();
    private OperationModeViewModel _selectedOperationMode;
    /// <summary>
    /// Set when the internet check or the download fails. It suppresses the new-software alert.
    /// </summary>
    private bool _autoUpdateHasError;

    [Inject] private IAlertService AlertService { get; set; }

    [Inject] private IOperatingSystemDetailsViewModel OperatingSystemDetailsViewModel { get; set; }

    [Inject] private IOperationModeService OperationModeService { get; set; }

    [Inject] private IOperationSystemMapper OperationSystemMapper { get; set; }

    [Inject] private ISoftwareProvider SoftwareProvider { get; set; }

    [Inject] private IOptions<ReleaseNotesOptions> ReleaseNotesOptions { get; set; }

    [Parameter] public EventCallback<SelectedSoftwareViewModel> SelectedItemChanged { get; set; }

    [Parameter] public HubConnection SoftwareHubConnection { get; set; }

    [Parameter, EditorRequired] public EventCallback OperationModeInstalled { get; set; }

    [CascadingParameter] public bool NoNetworkInterfaces { get; set; }

    [CascadingParameter] public ISoftwareSelection SoftwareSelection { get; set; }

    private bool _downloading;

    protected override async Task OnParametersSetAsync()
    {
        base.OnParametersSet();

        // Restores an install recorded by OperationModeService, so the selection and the modal
        // view model exist before any status event arrives.
        if (!_pendingInstallationChecked && OperationModeService != null)
        {
            var pending = OperationModeService.GetPendingInstallOperationMode();
            if (pending != null)
            {
                // A pending entry without a name cannot be matched against status events, so it is
                // removed. Returning here also skips the hub setup for this call.
                if (pending.OperationModeItem.Name == null)
                {
                    OperationModeService.RemovePendingInstallOperationMode();
                    return;
                }
                
                _currentlyInstallingOperationMode = new Tuple<string, OperationModeItem>(pending.OperationModeItem.Name, pending.OperationModeItem);
                
                _selectedOperationMode = pending.ToOperationModeViewModel(ReleaseNotesOptions.Value.FilenamePrefix);
                
                // ??= keeps a view model that already exists rather than replacing its progress
                // state.
                _installationViewModel ??= new InstallationProgressViewModel(
                    _currentlyInstallingOperationMode.Item2.DisplayName,
                    _currentlyInstallingOperationMode.Item2.Version,
                    _currentlyInstallingOperationMode.Item2.DisplayTimeout);
            }
            
            _pendingInstallationChecked = true;
        }
        
        // Handlers are registered only when the hub is already Connected. Otherwise this block is
        // tried again on the next parameter set.
        if (!_hubsConnected)
        {
            var hubConnection = SoftwareHubConnection;
            if (hubConnection?.State == HubConnectionState.Connected)
            {
                // The method names must match the strings the hub server sends, character for
                // character.
                SoftwareHubConnection.On<OperationModeItemAvailableEvent>("OnAvailableOperationModeNotified", HandleOperationModeAvailable);
                SoftwareHubConnection.On<OperationModeItemUnavailableEvent>("OnUnavailableOperationModeNotification", HandleOperationModeUnavailable);
                SoftwareHubConnection.On<InstallerActor.InstallationStatusChangedEvent>("OnSofwareInstallationUpdatedNotified", HandleInstallationUpdate);
                SoftwareHubConnection.On<IEnumerable<SoftwarePackageInstalled>>("OnSoftwarePackagesNotified", HandlePackagesAlreadyInstalled);
                
                _hubsConnected = true;
                
                // Without internet the download is skipped, but ReadyToSelect still runs so the
                // mode and package requests are made.
                if (!await OperationSystemMapper.VerifyInternetConnectionAsync())
                {
                    _autoUpdateHasError = true;
                    
                    AlertService.ShowInfo(SoftwareSelectionResource.IXDALIN_DOWNLOAD_AREA_MESSAGE);
                    ReadyToSelect();
                    return;
                }
                
                _downloading = true;

                AlertService.ShowInfo(SoftwareSelectionResource.TITLE_SOFTWARE_PACKAGES_DOWNLOADING);
                
                // The task is discarded, so this method returns without waiting. The continuation
                // clears _downloading and triggers a re-render through InvokeAsync.
                _ = SoftwareSelection.DownloadPackagesAsync("GeneralOperationModes")
                    .ContinueWith(task =>
                    {
                        _downloading = false;
                        InvokeAsync(StateHasChanged);

                        ReadyToSelect();
                        
                        // On failure, an AuthenticationException as the inner exception gets the
                        // SSL message and any other failure gets the generic download error.
                        // Success shows the info message.
                        _autoUpdateHasError = !task.Result.Success;
                        if (!task.Result.Success)
                        {
                            if (task.Result.Exception?.InnerException is AuthenticationException)
                            {
                                AlertService.ShowError(SoftwareSelectionResource.SSL_CONNECTION_ERROR);
                                return;
                            }
    
                            AlertService.ShowError(string.Format(OperationModeListResource.ERROR_DOWNLOADING_MESSAGE, "NetworkDrives"));
                            return;
                        }
                        
                        AlertService.ShowInfo(SoftwareSelectionResource.IXDALIN_DOWNLOAD_AREA_MESSAGE);
                    });
            }
        }
    }

    /// <summary>
    /// Sends three requests: available operation modes, any installation in progress, and software
    /// packages. The predicate _ =&gt; true accepts every package.
    /// </summary>
    private void ReadyToSelect()
    {
        OperationModeService?.CollectAvailableOperationModesCall();
        SoftwareProvider.RequestInstallationInProgress();
        SoftwareProvider.RequestSoftwarePackages(_ => true);
    }

    /// <summary>
    /// Acts only when the argument is the current selection, so stale calls are ignored. Example:
    /// with versions 1.0 and 2.0 and 1.0 selected, _afterInstallationShow becomes true; with 2.0
    /// selected it is false.
    /// </summary>
    private void EvaluateInformationModels(OperationModeViewModel selected)
    {
        if (selected == null)
        {
            _afterInstallationShow = false;
            return;
        }

        if (_selectedOperationMode != selected)
        {
            return;
        }
        SelectedItemChanged.InvokeAsync(selected.ToSelectedSoftwareViewModel());

        _afterInstallationShow = selected.AvailableVersions.Count > 1 && selected.AvailableVersions.Any(availableVersion => availableVersion.Version > selected.SelectedVersion.Version);
    }

    /// <summary>
    /// Null clears the selection and sends null to the parent. A mode with no SelectedVersion is
    /// stored as selected, but the parent is not notified.
    /// </summary>
    private void OperationModeSelected(OperationModeViewModel selected)
    {
        if (selected == null)
        {
            _selectedOperationMode = null;
            EvaluateInformationModels(null);
            SelectedItemChanged.InvokeAsync(null);
            return;
        }

        _selectedOperationMode = selected;
        if (_selectedOperationMode.SelectedVersion == null)
        {
            return;
        }

        EvaluateInformationModels(selected);
    }

    private void OperationModeVersionSelected(OperationModeViewModel operationModeViewModel, string version)
    {
        if (operationModeViewModel == null)
        {
            return;
        }

        // Parsing uses System.Version equality, so "2.1" matches 2.1 but not 2.1.0. First throws
        // when no available version matches.
        operationModeViewModel.SelectedVersion = operationModeViewModel.AvailableVersions.First(availableVersion => availableVersion.Version.Equals(new Version(version)));
        EvaluateInformationModels(operationModeViewModel);
    }

    internal void HandleInstallationUpdate(InstallerActor.InstallationStatusChangedEvent installationStatusChanged)
    {
        // Runs on the component's dispatcher because hub callbacks arrive on other threads.
        InvokeAsync(() =>
        {
            if (_pendingInstallationUpdate != null)
            {
                // Once the last update for this CorrelationId has finished, only a Started event
                // with that id gets through. Repeats of the final status are dropped.
                if (_pendingInstallationUpdate.CorrelationId.Equals(installationStatusChanged.InstallationStatusChanged.CorrelationId) && _pendingInstallationUpdate.Finished)
                {
                    if (!installationStatusChanged.Started)
                    {
                        return;
                    }
                }
            }
            
            // On the first event without a view model, names come from the service's pending
            // record, and a missing DisplayTimeout becomes TimeSpan.Zero.
            if (_installationViewModel == null)
            {
                var pendingItem = OperationModeService.GetPendingInstallOperationMode()?.OperationModeItem; 

                _pendingInstallationUpdate = PendingInstallationUpdate.Create(
                    installationStatusChanged.InstallationStatusChanged.CorrelationId,
                    pendingItem?.DisplayName,
                    pendingItem?.Version,
                    installationStatusChanged.InstallationStatusChanged.Status.ConvertToOperation(),
                    installationStatusChanged.Progress,
                    installationStatusChanged.InstallationStatusChanged.Timeout);
                
                _installationViewModel = new InstallationProgressViewModel(
                    pendingItem?.DisplayName,
                    pendingItem?.Version,
                    pendingItem?.DisplayTimeout ?? TimeSpan.Zero);
            }
            else
            {
                // Otherwise the package name and version stored in the view model are reused, so
                // every snapshot of one install carries the same labels.
                _pendingInstallationUpdate = PendingInstallationUpdate.Create(
                    installationStatusChanged.InstallationStatusChanged.CorrelationId,
                    _installationViewModel.PackageName,
                    _installationViewModel.SoftwareVersion,
                    installationStatusChanged.InstallationStatusChanged.Status.ConvertToOperation(),
                    installationStatusChanged.Progress,
                    installationStatusChanged.InstallationStatusChanged.Timeout);
            }
            
            _installationViewModel.Status = installationStatusChanged.InstallationStatusChanged.Status.ConvertToOperation();
            _installationViewModel.SubComponentName = installationStatusChanged.InstallationStatusChanged.SubPackage.DisplayName;

            // An event flagged FinishedErrorTimeoutMetadata with no sub-package name shows the
            // package display name instead.
            if (string.IsNullOrWhiteSpace(_installationViewModel.SubComponentName) && installationStatusChanged.FinishedErrorTimeoutMetadata)
            {
                _installationViewModel.SubComponentName = _pendingInstallationUpdate.DisplayName;
            }
            
            _installationViewModel.GlobalProgress = installationStatusChanged.Progress;
            
            // Download figures change only while downloading. Otherwise the modal keeps the last
            // values.
            if (installationStatusChanged.Downloading)
            {
                _installationViewModel.DownloadProgress = installationStatusChanged.InstallationStatusChanged.DownloadDetails.SubPackageProgress;
                _installationViewModel.SubComponentSize = installationStatusChanged.InstallationStatusChanged.DownloadDetails.SubPackageSizeInMB;
            }

            if (installationStatusChanged.FinishedWithSuccess)
            {
                if (_currentlyInstallingOperationMode != null && _currentlyInstallingOperationMode.Item1.Equals(installationStatusChanged.InstallationStatusChanged.Package.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    _currentlyInstallingOperationMode = null;
                }
            }
            
            // The modal is shown again on every accepted event, so it reflects the latest status.
            SoftwareSelection.ShowModal(_installationViewModel);

            if (installationStatusChanged.FinishedWithSuccess)
            {
                // The parent is notified after the installing marker is cleared, so a re-render it
                // triggers no longer treats this mode as installing.
                OperationModeInstalled.InvokeAsync();
            }
            
            StateHasChanged();
        });
    }

    internal void HandleOperationModeAvailable(OperationModeItemAvailableEvent operationModeItemAvailable)
    {
        var operationModeItem = operationModeItemAvailable.OperationModeItem;

        // The delay loop yields between 100 ms checks. It waits until the installed packages and
        // the OS version are both known, so the dependency check below has data.
        InvokeAsync(async () =>
        {
            while (_softwarePackages.Count.Equals(0) || string.IsNullOrEmpty(OperatingSystemDetailsViewModel.Version))
            {
                await Task.Delay(100);
            }

            // When the OS check fails, the mode is still accepted if every filtered dependency is
            // installed and passes its version rule. A missing package rejects it; an unparsable
            // installed version does not.
            if (!operationModeItem.ValidateOperativeSystem(OperatingSystemDetailsViewModel.OperativeSystem, OperatingSystemDetailsViewModel.Version))
            {
                foreach (var dependency in operationModeItem.GetFilteredDependencies(OperatingSystemDetailsViewModel.OperativeSystem))
                {
                    var softwarePackage = _softwarePackages.Find(softwarePackage => softwarePackage.ComponentName.Equals(dependency.Key, StringComparison.OrdinalIgnoreCase));
                    if (softwarePackage == null)
                    {
                        return;
                    }
    
                    if (Version.TryParse(softwarePackage.SoftwareVersion, out Version version) && dependency.Value.Validate(version) is false)
                    {
                        return;
                    }
                }
            }
            
            
            var opMode = operationModeItem.ToOperationModeViewModel(ReleaseNotesOptions.Value.FilenamePrefix);
            // A new DisplayName adds a row and re-sorts the list. An existing one gets the version
            // instead, and a false result from AddVersion ends the handling.
            var itemFound = _operationModes.Find(x => x.DisplayName == operationModeItem.DisplayName);

            var added = true;
            if (itemFound == null)
            {
                _operationModes.Add(opMode);
                SortTable();
            }
            else
            {
                added = itemFound.AddVersion(opMode.SelectedVersion);
            }

            if (!added)
            {
                return;
            }

            // While a mode is installing, the selection is kept if it is that mode, so the user's
            // choice is not reset mid-install.
            if (_currentlyInstallingOperationMode != null)
            {
                if (_currentlyInstallingOperationMode.Item2.DisplayName.Equals(_selectedOperationMode?.DisplayName))
                {
                    return;
                }
            }
            
            // Otherwise the selection is cleared when the new item matches it by Name (only while
            // no update is pending) or by DisplayName. The parent then has to re-evaluate
            // versions.
            if (_pendingInstallationUpdate == null && opMode != null)
            {
                if (opMode.Name.Equals(_selectedOperationMode?.Name))
                {
                    OperationModeSelected(null);
                }
            }

            if (opMode.DisplayName.Equals(_selectedOperationMode?.DisplayName))
            {
                OperationModeSelected(null);
            }
            
            StateHasChanged();
        });
        
        // Runs outside InvokeAsync, so it does not wait for the queued work and may see the list
        // before this item is added.
        if (!_autoUpdateHasError && _operationModes.Any(x => x.AvailableVersions.Count > 0))
        {
            AlertService.ShowInfo(OperationModeListResource.NEW_SOFTWARE_FOUND_MESSAGE);
        }
    }

    internal void HandleOperationModeUnavailable(OperationModeItemUnavailableEvent operationModeItemUnavailable)
    {
        var operationModeItem = operationModeItemUnavailable.OperationModeItem;
        
        InvokeAsync(() =>
        {
            // Matched by DisplayName like the add path. An unknown mode is ignored.
            var selected = _operationModes.Find(operationMode => operationMode.DisplayName.Equals(operationModeItem.DisplayName));
            
            if (selected is null)
            {
                return;
            }

            Log.Debug($"OperationMode unavailable: {operationModeItemUnavailable}");
            
            selected.RemoveVersion(new Version(operationModeItem.Version), operationModeItem.FullPath);
            // Kept so that, while an install update is pending, the selection cleared below is
            // restored at the end.
            var selectedTemp = _selectedOperationMode;
            if (selected.Name.Equals(_selectedOperationMode?.Name))
            {
                OperationModeSelected(null);
            }

            Log.Debug("Version removed");
            
            // A mode left with no versions is removed from the list, unless it is the mode
            // currently installing, which stays listed.
            if (!selected.AvailableVersions.Any())
            {
                if (_currentlyInstallingOperationMode != null)
                {
                    if (_currentlyInstallingOperationMode.Item2.DisplayName.Equals(operationModeItem.DisplayName))
                    {
                        return;
                    }
                }

                Log.Debug("Operation mode has no more versions");
                _operationModes.Remove(selected);
                Log.Debug("Operation mode removed");
            }

            if (_pendingInstallationUpdate != null)
            {
                _selectedOperationMode = selectedTemp;
            }
            StateHasChanged();
        });
        
        // Like the check in the add handler, this runs without waiting for the queued removal.
        if (!_operationModes.Any(x => x.AvailableVersions.Count > 0))
        {
            AlertService.ShowInfo(SoftwareSelectionResource.IXDALIN_DOWNLOAD_AREA_MESSAGE);
        }
    }

    protected void HandlePackagesAlreadyInstalled(IEnumerable<SoftwarePackageInstalled> packages)
    {
        InvokeAsync(() =>
        {
            // The list is replaced as a whole, not merged, so packages missing from the new event
            // drop out.
            _softwarePackages = new List<SoftwarePackageInstalled>();
            MapToViewModel(packages);
        });
    }

    private void MapToViewModel(IEnumerable<SoftwarePackageInstalled> packages)
    {
        _softwarePackages = packages.ToList();
    }

    private void SortTable()
    {
        // Ascending by Order. List.Sort is not stable, so modes with equal Order may change
        // places.
        _operationModes.Sort((x, y) => x.Order.CompareTo (y.Order));
    }

    /// <summary>
    /// Immutable snapshot of one status event. Create builds it from the converted status, progress
    /// and timeout.
    /// </summary>
    private record PendingInstallationUpdate(Guid CorrelationId, string DisplayName, string Version, Operation Operation, int Progress, TimeSpan Timeout)
    {
        public static PendingInstallationUpdate Create(Guid correlationId, string displayName, string version, Operation operation, int progress, TimeSpan timeout)
        {
            return new PendingInstallationUpdate(correlationId, displayName, version, operation, progress, timeout);
        }

        /// <summary>
        /// Every error status counts, so any terminal state makes this true.
        /// </summary>
        public bool Finished => FinishedWithError || FinishedWithSuccess;

        /// <summary>
        /// Four statuses count as errors. Any other status except FINISH_SUCCESS is treated as
        /// still running.
        /// </summary>
        public bool FinishedWithError => Operation is Operation.FINISH_ERROR
            or Operation.FINISH_ERROR_METADATA
            or Operation.FINISH_ERROR_TIMEOUT_METADATA
            or Operation.FINISH_DOWNLOAD_FAILED;

        public bool FinishedWithSuccess => Operation == Operation.FINISH_SUCCESS;
    }
}
