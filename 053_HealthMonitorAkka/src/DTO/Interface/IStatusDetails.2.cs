/*
 * Combines ping time and state with read-only metric readings keyed by name.
 */
namespace HealthMonitor.Akka.DTO.Interface
{
    public interface IStatusDetails : IStateElement, IPingProperty, IStateProperty
    {
        IReadOnlyDictionary<string, IMetricReadingDetails> Metrics { get; }
    }
}
