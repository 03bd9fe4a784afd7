/*
 * Message carrying new values for the drive with this Id; Credentials may be null and the token
 * allows cancellation.
 */
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;

internal sealed record EditNetworkDrive(
    Guid Id,
    NetworkPath Path,
    NetworkCredentials? Credentials,
    bool PersistAfterReboot,
    CancellationToken CancellationToken
);
