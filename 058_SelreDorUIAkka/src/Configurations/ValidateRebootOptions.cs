/*
 * Requires both shutdown settings to hold visible text before the reboot options can be used.
 */
using System.Text;
using Microsoft.Extensions.Options;

namespace SelreDor.UI.Akka.Configurations
{
    public sealed class ValidateRebootOptions : IValidateOptions<RebootOptions>
    {
        /// <summary>
        /// Whitespace-only values count as missing. If both values are missing, both lines appear
        /// in a single Fail result.
        /// </summary>
        public ValidateOptionsResult Validate(string? name, RebootOptions options)
        {
            var failureMessages = new StringBuilder();

            if (string.IsNullOrWhiteSpace(options.ShutdownFileName))
            {
                _ = failureMessages.AppendLine("Argument ShutdownFileName is missing, empty or only whitespaces");
            }

            if (string.IsNullOrWhiteSpace(options.ShutdownParameter))
            {
                _ = failureMessages.AppendLine("Argument ShutdownParameter is missing, empty or only whitespaces.");
            }

            return failureMessages.Length > 0
                ? ValidateOptionsResult.Fail(failureMessages.ToString())
                : ValidateOptionsResult.Success;
        }
    }
}
