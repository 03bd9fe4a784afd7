/*
 * Event record that carries drives reported as found, as IDriveInfo abstractions.
 */
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Features.DrivesScanning.Messages.Events
{
    public sealed record DrivesFound(IEnumerable<IDriveInfo> Drives);
}
