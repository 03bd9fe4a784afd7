/*
 * Event record that carries drives reported as lost, as IDriveInfo abstractions.
 */
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Features.DrivesScanning.Messages.Events
{
    public sealed record DrivesLost(IEnumerable<IDriveInfo> Drives);
}
