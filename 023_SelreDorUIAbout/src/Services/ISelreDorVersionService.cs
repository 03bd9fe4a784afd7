namespace SelreDor.UI.About.Services;

/// <summary>
/// The interface of the service providing the version of the SelreDor.
/// </summary>
public interface ISelreDorVersionService
{
    #region Methods
    /// <summary>
    /// Asynchronous; the version arrives as a string ready for display.
    /// </summary>
    Task<string> GetVersionAsync();
    #endregion
}
