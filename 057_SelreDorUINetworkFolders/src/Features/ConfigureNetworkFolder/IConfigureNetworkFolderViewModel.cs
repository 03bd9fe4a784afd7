/*
 * Contract for a modal form view model that edits a network folder's path, username and password.
 * It exposes loading, error and action-button state, takes an optional drive id, and raises events
 * when properties change and when a folder is configured.
 */
namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

internal interface IConfigureNetworkFolderViewModel : IDisposable
{
    event EventHandler NetworkFolderConfigured;
    event EventHandler PropertyChanged;

    bool ActionButtonDisabled { get; }
    string ActionButtonText { get; }
    ModalHeaderViewModel ModalHeader { get; }
    Guid? NetworkDriveId { get; set; }
    string ErrorMessage { get; }
    bool Loading { get; }
    FormItemViewModel<string> Path { get; }
    FormItemViewModel<string> Username { get; }
    FormItemViewModel<string> Password { get; }
    bool RememberCredentials { get; set; }

    void ActionButtonCommand();
    void CancelButtonCommand();
    void ResetStatus();
}
