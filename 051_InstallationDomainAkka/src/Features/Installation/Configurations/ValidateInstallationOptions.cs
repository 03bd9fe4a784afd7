/*
 * Checks a bound InstallationOptions for missing components, blank component names or services,
 * zero timeouts and a minimum timeout above the maximum. Each failing check appends one line to a
 * single StringBuilder, so every problem is reported in one result rather than stopping at the
 * first. The name argument is not consulted.
 */
using Microsoft.Extensions.Options;
using System.Text;

namespace InstallationDomain.Akka.Features.Installation.Configurations;

/// <summary>
///     Validates the installation configuration options.
/// </summary>
/// <seealso cref="InstallationOptions"/>
/// <seealso cref="IValidateOptions{InstallationOptions}" />
public class ValidateInstallationOptions : IValidateOptions<InstallationOptions>
{
    /// <summary>
    ///     Validates a specific named options instance (or all when name is null).
    /// </summary>
    /// <param name="name">The name of the options instance being validated.</param>
    /// <param name="options">The options instance.</param>
    /// <returns>
    ///     Validation result.
    /// </returns>
    public ValidateOptionsResult Validate(string name, InstallationOptions options)
    {
        StringBuilder sb = new StringBuilder();
        // The null! initializer lets an unbound component stay null at runtime, so this check runs
        // before its Name and Service are read.
        if (options.Commander == null)
        {
            sb.AppendLine("Argument Commander is missing.");
        } 
        else
        {
            // These messages do not name the component, so a blank Commander name and a blank
            // Executor name produce identical lines.
            if (string.IsNullOrWhiteSpace(options.Commander.Name))
            {
                sb.AppendLine("Argument Name is missing, empty or only whitespaces");
            }
            if (string.IsNullOrWhiteSpace(options.Commander.Service))
            {
                sb.AppendLine("Argument Service is missing, empty or only whitespaces");
            }
        }
        if (options.Executor == null)
        {
            sb.AppendLine("Argument Executor is missing.");
        }
        else
        {
            if (string.IsNullOrWhiteSpace(options.Executor.Name))
            {
                sb.AppendLine("Argument Name is missing, empty or only whitespaces");
            }
            if (string.IsNullOrWhiteSpace(options.Executor.Service))
            {
                sb.AppendLine("Argument Service is missing, empty or only whitespaces");
            }
        }
        if (options.CloudConnector == null)
        {
            sb.AppendLine("Argument CloudConnector is missing.");
        }
        else
        {
            if (string.IsNullOrWhiteSpace(options.CloudConnector.Name))
            {
                sb.AppendLine("Argument Name is missing, empty or only whitespaces");
            }
            if (string.IsNullOrWhiteSpace(options.CloudConnector.Service))
            {
                sb.AppendLine("Argument Service is missing, empty or only whitespaces");
            }
        }
        // Only exactly zero is rejected here; a negative span passes this check.
        if (options.MinimumTimeout.Equals(TimeSpan.Zero))
        {
            sb.AppendLine("Argument MinimumTimeout cannot be zero.");
        }

        if (options.MaximumTimeout.Equals(TimeSpan.Zero))
        {
            sb.AppendLine("Argument MaximumTimeout cannot be zero.");
        }

        // Compare returns 1 only when MinimumTimeout is strictly greater, e.g. 30s against 10s
        // adds this line, while 10s against 10s returns 0 and passes.
        if (TimeSpan.Compare(options.MinimumTimeout, options.MaximumTimeout) >= 1)
        {
            sb.AppendLine("Argument MinimumTimeout cannot be higher or equal to MaximumTimeout");
        }

        if (options.DefaultTimeout.Equals(TimeSpan.Zero))
        {
            sb.AppendLine("Argument DefaultTimeout cannot be zero.");
        }

        if (options.StartServiceTimeout.Equals(TimeSpan.Zero))
        {
            sb.AppendLine("Argument StartServiceTimeout cannot be zero.");
        }
        // An empty builder means no check failed; otherwise all collected lines become the failure
        // message.
        return sb.Length <= 0
            ? ValidateOptionsResult.Success
            : ValidateOptionsResult.Fail(sb.ToString());
    }
}
