/*
 * Carries a message together with the pub-sub topic it should be published to. The generic class
 * rejects a null message and a null or empty topic, and it defines value equality over both
 * fields. The non-generic form fixes the message type to object.
 */
using System;

namespace Ixdalin.Foundation.Akka.Cluster.Commands
{
    public class Forward : Forward<object>
    {
        public Forward(string topic, object message) : base(topic, message)
        {
        }
    }

    public class Forward<TMessage> : IEquatable<Forward<TMessage>>
    {
        public Forward(string topic, TMessage message)
        {
            Message = message.ThrowIfNull(nameof(message));
            Topic = topic.ThrowIfNullOrEmpty(nameof(topic));
        }

        public TMessage Message { get; }
        public string Topic { get; }

        public override bool Equals(object obj) => Equals(obj as Forward<TMessage>);

        /// <summary>
        /// Message is never null after construction, so calling Message.Equals here cannot fail on
        /// this side.
        /// </summary>
        public bool Equals(Forward<TMessage> other)
        {
            return other != null &&
                   Topic == other.Topic &&
                   Message.Equals(other.Message);
        }

        /// <summary>
        /// Combines the same two fields that Equals compares, so instances that are equal also hash
        /// the same.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Topic, Message);

        public override string ToString() => $@"Topic: {Topic}, Message: {Message}";
    }
}
