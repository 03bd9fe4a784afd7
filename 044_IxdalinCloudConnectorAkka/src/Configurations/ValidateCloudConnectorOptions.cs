/*
 * Rejects CloudConnectorOptions whose provisioning timeout is exactly zero. Messages collect as
 * lines in one builder and are returned together in a single failure.
 */
using System;
using System.Text;
using Microsoft.Extensions.Options;

namespace Ixdalin.CloudConnector.Akka.Configurations;

public class ValidateCloudConnectorOptions : IValidateOptions<CloudConnectorOptions>
{
    public ValidateOptionsResult Validate(string? name, CloudConnectorOptions options)
    {
        var exceptionMessage = new StringBuilder();
        // A missing TimeoutProvisioning key binds to the TimeSpan default of zero, so it also
        // fails here.
        if (options.TimeoutProvisioning.Equals(TimeSpan.Zero))
        {
            exceptionMessage.AppendLine("Argument TimeoutProvisioning cannot be zero.");
        }

        if (exceptionMessage.Length > 0)
        {
            return ValidateOptionsResult.Fail(exceptionMessage.ToString());
        }

        return ValidateOptionsResult.Success;
    }
}
