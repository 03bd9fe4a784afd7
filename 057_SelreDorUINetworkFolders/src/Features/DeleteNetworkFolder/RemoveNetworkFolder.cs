/*
 * Request to delete the stored folder with the given id.
 */
namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkFolder;

internal sealed record RemoveNetworkFolder(Guid Id, CancellationToken CancellationToken);
