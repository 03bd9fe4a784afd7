/*
 * Defines the "DIP" options section and checks it: validation fails unless
 * SerialNumberMappingTableFile holds a non-blank value, and every failed check adds one line to a
 * single failure message.
 */
using System;
using Microsoft.Extensions.Options;

namespace DIP.Akka;

public class DIPOptions
{
    public const string Options = "DIP";

    public string? SerialNumberMappingTableFile { get; set; }
}

public class ValidateDIPOptions : IValidateOptions<DIPOptions>
{
    public ValidateOptionsResult Validate(string? name, DIPOptions options)
    {
        var failureMessage = new System.Text.StringBuilder();

        if (String.IsNullOrWhiteSpace(options.SerialNumberMappingTableFile))
        {
            failureMessage.AppendLine("Argument SerialNumberMappingTableFile is missing, empty or only whitespaces");
        }

        // An empty builder means no check failed, so Success is returned; otherwise the collected
        // lines become the failure text.
        return failureMessage.Length > 0
            ? ValidateOptionsResult.Fail(failureMessage.ToString())
            : ValidateOptionsResult.Success;
    }
}
