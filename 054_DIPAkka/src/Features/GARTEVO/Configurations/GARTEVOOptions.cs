/*
 * Holds the licence file path read from configuration and rejects a path that is null, empty or
 * only whitespace when the options are validated.
 */
using System.Text;

using Microsoft.Extensions.Options;

namespace DIP.Akka.Features.GARTEVO.Configurations;

public class GARTEVOOptions
{
    public const string Options = "Gartevo";
    
    public string LicenseFilePath { get; set; } = default!;

}

public class ValidateGARTEVOOptions : IValidateOptions<GARTEVOOptions>
{
    public ValidateOptionsResult Validate(string? name, GARTEVOOptions options)
    {
        // Failures are collected one line each, so added checks can report together in a single
        // Fail result.
        var sb = new StringBuilder();

        if (string.IsNullOrWhiteSpace(options.LicenseFilePath))
        {
            sb.AppendLine($"Argument {nameof(GARTEVOOptions.LicenseFilePath)} is missing, empty or only whitespaces");
        }

        return
            sb.Length > 0
                ? ValidateOptionsResult.Fail(sb.ToString())
                : ValidateOptionsResult.Success;
    }
}
