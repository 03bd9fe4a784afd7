using SelreDor.UI.About.ViewModels;

namespace SelreDor.UI.About.Services;

/// <summary>
/// The interface to be implemented by the service creating the URL for DIP registration based on the View Model.
/// </summary>
internal interface IUrlDipRegistration
{
    #region Methods
    /// <summary>
    /// Builds the registration link from the device details in the view model.
    /// </summary>
    string Create(IDivarIPDetailsViewModel viewModel);
    #endregion
}
