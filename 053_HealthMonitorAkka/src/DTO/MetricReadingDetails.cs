/*
 * Holds one metric reading: the metric description, its value text and its rating. The shorter
 * constructors fill a missing category and rating with empty strings.
 */
using HealthMonitor.Akka.DTO.Interface;

namespace HealthMonitor.Akka.DTO;

public record MetricReadingDetails(IMetricElement Metric, string Value, string Rating) : IMetricReadingDetails
{
    public MetricReadingDetails(string name, string unit, string category, string value, string rating)
        : this(new MetricElement(name, unit, category), value, rating)
    {
        Metric = new MetricElement(name, unit, category);
        Value = value;
        Rating = rating;
    }

    /// <summary>
    /// For example, ("cpu", "%", "42", "ok") builds a reading with an empty category.
    /// </summary>
    public MetricReadingDetails(string name, string unit, string value, string rating)
        : this(name, unit, string.Empty, value, rating)
    {
    }

    public MetricReadingDetails(string name, string unit, string value)
        : this(name, unit, string.Empty, value, string.Empty)
    {
    }
}
