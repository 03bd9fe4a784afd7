/*
 * Fails option validation only when both portal URLs are blank.
 */
using Microsoft.Extensions.Options;
using System.Text;

namespace Ixdalin.RemotePortal.Akka.Http.Configurations
{
    public class ValidateRemotePortalHttpOptions : IValidateOptions<RemotePortalHttpOptions>
    {
        public ValidateOptionsResult Validate(string? name, RemotePortalHttpOptions options)
        {
            StringBuilder sb = new();

            // Either URL alone is enough. Url "x" with CloudConnectorUrl null passes, while both
            // empty fails, though the message names only CloudConnectorUrl.
            if (string.IsNullOrWhiteSpace(options.Url) && string.IsNullOrWhiteSpace(options.CloudConnectorUrl))
                sb.AppendLine("Argument CloudConnectorUrl is missing, empty or only whitespaces");

            return sb.Length > 0
                ? ValidateOptionsResult.Fail(sb.ToString())
                : ValidateOptionsResult.Success;
        }
    }
}
