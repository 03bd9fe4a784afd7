/*
 * Bus messages announcing that a tracked network folder path lost or regained its connection.
 */
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.NetworkFolders.Features.ListNetworkFolders;
public sealed record NetworkFolderConnectionLost(string Path) : IMessage;

public sealed record NetworkFolderConnectionReestablished(string Path) : IMessage;
