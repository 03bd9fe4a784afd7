/*
 * Options validator that fails with a message when BucketPath is null, empty or whitespace, and
 * succeeds otherwise; the name argument is not used, so every named instance gets the same check.
 */
namespace Scoop.Akka;

using System.Text;
using Microsoft.Extensions.Options;

public class ValidateScoopOptions : IValidateOptions<ScoopOptions>
{
    public ValidateOptionsResult Validate(string name, ScoopOptions options)
    {
        var error = new StringBuilder();

        if (string.IsNullOrWhiteSpace(options.BucketPath))
        {
            error.AppendLine(@"Argument BucketPath is missing, empty or only whitespaces");
        }

        return error.Length > 0
            ? ValidateOptionsResult.Fail(error.ToString())
            : ValidateOptionsResult.Success;
    }
}
