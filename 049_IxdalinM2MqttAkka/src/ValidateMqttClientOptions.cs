/*
 * Validates MqttClientOptions for the options system. It collects one line per problem and fails
 * with all the lines together, or succeeds when no line was added.
 */
using Microsoft.Extensions.Options;
using System.Text;

namespace Ixdalin.M2Mqtt.Akka
{
  public class ValidateMqttClientOptions : IValidateOptions<MqttClientOptions>
  {
    public ValidateOptionsResult Validate(string? name, MqttClientOptions? options)
    {
      var resultMessages = new StringBuilder();

      if (string.IsNullOrWhiteSpace(options!.BrokerURI))
      {
        resultMessages.AppendLine($"Argument BrokerURI is missing, empty or only whitespaces");
      }

      if (string.IsNullOrWhiteSpace(options!.ClientID))
      {
        resultMessages.AppendLine($"Argument ClientID is missing, empty or only whitespaces");
      }

      // Username and Password only have to be non-null. An empty user name passes here, and
      // MqttClientService then connects without credentials.
      if (options!.Username == null)
      {
        resultMessages.AppendLine($"Argument Username is missing");
      }

      if (options!.Password == null)
      {
        resultMessages.AppendLine($"Argument Password is missing");
      }

      // With a blank BrokerURI and a null Password, the failure text holds two lines.
      return resultMessages.Length <= 0 ? ValidateOptionsResult.Success : ValidateOptionsResult.Fail(resultMessages.ToString());
    }
  }
}
