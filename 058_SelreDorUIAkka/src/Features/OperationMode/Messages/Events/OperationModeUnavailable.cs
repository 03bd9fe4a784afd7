using Ixdalin.Foundation;

namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Events;

/// <summary>
/// Event message indicating that validation of the associated operation mode file has failed.
/// </summary>
public sealed record OperationModeUnavailable
{
    /// <summary>
    /// Initialize a new instance of the <see cref="OperationModeUnavailable"/> record.
    /// </summary>
    /// <param name="displayName">Operation mode display name.</param>
    /// <param name="version">Operation mode version.</param>
    /// <param name="fullPath">Reference to the operation mode file.</param>
    public OperationModeUnavailable(string displayName, string version, string fullPath)
    {
        // Each of the three strings must be non-null and non-empty. They are checked in order, so
        // the first bad argument is the one reported.
        DisplayName = displayName.ThrowIfNullOrEmpty();
        Version = version.ThrowIfNullOrEmpty();
        FullPath = fullPath.ThrowIfNullOrEmpty();
    }

    /// <summary>
    /// Operation Mode System Management display name.
    /// </summary>
    public string DisplayName { get; }

    /// <summary>
    /// Operation Mode version.
    /// </summary>
    public string Version { get; }

    /// <summary>
    /// Full physical location of the operation mode.
    /// </summary>
    public string FullPath { get; }
}
