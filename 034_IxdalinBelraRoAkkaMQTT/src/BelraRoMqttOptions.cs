namespace Ixdalin.BelraRo.Akka.MQTT
{
    /// <summary>
    /// Topic settings bound from the "BelraRoMqtt" section; ValidateBelraRoMqttOptions rejects
    /// any blank topic.
    /// </summary>
    public class BelraRoMqttOptions
    {
        public const string Options = "BelraRoMqtt";

        public string ConnectionTopic { get; set; } = default!;
        public string RequestTopic { get; set; } = default!;
        public string ResponseTopic { get; set; } = default!;
        public string CommandTopic { get; set; } = default!;
        public string EventTopic { get; set; } = default!;
    }
}
