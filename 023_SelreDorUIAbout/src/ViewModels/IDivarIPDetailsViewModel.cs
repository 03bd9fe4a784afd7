namespace SelreDor.UI.About.ViewModels;

/// <summary>
/// The interface to be implemented by View Models providing details about the DIVAR IP.
/// </summary>
public interface IDivarIPDetailsViewModel : IDisposable
{
    #region Properties
    string CommercialTypeNumber { get; }
    string ComputerName { get; }
    string FamilyName { get; }
    string Icon { get; }
    string SerialNumber { get; }
    #endregion
    #region Events
    /// <summary>
    /// Tells the view to re-read these properties, which also feed the registration link.
    /// </summary>
    event EventHandler? PropertyChanged;
    #endregion
}
