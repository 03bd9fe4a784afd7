namespace HealthMonitor.Akka.Configurations;

/// <summary>
/// Both intervals must be non-zero and WantedMetrics present; ValidateHealthMonitorOptions checks
/// this.
/// </summary>
public class HealthMonitorOptions
{
    /// <summary>
    /// Section name for these options.
    /// </summary>
    public static string Options = "HealthMonitor";

    /// <summary>
    /// Pooling interval to fetch data.
    /// </summary>
    public TimeSpan PoolingInterval { get; set; }

    /// <summary>
    /// Pooling interval to check if the source is available.
    /// </summary>
    public TimeSpan PingInterval { get; set; }

    /// <summary>
    /// Gets or sets the wanted metrics.
    /// </summary>
    /// <value>
    /// The wanted metrics.
    /// </value>
    public List<MetricOptions> WantedMetrics { get; set; }
}
