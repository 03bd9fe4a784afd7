/*
 * Checks every topic setting in BelraRoMqttOptions and reports all the blank ones in a single
 * failure, rather than stopping at the first one.
 */
using Microsoft.Extensions.Options;
using System.Text;

namespace Ixdalin.BelraRo.Akka.MQTT.Configuration;

public class ValidateBelraRoMqttOptions : IValidateOptions<BelraRoMqttOptions>
{
    public ValidateOptionsResult Validate(string? name, BelraRoMqttOptions options)
    {
        // Collects one line per missing, empty or whitespace-only property. Each check runs
        // regardless of earlier results.
        StringBuilder sb = new();

        if (string.IsNullOrWhiteSpace(options.ConnectionTopic))
        {
            sb.AppendLine($"Argument {nameof(options.ConnectionTopic)} is missing, empty or only whitespaces");
        }

        if (string.IsNullOrWhiteSpace(options.RequestTopic))
        {
            sb.AppendLine($"Argument {nameof(options.RequestTopic)} is missing, empty or only whitespaces");
        }

        if (string.IsNullOrWhiteSpace(options.ResponseTopic))
        {
            sb.AppendLine($"Argument {nameof(options.ResponseTopic)} is missing, empty or only whitespaces");
        }

        if (string.IsNullOrWhiteSpace(options.CommandTopic))
        {
            sb.AppendLine($"Argument {nameof(options.CommandTopic)} is missing, empty or only whitespaces");
        }

        if (string.IsNullOrWhiteSpace(options.EventTopic))
        {
            sb.AppendLine($"Argument {nameof(options.EventTopic)} is missing, empty or only whitespaces");
        }

        // If, for example, RequestTopic and EventTopic are both blank, the failure message has two
        // lines. An untouched builder means every topic is present, so the result is Success. The
        // name argument is not consulted.
        return sb.Length > 0 ? ValidateOptionsResult.Fail(sb.ToString()) : ValidateOptionsResult.Success;
    }
}
