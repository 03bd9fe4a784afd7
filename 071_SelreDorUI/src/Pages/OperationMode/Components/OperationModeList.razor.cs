/*
 * Keeps a table of operation modes in step with a software hub connection and shows the progress
 * of a running installation. OnParametersSet first restores any pending installation from the
 * operation mode service, then subscribes the handlers to hub notifications and asks for the
 * available modes, the installation in progress and the installed packages. Hub callbacks are
 * moved onto the renderer with InvokeAsync and change the shared row list, the selection and the
 * installation state. Row radio buttons and version pickers feed selection changes back through
 * EvaluateInformationModels, which raises SelectedItemChanged and decides whether the
 * newer-version alert is shown.
 */
using Akka.Actor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using Serilog;
using SelreDor.UI.About.ViewModels;
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Akka.Features.Installation.Messages.Events;
using SelreDor.UI.Akka.Features.OperationMode.Messages.Events;
using SelreDor.UI.Akka.Features.OperationMode.Services.Contract;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.ValueObject;
using SelreDor.UI.Components;
using SelreDor.UI.Components.Tables;
using SelreDor.UI.Domain.Contract;
using SelreDor.UI.Pages.OperationMode.Components.Table;
using SelreDor.UI.Shared;
using SelreDor.UI.ViewModels;
using SelreDor.UI.ViewModels.OperationMode;
using SelreDor.UI.SignalR;
using Akka.DependencyInjection;
using SelreDor.UI.Akka.Features.OperationMode.DTOs;
using SelreDor.UI.Akka.Behaviours.SoftwarePackageManagement;
using System.Diagnostics.CodeAnalysis;
using SelreDor.UI.Akka;
using SelreDor.UI.Resources;
using SelreDor.UI.Akka.Features.Software.Messages.Commands;

namespace SelreDor.UI.Pages.OperationMode.Components;

public class OperationModeList : ComponentBase
{
    /// <summary>
    /// Rows of the table, one per DisplayName; extra versions of the same mode are merged into the
    /// existing row rather than added as new rows.
    /// </summary>
    private readonly List<OperationModeViewModel> operationModes = new List<OperationModeViewModel>();

    private bool _hubsConnected;

    /// <summary>
    /// Installed packages last reported by the hub; HandleOperationModeAvailable waits for this
    /// list before it checks dependencies.
    /// </summary>
    private List<SoftwarePackageInstalled> _softwarePackages = new List<SoftwarePackageInstalled>();

    private InstallationProgressViewModel _installationViewModel;

    /// <summary>
    /// Becomes true once the pending installation has been read, so the service is queried at most
    /// once per component instance, except in the early-return case below.
    /// </summary>
    private bool _pendingInstallationChecked = false;

    /// <summary>
    /// Drives the info alert at the end of BuildRenderTree.
    /// </summary>
    private bool afterInstallationShow;

    /// <summary>
    /// Item1 holds the name used to match the success update, Item2 the full item whose DisplayName
    /// is compared in the available and unavailable handlers.
    /// </summary>
    private Tuple<string, OperationModeItem> currentlyInstallingOperationMode;

    /// <summary>
    /// Latest installation update, rebuilt with the package name and version of the progress view
    /// model; a non-null value also tells the availability handlers that an installation has been
    /// reported.
    /// </summary>
    private InstallationUpdated pendingInstallationUpdate;

    private OperationModeViewModel selectedOperationMode;

    [Inject] 
    public IOperationModeService OperationModeService { get; set; }

    [Inject] 
    public ISoftwareProvider SoftwareProvider { get; set; }

    [Inject] 
    private IOperatingSystemDetailsViewModel OperatingSystemDetailsViewModel { get; set; }

    [Parameter]
    public EventCallback<SelectedSoftwareViewModel> SelectedItemChanged { get; set; }

    [Parameter]
    public HubConnection SoftwareHubConnection { get; set; }

