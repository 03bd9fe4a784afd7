/*
 * Checks bound BelraRoOptions and collects every problem into one message rather than stopping at
 * the first. It returns Fail with all collected lines, or Success when none were added.
 */
using System.Text;
using Microsoft.Extensions.Options;

namespace Ixdalin.BelraRo.Akka.Configurations;

public class ValidateBelraRoOptions : IValidateOptions<BelraRoOptions>
{
    public ValidateOptionsResult Validate(string? name, BelraRoOptions options)
    {
        var failure = new StringBuilder();

        if (options == null)
        {
            failure.AppendLine($"Argument {nameof(options)} is missing");
            // A null options object returns at once, because every later check would dereference
            // it.
            return ValidateOptionsResult.Fail(failure.ToString());
        }

        // TimeSpan.Compare returns 1 when the first value is larger, so a Minimum of 20s against a
        // Maximum of 10s adds a failure line.
        if (options.StartUpDelay == null)
        {
            failure.AppendLine($"Argument {nameof(options)} is missing");
        }
        else if (TimeSpan.Compare(options.StartUpDelay.Minimum, options.StartUpDelay.Maximum) >= 1)
        {
            failure.AppendLine($"Argument {nameof(options.StartUpDelay.Minimum)} cannot be higher or equal to {nameof(options.StartUpDelay.Maximum)}");
        }

        // Only presence is checked here; the InitialDelay and Interval values are not
        // range-checked.
        if (options.RequestRetry == null)
        {
            failure.AppendLine($"Argument {nameof(options)} is missing");
        }

        if (options.WantedMetrics == null)
        {
            failure.AppendLine($"Argument {nameof(options.WantedMetrics)} is missing.");
        }
        else
        {
            // Each metric is checked on its own, so two bad metrics add at least two lines to the
            // message.
            options.WantedMetrics.ForEach(
                metric =>
                {
                    if (String.IsNullOrWhiteSpace(metric.Name))
                    {
                        failure.AppendLine(
                            $"Argument {nameof(options.WantedMetrics)} is missing, empty or only whitespaces");
                    }

                    // Category is only tested for null, so an empty or blank category passes where
                    // an empty Name would fail.
                    if (metric.Category == null)
                    {
                        failure.AppendLine($"Argument {nameof(options.WantedMetrics)} is missing");
                    }
                }
            );
        }

        // Any appended line, from any check above, makes the whole result a failure.
        return failure.Length > 0
            ? ValidateOptionsResult.Fail(failure.ToString())
            : ValidateOptionsResult.Success;
    }
}
