/*
 * Message asking the folder actor to reload the stored folders and publish them.
 */
namespace SelreDor.UI.NetworkFolders.Features.ListNetworkFolders;
internal sealed record GetNetworkFoldersQuery(CancellationToken CancellationToken) {
}
