/*
 * Reply that drive unmapping has finished, kept as one lazily created shared instance.
 */
namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkFolder;

internal sealed record NetworkFoldersUnmapped
{
    private static NetworkFoldersUnmapped _instance;
    
    private NetworkFoldersUnmapped() { }

    public static NetworkFoldersUnmapped Instance => _instance ??= new NetworkFoldersUnmapped();
}
