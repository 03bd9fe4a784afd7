/*
 * Edit request holding the folder id, path and credentials, whether to persist after reboot, and a
 * cancellation token.
 */
using SelreDor.UI.NetworkFolders.Domain;
using SelreDor.UI.NetworkFolders.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

internal sealed record EditNetworkFolder(
	Guid Id,
	NetworkPath Path,
	NetworkCredentials Credentials,
	bool PersistAfterReboot,
	CancellationToken CancellationToken);
