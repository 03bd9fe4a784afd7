using System;

using Ixdalin.Foundation;



namespace Ixdalin.BelraRo.Akka.Messages.Commands
{
    /// <summary>
    /// Represents a "FinishProvision" command holding the device identifier and its topics.
    /// </summary>
    public record FinishProvision
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FinishProvision"/> class.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="topicSubscribe">The topic subscribe.</param>
        /// <param name="topicPublish">The topic publish.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public FinishProvision(string deviceId, string topicSubscribe, string topicPublish)
        {
            // The three properties are get-only and set only here, so an instance never changes
            // after construction. Record equality compares all three strings ordinally, so the
            // same device id and topics give equal messages.
            DeviceId = deviceId.ThrowIfNull(nameof(deviceId));
            TopicSubscribe = topicSubscribe.ThrowIfNull(nameof(topicSubscribe));
            TopicPublish = topicPublish.ThrowIfNull(nameof(topicPublish));
        }

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        public string DeviceId { get; }

        /// <summary>
        /// Gets the topic subscribe.
        /// </summary>
        public string TopicSubscribe { get; }

        /// <summary>
        /// Gets the topic publish.
        /// </summary>
        public string TopicPublish { get; }

    }
}
