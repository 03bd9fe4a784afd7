/*
 * Code-behind for a Blazor screen used in three modes (operation mode, software packages, system
 * manager update) that lets the user pick software, confirm its license and start installing. On
 * initialization it subscribes to bus events about network drives and active network interfaces,
 * and it unsubscribes from the same events on dispose. An install click runs a chain of guards and
 * then either finishes, shows a warning, or stores a license confirmation view model.
 * ModalAnswered takes the user's answer and sends the install command to the operation mode
 * service or the software provider. Alerts are shown and hidden through AlertService by their
 * message text.
 */
using Microsoft.AspNetCore.Components;
using SelreDor.UI.Akka.Features.AutoUpdate.Actors;
using SelreDor.UI.Akka.Features.AutoUpdate.Services.Interfaces;
using SelreDor.UI.Akka.Features.Installation.Actors;
using SelreDor.UI.Akka.Features.NetworkInterfaces.Messages.Events;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using SelreDor.UI.Akka.Services;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.Components.Buttons;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.Components.Modals;
using SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;
using SelreDor.UI.Resources;
using SelreDor.UI.ViewModels;
using System.Web;

namespace SelreDor.UI.Shared;

public partial class SoftwareSelection : ComponentBase, ISoftwareSelection, IDisposable
{
    /// <summary>
    /// Starts true, so install clicks are ignored until an ActiveNetworkInterfacesFound event
    /// reports a nonzero count.
    /// </summary>
    private bool _noNetworkInterfaces = true;
    private bool _isInstalling = false;

    [Inject] private IComponentBus Bus { get; set; } = null!;
    [Inject] private IOperationModeService OperationModeService { get; set; } = null!;
    [Inject] private ISoftwareProvider SoftwarePackageService { get; set; } = null!;
    [Inject] private ModalService ModalService { get; set; } = null!;
    [Inject] private IAlertService AlertService { get; set; } = null!;
    [Inject] private IAutoUpdateService AutoUpdateService { get; set; } = null!;

    [Parameter, EditorRequired]
    public RenderFragment EventNotifier { get; set; } = null!;

    [Parameter, EditorRequired]
    public RenderFragment SoftwareList { get; set; } = null!;

    [Parameter, EditorRequired]
    public SoftwareSelectionType Type { get; set; }

    [Parameter, EditorRequired]
    public bool EventNotificationVisible { get; set; }

    [Parameter] public bool AvailableSelreDorNewVersions { get; set; } = false;

    [Parameter] public EventCallback InstallationFinished { get; set; }

    [CascadingParameter(Name = "NetworkStatus")]
    public RenderFragment NetworkStatus { get; set; } = null!;

    [Parameter, EditorRequired]
    public bool IsInstalling
    {
        get { return _isInstalling; }
        set
        {
            _isInstalling = value;

            // When installation ends, this hides the in-progress warning that OnInstallClicked
            // shows under the same resource text.
            if (!_isInstalling)
            {
                AlertService.Hide(SoftwareSelectionResource.DESCRIPTION_SOFTWARE_PACKAGES);
            }
        }
    }

    private SelectedSoftwareViewModel? _selectedSoftware;

    [Parameter, EditorRequired]
    public SelectedSoftwareViewModel? SelectedSoftware
    {
        get => _selectedSoftware;
        set
        {
            // Only a changed value triggers alert updates, so reassigning an equal selection does
            // nothing.
            if (value != _selectedSoftware)
            { 
                _selectedSoftware = value;

                if (value != null)
                {
                    // In operation mode, a selection shows the factory reset warning and returns
                    // early, so the select-package warning is not hidden in that mode.
                    if (SoftwareSelectionType.OperationMode.Equals(Type))
                    {
                        AlertService.ShowWarning(SoftwareSelectionResource.FULL_FACTORY_RESET_MESSAGE);
                        return;
                    }

                    AlertService.Hide(SoftwareSelectionResource.SELECT_SOFTWARE_PACKAGE);
                    
                    return;
                }

                // Clearing the selection also drops any pending license confirmation.
                _licenseModalViewModel = null;

                if (SoftwareSelectionType.OperationMode.Equals(Type))
                {
                    AlertService.Hide(SoftwareSelectionResource.FULL_FACTORY_RESET_MESSAGE);
                }
            }
        }
    }