    [CascadingParameter]
    public bool NoNetworkInterfaces { get; set; }

    [CascadingParameter]
    public ISoftwareSelection SoftwareSelection { get; set; }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Restores state from an installation that was started before this component was created,
        // so the progress modal can pick up where it was.
        if (!_pendingInstallationChecked && OperationModeService != null)
        {
            var pendingInstallationOperationMode = OperationModeService.GetPendingInstallOperationMode();
            
            if (pendingInstallationOperationMode != null)
            {
                if (pendingInstallationOperationMode.OperationModeItem.Name == null)
                {
                    // A pending entry without a name is dropped; returning here leaves
                    // _pendingInstallationChecked false and also skips the hub setup, so both are
                    // attempted again on the next parameter set.
                    OperationModeService.RemovePendingInstallOperationMode();
                    return;
                }
                    
                currentlyInstallingOperationMode = new Tuple<string, OperationModeItem>(pendingInstallationOperationMode.OperationModeItem.Name,
                    pendingInstallationOperationMode.OperationModeItem);
                selectedOperationMode = OperationModeConverter.ConvertTo(pendingInstallationOperationMode);
                // Only the first view model is kept; HandleInstallationUpdate reuses it rather
                // than replacing it.
                if (_installationViewModel == null)
                {
                    _installationViewModel = new InstallationProgressViewModel(
                        currentlyInstallingOperationMode.Item2.DisplayName,
                        currentlyInstallingOperationMode.Item2.Version,
                        currentlyInstallingOperationMode.Item2.DisplayTimeout);
                }
            }
            _pendingInstallationChecked = true;
        }

