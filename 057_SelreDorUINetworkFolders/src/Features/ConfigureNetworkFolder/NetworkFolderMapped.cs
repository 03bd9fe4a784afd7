/*
 * Reply reporting the connection result of mapping the network folder with the given Id.
 */
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

internal sealed record NetworkFolderMapped(Guid Id, NetworkConnectionResult Result) : IMessage;
