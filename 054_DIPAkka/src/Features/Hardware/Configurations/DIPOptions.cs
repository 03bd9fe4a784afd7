/*
 * Holds the DIP settings and checks them through IValidateOptions, so a settings object fails
 * validation when its mapping table file path is null, empty or only whitespace.
 */
using System.Text;
using Microsoft.Extensions.Options;

namespace DIP.Akka.Features.Hardware.Configurations;


public class DIPOptions
{
    /// <summary>
    /// nameof(DIP) yields the plain text DIP, so this constant is that string.
    /// </summary>
    public const string Options = $"{nameof(DIP)}";

    public string SerialNumberMappingTableFile { get; set; } = default!;
}

public class ValidateDIPOptions : IValidateOptions<DIPOptions>
{
    public ValidateOptionsResult Validate(string name, DIPOptions options)
    {
        var failure = new StringBuilder();

        if (string.IsNullOrWhiteSpace(options.SerialNumberMappingTableFile))
        {
            failure.AppendLine($"Argument {nameof(DIPOptions.SerialNumberMappingTableFile)} is missing, empty or only whitespaces");
        }

        // Any appended message becomes one combined Fail result, and with none Success is
        // returned.
        return failure.Length > 0
                ? ValidateOptionsResult.Fail(failure.ToString())
                : ValidateOptionsResult.Success;
    }
}
