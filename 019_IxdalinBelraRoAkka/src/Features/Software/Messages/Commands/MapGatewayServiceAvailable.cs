namespace Ixdalin.BelraRo.Akka.Features.Software.Messages.Commands
{
    using System;
    using Ixdalin.BelraRo.Akka.Messages.Contract;

    /// <summary>
    /// Represents a message indicating that a gateway service is available, using a unique correlation identifier.
    /// </summary>
    public record MapGatewayServiceAvailable(Guid CorrelationId) : MessageIdentifiable<Guid>(CorrelationId), IEquatable<MapGatewayServiceAvailable>
    {
        /// <summary>
        /// The topic string equals the type name, "MapGatewayServiceAvailable", and changes with
        /// any rename.
        /// </summary>
        public static readonly string TOPIC = nameof(MapGatewayServiceAvailable);
    }
}
