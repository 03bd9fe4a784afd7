/*
 * Internal view-model contract that exposes a version string and a PropertyChanged event.
 */
namespace SelreDor.UI.About.ViewModels;

internal interface ISelreDorDetailsViewModel
{
    #region Properties
    string Version { get; }
    #endregion

    #region Events
    event EventHandler? PropertyChanged;
    #endregion
}
