using System.Text;
using Microsoft.Extensions.Options;

namespace SelreDor.UI.Akka.Configurations
{
    /// <summary>
    /// Validates the <see cref="InstallerOptions"/> to ensure that all required properties are set and valid.
    /// </summary>
    public sealed class ValidateDownloadOptions : IValidateOptions<InstallerOptions>
    {
        /// <summary>
        /// Validates the specified configuration options.
        /// </summary>
        /// <param name="name">The name of the options instance being validated.</param>
        /// <param name="options">The options instance to validate.</param>
        /// <returns>
        /// A <see cref="ValidateOptionsResult"/> that indicates if the validation was successful or contains error messages.
        /// </returns>
        public ValidateOptionsResult Validate(string name, InstallerOptions options)
        {
            // Every failure is collected, so one message lists all invalid settings instead of
            // stopping at the first.
            StringBuilder sb = new();

            // Validate the local repository path
            if (string.IsNullOrWhiteSpace(options.LocalRepositoryPath))
            {
                sb.AppendLine("Argument LocalRepositoryPath is missing, empty or only whitespaces");
            }

            // Validate the default timeout
            if (options.DefaultTimeout.Equals(TimeSpan.Zero))
            {
                // TimeSpan.Zero is also what DefaultTimeout keeps when its key is absent, so this
                // reports a missing value.
                sb.AppendLine($"Argument DefaultTimeout cannot be zero.");
            }

            // Return the result of validation
            return sb.Length > 0
                ? ValidateOptionsResult.Fail(sb.ToString())
                : ValidateOptionsResult.Success;
        }
    }
}
