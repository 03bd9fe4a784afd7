/*
 * Immutable record of one drive's name, SizeInGB and volume label.
 */
namespace Ixdalin.Ditto.Akka.Features.HardwareDrives.DTOs;

public record HardwareDriveDetails(string Name, long SizeInGB, string VolumeLabel);