    private ConfirmationLicenseViewModel? _licenseModalViewModel;
    private InstallationProgressViewModel? _installationViewModel;
    /// <summary>
    /// Recomputed from Type on every read, and the default arm covers SystemManagerUpdate and any
    /// other value.
    /// </summary>
    private string _title => Type switch
    {
        SoftwareSelectionType.OperationMode => SoftwareSelectionResource.TITLE_OPERATION_MODE,
        SoftwareSelectionType.SoftwarePackages => SoftwareSelectionResource.TITLE_SOFTWARE_PACKAGES,
        _ => SoftwareSelectionResource.TITLE_SYSTEM_MANAGER_UPDATE,
    };
    private string _description => Type switch
    {
        SoftwareSelectionType.OperationMode => SoftwareSelectionResource.DESCRIPTION_OPERATION_MODE,
        SoftwareSelectionType.SoftwarePackages => SoftwareSelectionResource.DESCRIPTION_SOFTWARE_PACKAGES,
        _ => SoftwareSelectionResource.DESCRIPTION_SYSTEM_MANAGER_UPDATE
    };
    /// <summary>
    /// When SystemManagerUpdate has no new versions, the button falls through to NEXT_BUTTON, which
    /// matches the branch in OnInstallClicked that finishes without installing.
    /// </summary>
    private string _primaryButtonText => Type switch
    {
        SoftwareSelectionType.OperationMode => SoftwareSelectionResource.INSTALL_BUTTON_OPERATION_MODE,
        SoftwareSelectionType.SoftwarePackages => SoftwareSelectionResource.INSTALL_BUTTON_SOFTWARE_PACKAGES,
        SoftwareSelectionType.SystemManagerUpdate when AvailableSelreDorNewVersions => SoftwareSelectionResource.INSTALL_BUTTON_SYSTEM_MANAGER_UPDATE,
        _ => SoftwareSelectionResource.NEXT_BUTTON
    };
    /// <summary>
    /// Types other than SystemManagerUpdate get an empty secondary button text.
    /// </summary>
    private string _secondaryButtonText => Type switch
    {
        SoftwareSelectionType.SystemManagerUpdate => SoftwareSelectionResource.CONTINUE_WITHOUT_UPDATE,
        _ => string.Empty
    };

    protected override void OnInitialized()
    {
        // Each subscription is paired with an Unsubscribe in Dispose(bool), and the Handle
        // overload is picked by message type.
        Bus.Subscribe<NetworkDriveConnectionLost>(Handle);
        Bus.Subscribe<NetworkDriveConnectionReestablished>(Handle);
        Bus.Subscribe<ActiveNetworkInterfacesFound>(Handle);
    }

    /// <summary>
    /// InvokeAsync runs the re-render on the renderer's synchronization context, so this can be
    /// called from outside the UI thread.
    /// </summary>
    public void ShowModal(InstallationProgressViewModel viewModel)
    {
        _installationViewModel = viewModel;
        InvokeAsync(StateHasChanged);
    }

    public void ShowReleaseNotes(string path)
    {
        // The modal task is not awaited. The content renders a PdfViewer with sequence numbers 0
        // and 1 and passes the path as ReleaseNotesPath.
        ModalService.ShowAsync(new ShowModalArgs
        {
            HeaderTitle = PackagesListResource.RELEASE_NOTES,
            AcceptButton = string.Empty,
            Content = builder =>
            {
                builder.OpenComponent<PdfViewer>(0);
                builder.AddComponentParameter(1, "ReleaseNotesPath", path);
                builder.CloseComponent();
            },
            Id = "release-notes-modal"
        });
    }

    private void ModalAnswered(bool answer)
    {
        // Cleared before checking the answer, so both accept and cancel close the license
        // confirmation, and only acceptance installs.
        _licenseModalViewModel = null;

        if (!answer)
            return;

        if (SoftwareSelectionType.OperationMode.Equals(Type))
        {
            // This relies on SelectedSoftware, which was non-null when OnInstallClicked created
            // the license view model. Clearing the selection would also have cleared that view
            // model.
            OperationModeService.InstallOperationMode(SelectedSoftware.ToOperationModeItem().ToInstallOperationModeCommand());
        }
        else
        {
            SoftwarePackageService.InstallSoftwarePackage<InstallerActor.InstallSoftwarePackageCommand>(SelectedSoftware.ToInstallSoftwarePackage());
        }

        // Set through the property, so later install clicks show the in-progress warning instead
        // of starting again.
        IsInstalling = true;
    }

