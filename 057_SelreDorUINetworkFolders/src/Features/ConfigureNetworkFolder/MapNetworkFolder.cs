/*
 * Request to map a network path with credentials under a folder Id, optionally keeping the
 * credentials for after a reboot.
 */
using SelreDor.UI.NetworkFolders.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

internal sealed record MapNetworkFolder(Guid Id, NetworkPath Path, NetworkCredentials Credentials, bool PersistAfterReboot, CancellationToken CancellationToken);
