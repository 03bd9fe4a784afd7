using SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;

internal sealed record NetworkDriveStatusObtained(
    Guid Id,
    NetworkDriveStatus Status) : IMessage
{
    /// <summary>
    /// Only OK counts as connected; the other statuses read as false.
    /// </summary>
    public bool Connected => Status == NetworkDriveStatus.OK;
}
