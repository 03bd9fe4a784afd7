/*
 * Exposes the provider name that a message or result refers to.
 */
namespace HealthMonitor.Akka.DTO.Interface;

public interface IProviderProperty
{
    string Provider { get; }
}
