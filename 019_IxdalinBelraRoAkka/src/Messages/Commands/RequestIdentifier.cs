using Ixdalin.Foundation;
using System.Text.Json.Serialization;

namespace Ixdalin.BelraRo.Akka.Messages.Commands
{
    /// <summary>
    /// Represents a "RequestIdentifier" command whose contents contains the content byte array
    /// provided by the user code Request Service Identifier()
    /// </summary>
    public record RequestIdentifier
    {
        /// <summary>
        /// Bytes provided by the gateway plugin(s) inside Provision.RequestServiceIdentifier method.
        /// </summary>
        private readonly byte[] content;

        /// <summary>
        /// Initializes a new instance of the <see cref="RequestIdentifier"/> class.
        /// </summary>
        /// <param name="content">The content.</param>
        public RequestIdentifier(byte[] content)
        {
            // The array is not copied, so sender and receiver share it. Record equality compares
            // it by reference, so equal bytes in separate arrays do not make equal messages.
            this.content = content.ThrowIfNull(nameof(content));
        }

        /// <summary>
        /// Gets the content.
        /// </summary>
        public byte[] Content
        {
            get
            {
                return content;
            }
        }
    }
}
