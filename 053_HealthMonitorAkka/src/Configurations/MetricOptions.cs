namespace HealthMonitor.Akka.Configurations;

/// <summary>
/// Metric Options
/// </summary>
public class MetricOptions
{
    /// <summary>
    /// Compared case-insensitively with reading metric names when filtering.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Must be non-null; empty is allowed.
    /// </summary>
    public string Category { get; set; }
}
