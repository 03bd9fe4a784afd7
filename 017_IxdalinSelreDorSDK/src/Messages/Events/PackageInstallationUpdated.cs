/*
 * Event reporting status, progress and message for one package operation, tagged with requester
 * and correlation ids.
 */
using Ixdalin.SelreDor.SDK.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Events.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Events;

public record class PackageInstallationUpdated(Guid RequesterId, string CorrelationId, PackageOperation Package, InstallationStatus Status, double Progress, string Message): IEvent
{
}
