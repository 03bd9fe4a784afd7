/*
 * Topic settings bound from the "BelraRoMqtt" section. CommandTopic and EventTopic may hold
 * {deviceId} and {tenantId} placeholders, which are filled in at FinishProvision.
 */
namespace Ixdalin.BelraRo.Akka.MQTT.Configuration;

public class BelraRoMqttOptions
{
    public const string Options = "BelraRoMqtt";
    public string? ConnectionTopic { get; set; }
    public string? RequestTopic { get; set; }
    public string? ResponseTopic { get; set; }
    public string? CommandTopic { get; set; }
    public string? EventTopic { get; set; }
}
