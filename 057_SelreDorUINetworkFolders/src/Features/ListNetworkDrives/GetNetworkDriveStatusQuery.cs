/*
 * Asks for one stored drive's status by id, with cancellation.
 */
namespace SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;

internal sealed record GetNetworkDriveStatusQuery(
    Guid Id, CancellationToken CancellationToken);
