/*
 * Rejects CloudConnectorOptions when either timing is exactly zero. Each failure is added as its
 * own line, so if both values are zero, the single failure result reports both.
 */
using Microsoft.Extensions.Options;
using System.Text;

namespace CloudConnector.Akka.Configurations;

internal class ValidateCloudConnectorOptions : IValidateOptions<CloudConnectorOptions>
{
    public ValidateOptionsResult Validate(string name, CloudConnectorOptions options)
    {
        StringBuilder failureMessage = new();

        if (options.InitialDelay.Equals(TimeSpan.Zero))
            failureMessage.AppendLine($"Argument {nameof(options.InitialDelay)} cannot be zero.");
        if (options.PoolingInterval.Equals(TimeSpan.Zero))
            failureMessage.AppendLine($"Argument {nameof(options.PoolingInterval)} cannot be zero.");

        return failureMessage.Length > 0
            ? ValidateOptionsResult.Fail(failureMessage.ToString())
            : ValidateOptionsResult.Success;
    }
}
