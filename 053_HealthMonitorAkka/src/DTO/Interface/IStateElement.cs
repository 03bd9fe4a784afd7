/*
 * Combines the state and ping properties into one element contract.
 */
namespace HealthMonitor.Akka.DTO.Interface;

public interface IStateElement : IStateProperty, IPingProperty
{
}