    void Handle(NetworkDriveConnectionLost message)
    {
        AlertService.ShowWarning(string.Format(SoftwareSelectionResource.NETWORK_DRIVE_CONNECTION_LOST_TEMPLATE, message.Path));
    }

    void Handle(NetworkDriveConnectionReestablished message)
    {
        // Rebuilds exactly the text the lost handler showed, because alerts are hidden by matching
        // message text. The same Path gives identical strings.
        string networkDriveConnectionLostMessage = string.Format(SoftwareSelectionResource.NETWORK_DRIVE_CONNECTION_LOST_TEMPLATE, message.Path);

        AlertService.Hide(networkDriveConnectionLostMessage);
    }

    private void Handle(ActiveNetworkInterfacesFound message)
    {
        // A count of 0 gives true and blocks installs, and a count of 2 gives false and enables
        // them.
        _noNetworkInterfaces = message.NumberActiveNetworkInterfaces.Equals(0);

        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The guards run in order: no network interfaces (ignored silently), already installing
    /// (warning), an update with no new versions (finish), no selection (warning), and otherwise
    /// the license confirmation.
    /// </summary>
    private void OnInstallClicked()
    {
        if (_noNetworkInterfaces)
        {
            return;
        }
        
        if (IsInstalling)
        {
            AlertService.ShowWarning(SoftwareSelectionResource.DESCRIPTION_SOFTWARE_PACKAGES);
            return;
        }

        if (SoftwareSelectionType.SystemManagerUpdate.Equals(Type) && !AvailableSelreDorNewVersions)
        {
            // In update mode with nothing new, the screen finishes without needing a selection,
            // and the callback is not awaited.
            InstallationFinished.InvokeAsync();
            return;
        }

        if (SelectedSoftware == null)
        {
            // A type not listed here produces an empty warning text.
            string warningMessage = Type switch
            {
                SoftwareSelectionType.OperationMode => SoftwareSelectionResource.SELECT_OPERATION_MODE,
                SoftwareSelectionType.SoftwarePackages or
                SoftwareSelectionType.SystemManagerUpdate => SoftwareSelectionResource.SELECT_SOFTWARE_PACKAGE,
                _ => string.Empty
            };

            AlertService.ShowWarning(warningMessage);
        }
        else
        {
            // Only storing this view model starts the confirmation, and the install itself waits
            // for ModalAnswered.
            _licenseModalViewModel = SelectedSoftware.ToConfirmationLicenseViewModel();
        }

        InvokeAsync(StateHasChanged);
    }

    private async Task OpenConfirmationModal()
    {
        // Asks the user to confirm skipping the update, and InstallationFinished is raised only
        // when they accept.
        bool result = await ModalService.ShowAsync(new ShowModalArgs()
        {
            HeaderTitle = SoftwareSelectionResource.MODAL_SKIP_UPDATE_HEADER_TITLE,
            BodyTitle = SoftwareSelectionResource.MODAL_SKIP_UPDATE_BODY_TITLE,
            BodyContent = SoftwareSelectionResource.MODAL_SKIP_UPDATE_BODY_CONTENT,
            AcceptButton = SoftwareSelectionResource.MODAL_SKIP_UPDATE_ACCEPT_BUTTON,
            CancelButton = SoftwareSelectionResource.MODAL_SKIP_UPDATE_CANCEL_BUTTON,
        });

        if (!result)
        {
            return;
        }

        await InstallationFinished.InvokeAsync();
    }

    protected virtual void Dispose(bool disposing)
    {
        // When disposing is false, the method returns without unsubscribing.
        if (!disposing)
            return;

        Bus.Unsubscribe<NetworkDriveConnectionLost>(Handle);
        Bus.Unsubscribe<NetworkDriveConnectionReestablished>(Handle);
        Bus.Unsubscribe<ActiveNetworkInterfacesFound>(Handle);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Passes the configuration straight to the auto-update service and returns its FinishEvent
    /// task.
    /// </summary>
    public Task<AutoUpdater.FinishEvent> DownloadPackagesAsync(string configuration)
        => AutoUpdateService.GetLatestVersionsAsync(configuration);
}
