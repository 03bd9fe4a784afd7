/*
 * Windows platform drive inventory: a string-keyed dictionary of drives, each with a name, a size
 * in gigabytes and a volume label.
 */
using System.Collections.Generic;

namespace Ixdalin.WindowsPlatform.Akka.DTO.Interface;

public interface IHardwareDrivesDetails
{
    IReadOnlyDictionary<string, IHardwareDriveDetails> HardwareDrives { get; }
}

public interface IHardwareDriveDetails
{
    string Name { get; }

    long SizeInGB { get; }

    string VolumeLabel { get; }
}
