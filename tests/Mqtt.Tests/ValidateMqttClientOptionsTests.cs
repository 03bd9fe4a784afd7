/*
 * Checks that options with a whitespace broker URI, an empty client ID and no username or password
 * fail, with one missing-argument message for each field.
 */
using Ixdalin.M2Mqtt.Akka;

namespace Mqtt.Tests;

public class ValidateMqttClientOptionsTests
{
    [Fact]
    public void Settings_without_broker_client_id_user_or_password_are_refused_naming_each()
    {
        // BrokerURI is a single space rather than empty, so the assertions expect whitespace to
        // count as missing; the options name argument is null.
        var result = new ValidateMqttClientOptions().Validate(null, new MqttClientOptions { BrokerURI = " ", ClientID = "" });

        Assert.True(result.Failed);
        foreach (var name in new[] { "BrokerURI", "ClientID", "Username", "Password" })
        {
            Assert.Contains($"Argument {name} is missing", result.FailureMessage);
        }
    }
}
