/*
 * Command names matched against the last segment of incoming command topics.
 */
namespace Ixdalin.BelraRo.Akka.MQTT;

public struct BelraRoMqtt
{
    public struct Commands
    {
        public const string Reboot = "reboot";
        public const string Install = "install";
    }
}
