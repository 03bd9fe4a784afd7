/*
 * Exposes the provider's current ProviderState, such as DOWN.
 */
namespace HealthMonitor.Akka.DTO.Interface;

public interface IStateProperty
{
    ProviderState State { get; }
}
