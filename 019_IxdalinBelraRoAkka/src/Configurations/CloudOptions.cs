/*
 * Settings bound from the configuration section named by Options and checked by
 * ValidateBelraRoOptions: a start-up delay range, retry delay and interval, and wanted metrics as
 * name and category pairs.
 */
namespace Ixdalin.BelraRo.Akka.Configurations;

public class BelraRoOptions
{
    public const string Options = "BelraRo";

    public required StartUpDelayOptions StartUpDelay { get; set; }

    public required RequestRetryOptions RequestRetry { get; set; }

    public required List<MetricOptions> WantedMetrics { get; set; }
}

public class StartUpDelayOptions
{
    public TimeSpan Minimum { get; set; }

    public TimeSpan Maximum { get; set; }
}

public class RequestRetryOptions
{
    public TimeSpan InitialDelay { get; set; }

    public TimeSpan Interval { get; set; }
}

public class MetricOptions
{
    public required string Name { get; set; }

    public required string Category { get; set; }
}
