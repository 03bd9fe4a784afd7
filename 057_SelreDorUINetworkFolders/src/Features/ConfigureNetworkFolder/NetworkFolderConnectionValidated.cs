/*
 * Message that carries a connection validation result as an IMessage.
 */
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

internal sealed record NetworkFolderConnectionValidated(
	NetworkConnectionResult Result) : IMessage;
