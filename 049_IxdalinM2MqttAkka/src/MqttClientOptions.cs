/*
 * Settings for reaching an MQTT broker, checked by ValidateMqttClientOptions. Options holds the
 * section name "MQTT".
 */
using System.Runtime.CompilerServices;

namespace Ixdalin.M2Mqtt.Akka
{
  public class MqttClientOptions
  {
    public MqttClientOptions()
    {
    }

    public static string Options = "MQTT";

    public string? BrokerURI { get; set; } 
    public string? ClientID { get; set; } 
    public string? Username { get; set; } 
    public byte[]? Password { get; set; } 
  }
}
