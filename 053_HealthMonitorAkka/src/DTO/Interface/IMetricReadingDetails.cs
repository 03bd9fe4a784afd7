/*
 * A single metric reading with its value and rating.
 */
namespace HealthMonitor.Akka.DTO.Interface
{
    public interface IMetricReadingDetails
    {
        IMetricElement Metric { get; }
        string Value { get; }
        string Rating { get; }
    }
}
