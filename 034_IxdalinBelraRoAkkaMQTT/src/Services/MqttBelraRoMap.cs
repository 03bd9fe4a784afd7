/*
 * Builds an MQTT publish command from an operation's topic and body, and reports problems as Error
 * results instead of throwing.
 */
using Ixdalin.BelraRo.Akka.DTO.Interface;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using Ixdalin.Foundation;
using System.Text;

namespace Ixdalin.BelraRo.Akka.MQTT.Services
{
    public class MqttBelraRoMap : IMqttBelraRoMap
    {
        public Result<MqttPublish, System.Exception> MapInfoToMqtt(IOperationDetails digitalTwinInfo)
        {
            try
            {
                if (digitalTwinInfo == null)
                    return Result.Error<MqttPublish>(new System.Exception("Digital Twin Info does not exist."));

                // Whitespace-only topics are rejected, while the body check below only rejects
                // null or empty, so a body of spaces is still published.
                if (string.IsNullOrWhiteSpace(digitalTwinInfo.Topic))
                    return Result.Error<MqttPublish>(new System.Exception("Digital Twin Topic does not exist."));

                if (string.IsNullOrEmpty(digitalTwinInfo.Body))
                    return Result.Error<MqttPublish>(new System.Exception("Digital Twin Body does not exist."));

                var byteMessage = Encoding.Default.GetBytes(digitalTwinInfo.Body);
                return Result.Ok(new MqttPublish(digitalTwinInfo.Topic, byteMessage,1,false));
            }
            catch (System.Exception ex)
            {
                return Result.Error<MqttPublish>(ex);
            }
        }
    }
}
