/*
 * Contract for turning one operation's details into an MQTT publish command, with failures
 * returned as an Error result.
 */
using Ixdalin.BelraRo.Akka.DTO.Interface;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using Ixdalin.Foundation;

namespace Ixdalin.BelraRo.Akka.MQTT.Services
{
    public interface IMqttBelraRoMap
    {
        Result<MqttPublish, System.Exception> MapInfoToMqtt(IOperationDetails digitalTwinInfo);
    }
}
