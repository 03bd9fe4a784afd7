/*
 * JSON keys for the hardDrives list and for each drive's name, volume label and size in gigabytes.
 */
namespace Ixdalin.Ditto.Akka
{
    internal struct HardDrivesKeys
    {
        public const string HardDrivesKey = "hardDrives";

        public struct HardDrive
        {
            public const string Name = "name";
            public const string VolumeLabel = "volumeLabel";
            public const string SizeInGB = "sizeInGB";
        }
    }
}
