/*
 * Options validator that fails unless BucketPath has non-whitespace text. Each problem is appended
 * as its own line, so a non-empty builder means failure, and its text becomes the failure message.
 */
using Microsoft.Extensions.Options;
using System.Text;

namespace Ixdalin.Scoop.Akka.Features.Manifest.Configurations;

public class ValidateScoopOptions : IValidateOptions<ScoopOptions>
{
    public ValidateOptionsResult Validate(string name, ScoopOptions options) {
        StringBuilder sb = new StringBuilder();

        if (string.IsNullOrWhiteSpace(options.BucketPath))
            sb.AppendLine($"Argument BucketPath is missing, empty or only whitespaces");

        if (sb.Length > 0) {
            return ValidateOptionsResult.Fail(sb.ToString());
        }

        return ValidateOptionsResult.Success;
    }
}
