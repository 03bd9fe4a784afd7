/*
 * Checks CloudConnectorHttpOptions, where only Url is tested for non-whitespace text. Each failed
 * check appends one line to a message, and any line at all turns the result into a failure
 * carrying that text.
 */
using System.Text;
using Microsoft.Extensions.Options;

namespace Ixdalin.CloudConnector.Akka.Http.Configurations;

public class ValidateCloudConnectorHttpOptions : IValidateOptions<CloudConnectorHttpOptions>
{

    /// <summary>
    /// Validates <see cref="CloudConnectorHttpOptions" /> Class attribute values
    /// </summary>
    /// <param name="name"></param>
    /// <param name="options"></param>
    /// <returns></returns>
    public ValidateOptionsResult Validate(string name, CloudConnectorHttpOptions options)
    {
        var failures = new StringBuilder();

        if (string.IsNullOrWhiteSpace(options.Url))
        {
            failures.AppendLine($"Argument {nameof(options.Url)} is missing, empty or only whitespaces");
        }

        return failures.Length > 0 ? ValidateOptionsResult.Fail(failures.ToString()) : ValidateOptionsResult.Success;
    }
}
