/*
 * Checks bound OperationModeDescriptionOptions, adding one line per broken rule so that every
 * problem is reported together in a single failure instead of stopping at the first one.
 */
using System.Text;
using Microsoft.Extensions.Options;

namespace SelreDor.UI.Akka.Configurations
{
    public sealed class ValidateOperationModeDescriptionOptions : IValidateOptions<OperationModeDescriptionOptions>
    {
        /// <summary>
        /// The name is ignored, so the same rules apply to every named options instance.
        /// </summary>
        public ValidateOptionsResult Validate(string? name, OperationModeDescriptionOptions options)
        {
            StringBuilder sb = new StringBuilder();

            // Validate the Filename parameter
            if (string.IsNullOrWhiteSpace(options.Filename))
            {
                // A filename made only of whitespace counts as missing.
                sb.AppendLine("Argument Filename is missing, empty or only whitespaces");
            }

            // Validate the MaximumRetryAttempts parameter
            if (options.MaximumRetryAttempts < 0)
            {
                // Zero retries and a zero backoff both pass; only negative values are rejected.
                sb.AppendLine("Argument MaximumRetryAttempts is a negative number, which is not allowed");
            }

            // Validate the BackoffTimeInSeconds parameter
            if (options.BackoffTimeInSeconds < 0)
            {
                sb.AppendLine("Argument BackoffTimeInSeconds is a negative number, which is not allowed");
            }

            // Validate the BackoffTimeIncreaseFactor parameter
            if (options.BackoffTimeIncreaseFactor < 0.0)
            {
                // A factor of exactly 0 is accepted; only values below 0.0 fail.
                sb.AppendLine("Argument BackoffTimeIncreaseFactor is a negative number, which is not allowed");
            }

            // Return the validation result
            return sb.Length > 0
                ? ValidateOptionsResult.Fail(sb.ToString())
                : ValidateOptionsResult.Success;
        }
    }
}
