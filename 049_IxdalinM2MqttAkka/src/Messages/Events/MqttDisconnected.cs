using Ixdalin.M2Mqtt.Akka.Messages.Contract;

namespace Ixdalin.M2Mqtt.Akka.Messages.Events;

/// <summary>
/// Event Message indicating that the MQTT Client has been disconnected.
/// </summary>
/// <param name="correlationId">The unique message ID (GUID) associated with the message to be sent.</param>
public partial record MqttDisconnected(Guid correlationId) : MessageIdentifiable<Guid>(correlationId), IEquatable<MqttDisconnected>
{
    /// <summary>
    /// Equality includes this type, so it never equals an MqttConnected with the same correlation
    /// ID.
    /// </summary>
    protected override Type EqualityContract => typeof(MqttDisconnected);
}
