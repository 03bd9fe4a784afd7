/*
 * Message records for drive mapping: a request with path, credentials, reboot-persistence flag and
 * token, and an Id-matched reply.
 */
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;

internal sealed record MapNetworkDrive(Guid Id, NetworkPath Path, NetworkCredentials Credentials, bool PersistAfterReboot, CancellationToken CancellationToken);

internal sealed record NetworkDriveMapped(Guid Id, NetworkConnectionResult Result) : IMessage;
