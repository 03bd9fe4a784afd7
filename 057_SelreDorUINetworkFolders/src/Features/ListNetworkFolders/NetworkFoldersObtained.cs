/*
 * Bus message carrying the loaded set of network folders, empty after a failed query.
 */
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.DTOs;

namespace SelreDor.UI.NetworkFolders.Features.ListNetworkFolders;
internal sealed record NetworkFoldersObtained(HashSet<NetworkFolderDto> NetworkFolders) : IMessage {
}
