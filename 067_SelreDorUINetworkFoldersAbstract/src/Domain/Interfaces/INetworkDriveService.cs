using System.Threading;
using System.Threading.Tasks;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;

/// <summary>
/// Arguments arrive as value objects, so implementations always receive a non-blank path, a
/// single-character letter and non-blank credentials. The overload used is picked by argument type,
/// DriveLetter or NetworkPath.
/// </summary>
public interface INetworkDriveService
{
    /// <summary>Removes a network drive mapping by its drive letter.</summary>
    /// <param name="driveLetter">Local drive letter of the mapping to remove.</param>
    /// <param name="cancellationToken">Cancellation token for the asynchronous operation.</param>
    Task RemoveAsync(DriveLetter driveLetter, CancellationToken cancellationToken);

    /// <summary>Removes the network drive mapping for the specified network path.</summary>
    /// <param name="networkPath">UNC path whose mapping should be removed.</param>
    /// <param name="cancellationToken">Cancellation token for the asynchronous operation.</param>
    Task RemoveAsync(NetworkPath networkPath, CancellationToken cancellationToken);

    /// <summary>Gets the status of the network mapping for the specified drive letter.</summary>
    /// <param name="driveLetter">Local drive letter to check.</param>
    /// <param name="cancellationToken">Cancellation token for the asynchronous operation.</param>
    Task<NetworkDriveStatus> GetStatusAsync(DriveLetter driveLetter, CancellationToken cancellationToken);

    /// <summary>Tests whether a UNC path is reachable using the supplied credentials, without
    /// assigning a drive letter.</summary>
    /// <param name="path">UNC network share path to test.</param>
    /// <param name="credentials">Username and password for the share authentication.</param>
    /// <param name="cancellationToken">Cancellation token for the asynchronous operation.</param>
    Task<(bool Result, int? ErrorCode)> TryConnectAsync(
        NetworkPath path,
        NetworkCredentials credentials,
        CancellationToken cancellationToken);

    /// <summary>Attempts to map a UNC path to a local drive letter using the supplied credentials.</summary>
    /// <param name="driveLetter">Local drive letter to assign.</param>
    /// <param name="path">UNC network share path to connect to.</param>
    /// <param name="credentials">Username and password for the share authentication.</param>
    /// <param name="cancellationToken">Cancellation token for the asynchronous operation.</param>
    Task<(bool Result, int? ErrorCode)> TryConnectAsync(
        DriveLetter driveLetter,
        NetworkPath path,
        NetworkCredentials credentials,
        CancellationToken cancellationToken);
}

/// <summary>
/// The default value is OK (0), so an unassigned status field reads as OK.
/// </summary>
public enum NetworkDriveStatus
{
    OK,
    DOWN,
    NOT_MAPPED,
    UNKNOWN
}
