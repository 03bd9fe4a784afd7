/*
 * Describes one sensor's setup: its id, unit, update interval and category.
 */
namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.DTOs;

public record SensorConfigurationDetails(string SensorId, string Unit, int UpdateInterval, string Category);