        // If the connection is not yet Connected, subscription is retried on later parameter sets;
        // the flag stops handlers from being registered twice.
        if (!_hubsConnected && SoftwareHubConnection?.State == HubConnectionState.Connected)
        {
            SoftwareHubConnection.On<OperationModeItem>("OnAvailableOperationModeNotified", HandleOperationModeAvailable);
            SoftwareHubConnection.On<OperationModeUnavailable>("OnUnavailableOperationModeNotification", HandleOperationModeUnavailable);
            SoftwareHubConnection.On<InstallationUpdated>("OnSofwareInstallationUpdatedNotified", HandleInstallationUpdate);
            SoftwareHubConnection.On<IEnumerable<SoftwarePackageInstalled>>("OnSoftwarePackagesNotified", HandlePackagesAlreadyInstalled);

            // The three requests are sent only after the handlers are registered.
            OperationModeService?.CollectAvailableOperationModes();
            SoftwareProvider.RequestInstallationInProgress();
            SoftwareProvider.RequestSoftwarePackages();
            _hubsConnected = true;
        }
    }

    /// <summary>
    /// Raises SelectedItemChanged only for the current selection, then decides whether to show the
    /// newer-version alert.
    /// </summary>
    private void EvaluateInformationModels(OperationModeViewModel selected)
    {
        if (selected == null)
        {
            afterInstallationShow = false;
            return;
        }
        
        // Reference comparison: a call for a row other than the selected one has no effect, so
        // changing the version picker of an unselected row does not change the selection.
        if (selectedOperationMode != selected)
        {
            return;
        }
        
        SelectedItemChanged.InvokeAsync(
            new SelectedSoftwareViewModel(
                selected.Name, 
                selected.DisplayName, 
                selected.SelectedVersion.Version.ToString(),
                selected.SelectedVersion.Timeout,
                selected.SelectedVersion.DisplayTimeout,
                selected.SelectedVersion.MetadataFileName, 
                selected.SelectedVersion.FullPath, 
                selected.SelectedVersion.License,
               selected.SelectedVersion.Packages));

        // For example, available versions 1.0 and 2.0 with 1.0 selected show the alert; with 2.0
        // selected no available version is greater, so it is hidden.
        afterInstallationShow = selected.AvailableVersions.Count > 1 &&
                                selected.AvailableVersions.Any(x => x.Version > selected.SelectedVersion.Version);
    }

    private void OperationModeSelected(OperationModeViewModel selected)
    {
        // Clearing the selection hides the alert and notifies the parent with null.
        if (selected == null)
        {
            selectedOperationMode = null;
            EvaluateInformationModels(null);
            SelectedItemChanged.InvokeAsync(null);
            return;
        }

        selectedOperationMode = selected;

        // The selection is stored even without a version, but the parent is not notified until one
        // is set.
        if (selectedOperationMode.SelectedVersion == null)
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

        // The picker sends Version.ToString() values, so the string parses back to a matching
        // version; a string that does not parse makes the Version constructor throw, and one with
        // no match makes First throw.
        operationModeViewModel.SelectedVersion =
            operationModeViewModel.AvailableVersions.First(x => x.Version.Equals(new Version(version)));

        EvaluateInformationModels(operationModeViewModel);
    }

    internal void HandleInstallationUpdate(InstallationUpdated installationUpdated)
    {
        InvokeAsync(async () =>
        {
            // Once an update with the same CorrelationId has finished, later updates for it are
            // ignored unless their status is VALIDATE.
            if (pendingInstallationUpdate != null)
            {
                if (pendingInstallationUpdate.CorrelationId.Equals(installationUpdated.CorrelationId) &&
                    pendingInstallationUpdate.Finished)
                {
                    if (!installationUpdated.Status.Equals(Akka.Contracts.Operation.VALIDATE))
                    {
                        return;
                    }
                }
            }

            // Without a view model, an update is used only when the service still holds a pending
            // installation; its display name, version and timeout label the modal.
            if (_installationViewModel == null)
            {
                var pendingOperationMode = OperationModeService.GetPendingInstallOperationMode();
                if (pendingOperationMode == null)
                {
                    return;
                }
                var operationMode = pendingOperationMode.OperationModeItem;
                pendingInstallationUpdate = new InstallationUpdated(
                        operationMode.DisplayName, 
                        operationMode.Version,
                        installationUpdated.Status,
                        installationUpdated.Progress, 
                        installationUpdated.Timeout,
                        installationUpdated.CorrelationId);

                _installationViewModel = new InstallationProgressViewModel(
                    operationMode.DisplayName, 
                    operationMode.Version,
                    operationMode.DisplayTimeout
                    );
            }
            else
            {
                // The package name and version come from the existing view model, not from the
                // incoming update.
                pendingInstallationUpdate = new InstallationUpdated(
                    _installationViewModel.PackageName,
                    _installationViewModel.SoftwareVersion,
                    installationUpdated.Status,
                    installationUpdated.Progress, 
                    installationUpdated.Timeout,
                    installationUpdated.CorrelationId);
            }

            _installationViewModel.Status = installationUpdated.Status;

            _installationViewModel.SubComponentName = installationUpdated.SubComponentDisplayName;
            
            // In the FINALIZE step with no sub-component name, the package name is shown in its
            // place.
            if (string.IsNullOrWhiteSpace(_installationViewModel.SubComponentName) 
                && installationUpdated.Status == Akka.Contracts.Operation.FINALIZE)
            {
                _installationViewModel.SubComponentName = pendingInstallationUpdate.Package.Name;
            }

            // Math.Round rounds midpoints to even, so 42.5 becomes 42 and 42.6 becomes 43.
            var intInstallationUpdateProgress = (int)Math.Round(installationUpdated.Progress);
            
            _installationViewModel.GlobalProgress = intInstallationUpdateProgress;
            
            // Download details are read only for DOWNLOAD updates.
            if (Operation.DOWNLOAD.Equals(installationUpdated.Status))
            {
                _installationViewModel.DownloadProgress = installationUpdated.DownloadDetails.SubComponentProgress;
                _installationViewModel.SubComponentSize =  installationUpdated.DownloadDetails.SubComponentSize;
            }
            
            // A successful update whose package name matches, ignoring case, ends the installation
            // in progress, which again lets the availability handlers act on that mode.
            if (installationUpdated.FinishedWithSuccess &&
                currentlyInstallingOperationMode != null &&
                currentlyInstallingOperationMode.Item1.Equals(installationUpdated.Package.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                currentlyInstallingOperationMode = null;
            }
            
            // The modal is shown again on every accepted update so it reflects the latest status.
            SoftwareSelection.ShowModal(_installationViewModel);

            StateHasChanged();
        });
    }

    internal void HandleOperationModeAvailable(OperationModeItem operationModeItem)
    {
        InvokeAsync(async () =>
        {
            // A mode with dependencies is held back, checking every 100 ms, until the installed
            // packages and the operating system version are both known; a mode without
            // dependencies skips the loop.
            while (operationModeItem.Dependencies != null && operationModeItem.Dependencies.Count != 0)
            {
                await Task.Delay(100); //ugly but needed

                if (_softwarePackages.Count.Equals(0) || string.IsNullOrEmpty(OperatingSystemDetailsViewModel.Version))
                {
                    continue;
                }

                // When this check returns true the mode is not added to the table.
                if (operationModeItem.ValidateOperativeSystem(OperatingSystemDetailsViewModel.OperativeSystem,
                        OperatingSystemDetailsViewModel.Version))
                {
                    return;
                }

                foreach (var dependency in operationModeItem.GetFilteredDependencies(OperatingSystemDetailsViewModel
                             .OperativeSystem))
                {
                    // Each dependency filtered for the current operating system must be installed,
                    // matched by component name ignoring case; a missing package drops the mode.
                    var softwarePackage =
                        _softwarePackages.Find(softwarePackage =>
                            softwarePackage.ComponentName.Equals(dependency.Key, StringComparison.OrdinalIgnoreCase));

                    if (softwarePackage == null)
                        return;
                    
                    // A package version that does not parse is not checked against the dependency
                    // rule and so does not block the mode.
                    if (Version.TryParse(softwarePackage.SoftwareVersion, out Version actual))
                    {
                        if (!dependency.Value.Validate(actual))
                        {
                            return;
                        }
                    }
                }

                // All dependencies passed, so the mode is added below.
                break;
            }

            var operationModeViewModel = OperationModeConverter.ConvertTo(operationModeItem);
            // Rows are matched by DisplayName, so two items with the same display name share one
            // row.
            var operationModeExisting =
                operationModes.Find(x => x.DisplayName == operationModeItem.DisplayName);

            var OperationModeAdded = true;

            if (operationModeExisting == null)
            {
                operationModes.Add(operationModeViewModel);
                SortTable();
            }
            else
            {
                // A false result from AddVersion stops the handler before any selection change or
                // rerender.
                OperationModeAdded = operationModeExisting.AddVersion(operationModeViewModel.SelectedVersion);
            }

            if (!OperationModeAdded)
            {
                return;
            }
            
            // While the selected mode is the one being installed, its selection is kept as it is.
            if (currentlyInstallingOperationMode != null &&
                currentlyInstallingOperationMode.Item2.DisplayName
                    .Equals(selectedOperationMode?.DisplayName))
            {
                return;
            }

            // When no installation has been reported and the new version belongs to the selected
            // mode, the selection is cleared, which hides the alert and notifies the parent with
            // null.
            if (pendingInstallationUpdate == null &&  operationModeViewModel != null)
            {
                if (operationModeViewModel.Name.Equals(selectedOperationMode?.Name))
                {
                    OperationModeSelected(null);
                }
            }

            StateHasChanged();
        });
    }

    internal void HandleOperationModeUnavailable(OperationModeUnavailable operationMode)
    {
        InvokeAsync(async () =>
        {
            // Matched by DisplayName with a case-sensitive Equals, like the row lookup in
            // HandleOperationModeAvailable.
            var existingOperationMode = operationModes.Find(x => x.DisplayName.Equals(operationMode.DisplayName));

            if (existingOperationMode != null)
            {
                Log.Information($"OperationMode unavailable: {operationMode}");
                // Both version and full path are passed so that only that copy of the version is
                // removed.
                existingOperationMode.RemoveVersion(new Version(operationMode.Version), operationMode.FullPath);
                // The selection is remembered because OperationModeSelected(null) below may clear
                // it.
                var oldOperationModeSelected = selectedOperationMode;

                if (existingOperationMode.Name.Equals(selectedOperationMode?.Name))
                {
                    OperationModeSelected(null);   
                }

                Log.Information("Version removed");

                if (!existingOperationMode.AvailableVersions.Any())
                {
                    // A mode that is still being installed keeps its empty row, and the handler
                    // returns without restoring the selection or rerendering.
                    if (currentlyInstallingOperationMode != null && currentlyInstallingOperationMode.Item2.DisplayName
                            .Equals(operationMode.DisplayName))
                    {
                        return;
                    }
                    Log.Information("Operation mode has no more versions");
                    operationModes.Remove(existingOperationMode);
                    Log.Information("Operation mode removed");
                }

                // During an installation the selection cleared above is restored, so the selection
                // that was in place before this notification survives the removal.
                if (pendingInstallationUpdate != null)
                {
                    selectedOperationMode = oldOperationModeSelected;
                }
                
                StateHasChanged();
            }
        });
    }

    protected void HandlePackagesAlreadyInstalled(IEnumerable<SoftwarePackageInstalled> packages)
    {
        InvokeAsync(async () =>
        {
            // The whole list is replaced, never merged, so packages missing from the latest
            // notification are forgotten.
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
        // Sorts ascending by Order; List.Sort is not stable, so rows with equal Order may change
        // places.
        operationModes.Sort((x, y) => x.Order.CompareTo(y.Order));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed constants so the renderer can diff elements between
        // renders.
        builder.OpenComponent<LoadableTableTemplate<OperationModeViewModel>>(0);
        builder.AddComponentParameter(1, "Id", "table-packages");
        builder.AddComponentParameter(2, "Items", operationModes);
        builder.AddComponentParameter(3, "PlaceholderRows", 5);
        builder.AddComponentParameter(4, "TableHeader", (RenderFragment)(headerBuilder =>
        {
            headerBuilder.OpenElement(5, "th");
            headerBuilder.AddContent(6, OperationModeListResource.OPERATION_MODE);
            headerBuilder.CloseElement();
            headerBuilder.AddMarkupContent(7, "\r\n\t\t<th></th>\r\n\t\t");
            headerBuilder.OpenElement(8, "th");
            headerBuilder.AddContent(9, OperationModeListResource.DESCRIPTION);
            headerBuilder.CloseElement();
            headerBuilder.AddMarkupContent(10, "\r\n        ");
            headerBuilder.OpenElement(11, "th");
            headerBuilder.AddAttribute(12, "class", "text-end");
            headerBuilder.AddContent(13, OperationModeListResource.SELECT_VERSION);
            headerBuilder.CloseElement();
        }));
        builder.AddComponentParameter(14, "RowTemplate", (RenderFragment<OperationModeViewModel>)(operationMode => rowBuilder =>
        {
            rowBuilder.OpenElement(15, "td");
            rowBuilder.AddAttribute(16, "class", "text-nowrap align-middle");
            rowBuilder.OpenElement(17, "input");
            rowBuilder.AddAttribute(18, "class", "form-check-input");
            rowBuilder.AddAttribute(19, "type", "radio");
            // All rows share one radio group name, so at most one radio is checked at a time in
            // the browser.
            rowBuilder.AddAttribute(20, "name", "checkboxOperationMode");
            rowBuilder.AddAttribute(21, "id", "checkbox" + operationMode.Name);
            // The checked state compares DisplayName, so the row stays checked after the selected
            // view model object has been replaced.
            rowBuilder.AddAttribute(22, "checked", operationMode.DisplayName.Equals(selectedOperationMode?.DisplayName));
            rowBuilder.AddAttribute(23, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => OperationModeSelected(operationMode)));
            // All radios are disabled when the cascading NoNetworkInterfaces value is true.
            rowBuilder.AddAttribute(24, "disabled", NoNetworkInterfaces);
            rowBuilder.CloseElement();
            rowBuilder.AddMarkupContent(25, "\r\n            ");
            rowBuilder.OpenElement(26, "span");
            rowBuilder.AddAttribute(27, "class", "pl-1");
            rowBuilder.AddContent(28, operationMode.DisplayName);
            rowBuilder.CloseElement();
            rowBuilder.CloseElement();
            rowBuilder.AddMarkupContent(29, "\r\n        ");
            rowBuilder.OpenElement(30, "td");
            rowBuilder.AddAttribute(31, "class", "align-middle");
            if (operationMode.Icons != null)
            {
                rowBuilder.OpenElement(32, "div");
                rowBuilder.AddAttribute(33, "class", "text-end");
                foreach (string iconName in operationMode.Icons)
                {
                    rowBuilder.OpenComponent<SelreDor.UI.Components.Icons.Icon>(34);
                    rowBuilder.AddComponentParameter(35, "IconName", iconName);
                    rowBuilder.CloseComponent();
                }
                rowBuilder.CloseElement();
            }
            rowBuilder.CloseElement();
            rowBuilder.AddMarkupContent(36, "\r\n\t\t");
            rowBuilder.OpenElement(37, "td");
            if (operationMode.Description != null)
            {
                rowBuilder.AddContent(38, operationMode.Description);
            }
            else
            {
                rowBuilder.AddMarkupContent(39, "<span>-</span>");
            }
            rowBuilder.CloseElement();
            rowBuilder.AddMarkupContent(40, "\r\n        ");
            rowBuilder.OpenElement(41, "td");
            rowBuilder.AddAttribute(42, "class", "text-end align-middle");
            // A row whose versions have all been removed, kept while it is being installed, shows
            // no picker.
            if (operationMode.AvailableVersions.Any())
            {
                rowBuilder.OpenComponent<VersionPicker>(43);
                rowBuilder.AddComponentParameter(44, "Id", "select" + operationMode.Name);
                // Option keys are version strings and values are full paths; two entries with the
                // same version string would make ToDictionary throw.
                rowBuilder.AddComponentParameter(45, "Options",
                    operationMode.GetAvailableVersions().ToDictionary(x => x.Version.ToString(), x => x.FullPath));
                rowBuilder.AddComponentParameter(46, "OnSelectionChanged",
                    EventCallback.Factory.Create<string>(this, version => OperationModeVersionSelected(operationMode, version)));
                rowBuilder.CloseComponent();
            }
            rowBuilder.CloseElement();
        }));
        builder.CloseComponent();

        // The alert names the selected mode and is shown only while the table has rows and
        // EvaluateInformationModels found a newer version.
        if (operationModes.Any() && afterInstallationShow)
        {
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "col-xl-3 col-lg-4 col-md-6 p-0");
            builder.OpenComponent<SelreDor.UI.Components.Alerts.Alert>(49);
            builder.AddComponentParameter(50, "Id", "operationModeVersionInfo");
            builder.AddComponentParameter(51, "Message",
                string.Format(OperationModeListResource.AFTER_INSTALLATION_INFO_TEMPLATE, selectedOperationMode?.DisplayName));
            builder.AddComponentParameter(52, "Icon", (string)SelreDor.UI.Components.Icon.INFO);
            builder.AddComponentParameter(53, "Style", SelreDor.UI.Components.Style.INFO);
            builder.AddComponentParameter(54, "Closable", false);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
