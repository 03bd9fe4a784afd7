/*
 * Broker connection settings, bound from the configuration section named by Options.
 */
namespace Ixdalin.M2Mqtt.Akka.Configurations;

public class MqttClientOptions
{
  public static string Options = "MQTT";

  public string BrokerURI { get; set; }
  public string ClientID { get; set; }
  public string Username { get; set; }
  public byte[] Password { get; set; }
}
