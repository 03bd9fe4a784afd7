/*
 * Request to test a connection. Unlike EditNetworkFolder, it has no folder id or
 * persist-after-reboot flag.
 */
using SelreDor.UI.NetworkFolders.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

internal sealed record ValidateNetworkFolderConnection(
	NetworkPath Path,
	NetworkCredentials Credentials,
	CancellationToken CancellationToken);
