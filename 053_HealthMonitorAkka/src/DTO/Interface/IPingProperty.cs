/*
 * Exposes the time at which a provider was pinged.
 */
namespace HealthMonitor.Akka.DTO.Interface;

public interface IPingProperty
{
    DateTimeOffset Ping { get; }
}
