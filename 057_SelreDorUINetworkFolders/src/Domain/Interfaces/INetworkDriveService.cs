/*
 * Contract for checking, removing and connecting network drives, with each target addressed either
 * by drive letter or by network path.
 */
using SelreDor.UI.NetworkFolders.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Domain.Interfaces;

internal interface INetworkDriveService
{
    Task<NetworkFolderStatus> GetStatusAsync(
        DriveLetter driveLetter,
        CancellationToken cancellationToken);

    Task RemoveAsync(
        DriveLetter driveLetter,
        CancellationToken cancellationToken);

    Task RemoveAsync(
        NetworkPath networkPath,
        CancellationToken cancellationToken);

    /// <summary>
    /// Reports the outcome as a success flag plus a nullable system error code; this overload
    /// connects a path without any drive letter.
    /// </summary>
    Task<(bool success, int? systemErrorCode)> TryConnectAsync(
        NetworkPath path,
        NetworkCredentials credentials,
        CancellationToken cancellationToken);

    Task<(bool success, int? systemErrorCode)> TryConnectAsync(
        DriveLetter driveLetter,
        NetworkPath path,
        NetworkCredentials credentials,
        CancellationToken cancellationToken);
}
