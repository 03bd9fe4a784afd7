namespace SelreDor.UI.About.Services;

/// <summary>
/// The interface of the service providing the names of the operating system.
/// </summary>
public interface IOperativeSystemService
{
    #region Properties
    /// <summary>
    /// An array, so the operating system may carry several names.
    /// </summary>
    string[] Names { get; }
    #endregion
}
