/*
 * Validates bound BelraRoMqttOptions by checking each of the five topic settings for null, empty
 * or whitespace values. It collects one line per failure, so every missing topic is reported in a
 * single failure message; the options name is ignored.
 */
using Microsoft.Extensions.Options;
using System.Text;

namespace Ixdalin.BelraRo.Akka.MQTT
{
    public class ValidateBelraRoMqttOptions : IValidateOptions<BelraRoMqttOptions>
    {
        public ValidateOptionsResult Validate(string? name, BelraRoMqttOptions options)
        {
            StringBuilder errorMessages = new StringBuilder();
            if (string.IsNullOrWhiteSpace(options.ConnectionTopic))
            {
                errorMessages.AppendLine($"Argument {nameof(options.ConnectionTopic)} is missing, empty or only whitespaces");
            }
            if (string.IsNullOrWhiteSpace(options.RequestTopic))
            {
                errorMessages.AppendLine($"Argument {nameof(options.RequestTopic)} is missing, empty or only whitespaces");
            }
            if (string.IsNullOrWhiteSpace(options.ResponseTopic))
            {
                errorMessages.AppendLine($"Argument {nameof(options.ResponseTopic)} is missing, empty or only whitespaces");
            }
            if (string.IsNullOrWhiteSpace(options.CommandTopic))
            {
                errorMessages.AppendLine($"Argument {nameof(options.CommandTopic)} is missing, empty or only whitespaces");
            }
            if (string.IsNullOrWhiteSpace(options.EventTopic))
            {
                errorMessages.AppendLine($"Argument {nameof(options.EventTopic)} is missing, empty or only whitespaces");
            }
            // Any appended line means failure; for example, blank ConnectionTopic and EventTopic
            // yield a two-line message naming both, and Success comes back only when all five are
            // set.
            if (errorMessages.Length > 0)
                return ValidateOptionsResult.Fail(errorMessages.ToString());
            return ValidateOptionsResult.Success;
        }
    }
}
