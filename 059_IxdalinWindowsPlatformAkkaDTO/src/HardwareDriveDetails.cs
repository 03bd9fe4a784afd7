/*
 * Immutable record describing one drive: a name, a whole-number size and a volume label, each
 * stored exactly as passed in.
 */
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

namespace Ixdalin.WindowsPlatform.Akka.DTO;

public record HardwareDriveDetails : IHardwareDriveDetails
{
    public HardwareDriveDetails(string name, long sizeInGB, string volumeLabel)
    {
        Name = name;
        SizeInGB = sizeInGB;
        VolumeLabel = volumeLabel;
    }

    public string Name { get; }

    public long SizeInGB { get; }

    public string VolumeLabel { get; }
}
