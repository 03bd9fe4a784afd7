/*
 * Validates package-description options by collecting every rule breach into one failure message
 * instead of stopping at the first.
 */
using System.Text;
using Microsoft.Extensions.Options;

namespace SelreDor.UI.Akka.Configurations
{
    public sealed class ValidatePackageDescriptionOptions : IValidateOptions<PackageDescriptionOptions>
    {
        /// <summary>
        /// The name argument is ignored, so the same rules apply to every named instance. For
        /// example, Filename " " with MaximumRetryAttempts -1 yields a Fail result with two lines.
        /// </summary>
        public ValidateOptionsResult Validate(string? name, PackageDescriptionOptions options)
        {
            var failureMessages = new StringBuilder();

            if (string.IsNullOrWhiteSpace(options.Filename))
            {
                _ = failureMessages.AppendLine("Argument Filename is missing, empty or only whitespaces");
            }

            // Zero passes; only negative values are rejected, and the same holds for both backoff
            // values below.
            if (options.MaximumRetryAttempts < 0)
            {
                _ = failureMessages.AppendLine("Argument MaximumRetryAttempts is a negative number, which is not allowed");
            }

            if (options.BackoffTimeInSeconds < 0)
            {
                _ = failureMessages.AppendLine("Argument BackoffTimeInSeconds is a negative number, which is not allowed");
            }

            if (options.BackoffTimeIncreaseFactor < 0)
            {
                _ = failureMessages.AppendLine("Argument BackoffTimeIncreaseFactor is a negative number, which is not allowed");
            }

            // Any appended line means at least one check failed.
            return failureMessages.Length > 0
                ? ValidateOptionsResult.Fail(failureMessages.ToString())
                : ValidateOptionsResult.Success;
        }
    }
}
