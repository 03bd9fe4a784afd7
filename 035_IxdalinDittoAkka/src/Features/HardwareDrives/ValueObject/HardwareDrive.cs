/*
 * Init-only drive data that HardDrives keeps and copies into serialized payload entries.
 */
namespace Ixdalin.Ditto.Akka.Features.HardwareDrives.ValueObject;

internal sealed class HardwareDrive
{
    public string? Name { get; init; }

    public long SizeInGB { get; init; }

    public string? VolumeLabel { get; init; }
}
