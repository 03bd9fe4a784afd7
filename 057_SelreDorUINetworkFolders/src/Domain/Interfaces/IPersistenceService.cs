/*
 * Contract that saves and loads the whole set of network folder DTOs, with no cancellation token.
 */
using SelreDor.UI.NetworkFolders.DTOs;

namespace SelreDor.UI.NetworkFolders.Domain.Interfaces;

internal interface IPersistenceService
{
    Task SaveNetworkFoldersAsync(HashSet<NetworkFolderDto> networkFolders);
    Task<HashSet<NetworkFolderDto>> GetNetworkFoldersAsync();
}
