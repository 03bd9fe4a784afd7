/*
 * Message records for the network drive list: a shared remap signal, a cancellable drive query,
 * the obtained drive set, and per-path connection lost or reestablished notices.
 */
namespace SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;

internal sealed record class RemapNetworkDrives
{
    private static RemapNetworkDrives? _instance;

    private RemapNetworkDrives()
    {
    }

    /// <summary>
    /// Built on first read, then the same instance is returned afterwards.
    /// </summary>
    public static RemapNetworkDrives Instance
        => _instance ?? (_instance = new());
}

internal sealed record class GetNetworkDrivesQuery(CancellationToken CancellationToken);

internal sealed record class NetworkDrivesObtained(HashSet<NetworkDriveDto> NetworkDrives) : IMessage;

public sealed record class NetworkDriveConnectionLost(string Path) : IMessage;

public sealed record class NetworkDriveConnectionReestablished(string Path) : IMessage;
