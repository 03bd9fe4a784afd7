namespace SelreDor.UI.About.ViewModels;

/// <summary>
/// The view model which can be used by the view of the Operating System Details.
/// </summary>
public interface IOperatingSystemDetailsViewModel : IDisposable
{
    #region Properties
    /// <summary>
    /// A sequence rather than a single string, so several names can be shown.
    /// </summary>
    IEnumerable<string> OperativeSystem { get; }
    string Edition { get; }
    string Version { get; }
    string BuildNumber { get; }
    /// <summary>
    /// Already a string, so the view shows it without formatting a date.
    /// </summary>
    string InstallDate { get; }
    #endregion

    #region Events
    event EventHandler? PropertyChanged;
    #endregion
}
