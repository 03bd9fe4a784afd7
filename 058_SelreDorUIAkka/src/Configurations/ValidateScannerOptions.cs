/*
 * Accepts every ScannerOptions value: nothing is appended to the buffer, so the length test always
 * yields Success.
 */
using System.Text;
using Microsoft.Extensions.Options;

namespace SelreDor.UI.Akka.Configurations
{
    public sealed class ValidateScannerOptions : IValidateOptions<ScannerOptions>
    {
        public ValidateOptionsResult Validate(string? name, ScannerOptions options)
        {
            var failureMessages = new StringBuilder();

            return failureMessages.Length > 0
                ? ValidateOptionsResult.Fail(failureMessages.ToString())
                : ValidateOptionsResult.Success;
        }
    }
}
