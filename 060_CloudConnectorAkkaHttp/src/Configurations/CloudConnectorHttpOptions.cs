/*
 * Holds the configured base Url for the HTTP cloud connector, plus a validator that rejects a Url
 * that is null, empty or only whitespace.
 */
using System.Text;
using Microsoft.Extensions.Options;

namespace CloudConnector.Akka.Http.Configurations
{
    internal class CloudConnectorHttpOptions
    {
        /// <summary>
        /// Name of the configuration section that these options are bound from.
        /// </summary>
        public static string Options = "CloudConnectorHttp";

        public string Url { get; set; }
    }
    internal class ValidateCloudConnectorHttpOptions : IValidateOptions<CloudConnectorHttpOptions>
    {
        public ValidateOptionsResult Validate(string name, CloudConnectorHttpOptions options)
        {
            var messageBuilder = new StringBuilder();

            if (string.IsNullOrWhiteSpace(options.Url))
            {
                messageBuilder.AppendLine($"Argument Url is missing, empty or only whitespaces");
            }

            // Any appended message means failure. With a single rule, only the Url check can make
            // it fail.
            return messageBuilder.Length > 0
                ? ValidateOptionsResult.Fail(messageBuilder.ToString())
                : ValidateOptionsResult.Success;
        }
    }
}
