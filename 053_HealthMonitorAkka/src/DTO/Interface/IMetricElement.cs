/*
 * Describes a metric by its name, unit and category.
 */
namespace HealthMonitor.Akka.DTO.Interface
{
    public interface IMetricElement
    {
        string Name { get; }
        string Unit { get; }
        string Category { get; }
    }
}
