namespace SelreDor.UI.NetworkSettings.Abstractions.Contracts;

using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Provides methods to rename the current host.
/// </summary>
public interface IHostNameService
{
    /// <summary>
    /// Gets the current host's name.
    /// </summary>
    [ExcludeFromCodeCoverage]
    string Name => Environment.MachineName;

    /// <summary>
    /// Attempts to change the current host's name.
    /// </summary>
    /// <param name="newName">Is the new host's name.</param>
    /// <returns><c>true</c> if the operation is successful; otherwise, <c>false</c>.</returns>
    bool TryRename(string newName);
}
