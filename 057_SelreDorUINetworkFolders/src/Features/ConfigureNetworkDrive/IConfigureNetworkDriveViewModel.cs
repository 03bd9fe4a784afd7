/*
 * Contract for the drive form: it exposes the path, username and password fields, button state and
 * text, loading and error text, and raises NetworkDriveConfigured and its own plain
 * PropertyChanged event rather than INotifyPropertyChanged.
 */
namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;

internal interface IConfigureNetworkDriveViewModel : IDisposable
{
    ModalHeaderViewModel ModalHeader { get; }

    bool ActionButtonDisabled { get; }

    string ActionButtonText { get; }

    Guid? NetworkDriveId { get; set; }

    string ErrorMessage { get; }

    bool Loading { get; }

    FormItemViewModel<string> Password { get; }

    FormItemViewModel<string> Path { get; }

    FormItemViewModel<string> Username { get; }

    bool RememberCredentials { get; set; }

    event EventHandler? NetworkDriveConfigured;

    event EventHandler? PropertyChanged;

    void ActionButtonCommand();

    void CancelButtonCommand();

    void ResetStatus();
}
