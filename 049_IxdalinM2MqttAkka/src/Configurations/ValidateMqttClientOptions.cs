/*
 * Checks the bound MQTT settings, collecting one line per missing value so that a single failure
 * reports all of them.
 */
using Microsoft.Extensions.Options;
using System.Text;

namespace Ixdalin.M2Mqtt.Akka.Configurations;

public class ValidateMqttClientOptions : IValidateOptions<MqttClientOptions>
{
  public ValidateOptionsResult Validate(string name, MqttClientOptions options)
  {
    var errors = new StringBuilder();

    if (string.IsNullOrWhiteSpace(options.BrokerURI))
    {
      errors.AppendLine("Argument BrokerURI is missing, empty or only whitespaces");
    }

    if (string.IsNullOrWhiteSpace(options.ClientID))
    {
      errors.AppendLine("Argument ClientID is missing, empty or only whitespaces");
    }

    // Username and Password are only checked for null, so empty values pass.
    if (options.Username == null)
    {
      errors.AppendLine("Argument Username is missing");
    }

    if (options.Password == null)
    {
      errors.AppendLine("Argument Password is missing");
    }

    // Appends a fresh GUID to ClientID on each call, whether or not validation fails; a ClientID
    // of "node" becomes "node-" followed by the GUID text.
    options.ClientID += "-" + Guid.NewGuid().ToString();

    return errors.Length > 0 ? ValidateOptionsResult.Fail(errors.ToString()) : ValidateOptionsResult.Success;
  }
}
