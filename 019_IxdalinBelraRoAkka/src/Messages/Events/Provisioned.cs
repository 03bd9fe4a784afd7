using Ixdalin.Foundation;
using System.Text.Json.Serialization;

namespace Ixdalin.BelraRo.Akka.Messages.Events
{
    /// <summary>
    /// Represents a "Provisioned" event whose contents contains the content byte array
    /// provided by the user code provider.Provision method(), followed by the
    /// fully qualified MQTT topic name that capability will be assigned to use for 
    /// inbound/outbound payloads, as received with the Provision.ProvisionMessage.
    /// </summary>
    public record Provisioned
    {
        /// <summary>
        /// Bytes provided by the gateway plugin inside Provision method.
        /// </summary>
        private readonly byte[] content;
        private readonly string commandsTopicSubscribe;
        private readonly string modifiyTopicPublish;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Provisioned"/> class.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="commandsTopicSubscribe">The commands topic subscribe.</param>
        /// <param name="modifiyTopicPublish">The modifiy topic publish.</param>
        public Provisioned(byte[] content, string commandsTopicSubscribe, string modifiyTopicPublish)
        {
            // Each argument goes through ThrowIfNull before it is stored. The array is kept by
            // reference, not copied, so later writes to it by the sender show in this message.
            this.content = content.ThrowIfNull(nameof(content));
            this.commandsTopicSubscribe = commandsTopicSubscribe.ThrowIfNull(nameof(commandsTopicSubscribe));
            this.modifiyTopicPublish = modifiyTopicPublish.ThrowIfNull(nameof(modifiyTopicPublish));
        }

        /// <summary>
        /// Gets the content.
        /// </summary>
        public byte[] Content
        {
            get
            {
                // Record equality compares this array by reference. Two Provisioned events with
                // the same bytes and topics but separate arrays are therefore not equal.
                return content;
            }
        }

        /// <summary>
        /// Gets the commands topic subscribe.
        /// </summary>
        public string CommandsTopicSubscribe
        {
            get
            {
                return commandsTopicSubscribe;
            }
        }

        /// <summary>
        /// Gets the modifiy topic publish.
        /// </summary>
        public string ModifiyTopicPublish
        {
            get
            {
                return modifiyTopicPublish;
            }
        }
    }
}
