using Ixdalin.M2Mqtt.Akka.Messages.Contract;

namespace Ixdalin.M2Mqtt.Akka.Messages.Events;

/// <summary>
/// Event Message indicating that the MQTT Client has been connected.
/// </summary>
/// <param name="correlationId">The unique message ID (GUID) associated with the message to be sent.</param>
public partial record MqttConnected(Guid correlationId) : MessageIdentifiable<Guid>(correlationId), IEquatable<MqttConnected>
{
    /// <summary>
    /// Equality includes this type, so it never equals an MqttDisconnected with the same
    /// correlation ID.
    /// </summary>
    protected override Type EqualityContract => typeof(MqttConnected);
}
