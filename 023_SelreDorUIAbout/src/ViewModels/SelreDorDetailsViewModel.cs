/*
 * Asks the version service once, at construction, and sets Version when the task ends. A faulted
 * or canceled task, or a null result, leaves an empty string, and PropertyChanged is raised either
 * way.
 */
using SelreDor.UI.About.Services;

namespace SelreDor.UI.About.ViewModels;

/// <summary>
/// The installed System Management version, read once.
/// </summary>
internal sealed class SelreDorDetailsViewModel : ISelreDorDetailsViewModel
{
    public SelreDorDetailsViewModel(ISelreDorVersionService versionService)
    {
        versionService.GetVersionAsync().ContinueWith(task =>
        {
            Version = task.IsCompletedSuccessfully ? task.Result ?? string.Empty : string.Empty;
            PropertyChanged?.Invoke(this, EventArgs.Empty);
        });
    }

    public string Version { get; private set; } = string.Empty;

    public event EventHandler? PropertyChanged;
}
