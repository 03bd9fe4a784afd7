/*
 * Validates AkkaOptions by failing when ConfigFile is null, empty or whitespace. Messages collect
 * in a builder: any text makes the result Fail, and none gives Success. The options name is
 * ignored.
 */
using Microsoft.Extensions.Options;
using System.Text;

namespace SelreDor.UI.Akka.Configurations
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class ValidateAkkaOptions : IValidateOptions<AkkaOptions>
    {
        public ValidateOptionsResult Validate(string name, AkkaOptions options)
        {
            StringBuilder sb = new StringBuilder();

            if (string.IsNullOrWhiteSpace(options.ConfigFile))
            {
                sb.AppendLine($"Argument {nameof(options.ConfigFile)} is missing, empty or only whitespaces");
            }

            return sb.Length > 0 ? ValidateOptionsResult.Fail(sb.ToString()) : ValidateOptionsResult.Success;
        }
    }
}
