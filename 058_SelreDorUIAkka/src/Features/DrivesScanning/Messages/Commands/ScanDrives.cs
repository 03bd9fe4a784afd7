/*
 * Message record with no data that asks for the drives to be scanned.
 */
namespace SelreDor.UI.Akka.Features.DrivesScanning.Messages.Commands
{
    public sealed record ScanDrives;
}
