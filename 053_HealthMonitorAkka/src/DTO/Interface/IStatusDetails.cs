/*
 * Adds per-metric reading details, keyed by string, to the state element.
 */
namespace HealthMonitor.Akka.DTO.Interface;

public interface IStatusDetails : IStateElement
{
    IReadOnlyDictionary<string, IMetricReadingDetails> Metrics { get; }
}
