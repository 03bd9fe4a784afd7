/*
 * Bus message that signals a finished folder removal, exposed as one lazily created shared
 * instance.
 */
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkFolder;

internal sealed record NetworkFolderRemoved : IMessage
{
    private static NetworkFolderRemoved _instance;

    private NetworkFolderRemoved() { }

    public static NetworkFolderRemoved Instance => _instance ??= new NetworkFolderRemoved();
}
