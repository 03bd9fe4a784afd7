using Ixdalin.Foundation;
using System.Text.Json.Serialization;

namespace Ixdalin.BelraRo.Akka.Messages.Commands
{
    /// <summary>
    /// Represents a "CancelProvision" command whose sole content is the MQTT topic
    /// to unsubscribe from, as passed in the Subscribing.SubscribeHandling
    /// return value.
    /// </summary>
    public record CancelProvision
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CancelProvision"/> class.
        /// </summary>
        /// <param name="topicUnsubscribe">The topic unsubscribe.</param>
        public CancelProvision(string topicUnsubscribe)
        {
            // The field is declared below but has no initializer, so it holds only what this line
            // assigns. Equality compares the topic string by value and is case-sensitive.
            this.topicUnsubscribe = topicUnsubscribe.ThrowIfNull(nameof(topicUnsubscribe));
        }

        private readonly string topicUnsubscribe;
        
        /// <summary>
        /// Gets the topic unsubscribe.
        /// </summary>
        public string TopicUnsubscribe
        {
            get
            {
                return topicUnsubscribe;
            }
        }
    }
}
