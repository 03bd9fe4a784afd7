namespace SelreDor.UI.NetworkSettings.Abstractions.Contracts;

/// <summary>
/// Provides methods to check internet connectivity.
/// </summary>
public interface IInternetConnectionService
{
    /// <summary>
    /// Checks if there is an active internet connection by sending a test request to a well-known service.
    /// </summary>
    /// <returns><c>true</c> if there is an active internet connection; otherwise, <c>false</c>.</returns>
    Task<bool> IsConnectedAsync { get; }
}
