/*
 * Holds one sensor reading, with its id, value and rating all kept as strings.
 */
namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.DTOs;

public record SensorReadingDetails(string SensorId, string Value, string Rating);
