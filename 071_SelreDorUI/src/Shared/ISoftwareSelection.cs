/*
 * Declares software selection actions: showing an installation progress modal, showing release
 * notes, and downloading packages for a configuration, ending with the auto-updater's finish
 * event.
 */
using SelreDor.UI.Akka.Features.AutoUpdate.Actors;
using SelreDor.UI.ViewModels;

namespace SelreDor.UI.Shared;

public interface ISoftwareSelection
{
    void ShowModal(InstallationProgressViewModel viewModel);
    void ShowReleaseNotes(string path);
    Task<AutoUpdater.FinishEvent> DownloadPackagesAsync(string configuration);
}


/// <summary>
/// Lists the kinds of software selection.
/// </summary>
public enum SoftwareSelectionType
{
    OperationMode,
    SoftwarePackages,
    SystemManagerUpdate
}
