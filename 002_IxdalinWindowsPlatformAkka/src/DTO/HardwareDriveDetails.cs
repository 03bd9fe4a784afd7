/*
 * Describes a drive by its name, its volume label and a size held as a long.
 */
namespace Ixdalin.WindowsPlatform.Akka.DTO
{
    public record HardwareDriveDetails(string Name, long SizeInGB, string VolumeLabel);
    
}
