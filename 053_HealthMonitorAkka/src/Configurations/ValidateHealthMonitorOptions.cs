/*
 * Checks HealthMonitorOptions and collects every problem into one message instead of stopping at
 * the first. It fails if any line was added and succeeds otherwise.
 */
using Microsoft.Extensions.Options;
#pragma warning disable CS8601 // Possible null reference assignment.

namespace HealthMonitor.Akka.Configurations;

public class ValidateHealthMonitorOptions : IValidateOptions<HealthMonitorOptions>
{
    public ValidateOptionsResult Validate(string name, HealthMonitorOptions options)
    {
        var failure = new System.Text.StringBuilder();

        // Only a value of exactly zero is rejected, so a negative interval passes.
        if (options.PingInterval.Equals(TimeSpan.Zero))
        {
            failure.AppendLine("Argument PingInterval cannot be zero.");
        }

        if (options.PoolingInterval.Equals(TimeSpan.Zero))
        {
            failure.AppendLine("Argument PoolingInterval cannot be zero.");
        }

        if (options.WantedMetrics is null)
        {
            failure.AppendLine("Argument WantedMetrics is missing.");
        }
        else
        {
            // Each wanted metric is checked on its own, so two bad entries add two lines.
            options.WantedMetrics.ForEach(metric =>
                {
                    if (string.IsNullOrWhiteSpace(metric.Name))
                    {
                        failure.AppendLine("Argument WantedMetrics is missing, empty or only whitespaces");
                    }

                    // A category may be empty or whitespace, since only null fails this check.
                    if (metric.Category is null)
                    {
                        failure.AppendLine("Argument WantedMetrics is missing");
                    }
                });
        }

        if (failure.Length > 0)
        {
            return ValidateOptionsResult.Fail(failure.ToString());
        }

        return ValidateOptionsResult.Success;
    }
}
