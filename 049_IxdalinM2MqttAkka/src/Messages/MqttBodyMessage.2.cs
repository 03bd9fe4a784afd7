/*
 * Immutable incoming broker message holding a topic and a raw payload. The constructor throws
 * ArgumentNullException on a null topic or body.
 */
using System;

namespace Ixdalin.M2Mqtt.Akka.Messages
{
	public sealed class MqttBodyMessage
	{
		public string Topic { get; } = null!;

		public byte[] Body { get; } = null!;

		public MqttBodyMessage(string topic, byte[] body)
		{
			Topic = topic ?? throw new ArgumentNullException(nameof(topic));
			Body = body ?? throw new ArgumentNullException(nameof(body));
		}
	}
}
