using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO;

/// <summary>
/// DTO for hardware drive details implementing the IHardwareDriveDetails interface.
/// </summary>
public record HardwareDriveDetails : IHardwareDriveDetails
{
    /// <summary>
    /// Size is kept as given in whole gigabytes; zero or negative values are not rejected.
    /// </summary>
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
