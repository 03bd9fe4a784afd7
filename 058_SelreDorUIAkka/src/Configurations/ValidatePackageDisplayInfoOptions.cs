/*
 * Checks that display-info options have a filename, a baseline path and a whitelist, reporting all
 * gaps together.
 */
using System.Text;
using Microsoft.Extensions.Options;

namespace SelreDor.UI.Akka.Configurations
{
    public sealed class ValidatePackageDisplayInfoOptions : IValidateOptions<PackageDisplayInfoOptions>
    {
        public ValidateOptionsResult Validate(string? name, PackageDisplayInfoOptions options)
        {
            var failureMessages = new StringBuilder();

            if (string.IsNullOrWhiteSpace(options.Filename))
            {
                _ = failureMessages.AppendLine("Argument Filename is missing, empty or only whitespaces");
            }

            if (string.IsNullOrWhiteSpace(options.BaselinePath))
            {
                _ = failureMessages.AppendLine("Argument BaselinePath is missing, empty or only whitespaces");
            }

            // Only null fails here; an empty array passes this check.
            if (options.Whitelist is null)
            {
                _ = failureMessages.AppendLine("Argument Whitelist is missing, empty or only whitespaces");
            }

            // The combined message lists one line per failed check, in check order.
            return failureMessages.Length > 0
                ? ValidateOptionsResult.Fail(failureMessages.ToString())
                : ValidateOptionsResult.Success;
        }
    }
}
