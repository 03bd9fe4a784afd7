namespace Ixdalin.BelraRo.Akka.Features.Software.Messages.Commands
{
    using System;
    using Ixdalin.BelraRo.Akka.Messages.Contract;

    /// <summary>
    /// Represents a request to map the status of a device operation.
    /// </summary>
    /// <remarks>
    /// This record is part of the software feature and is designed to facilitate
    /// the tracking of device operations. It serves as a data transfer object that contains a correlation ID,
    /// allowing for the correlation of requests and responses.
    /// </remarks>
    public record MapDeviceOperationStatus(Guid correlationId)
        : MessageIdentifiable<Guid>(correlationId)
            , IEquatable<MapDeviceOperationStatus>
    {
        /// <summary>
        /// Being static, TOPIC is shared by all instances and plays no part in record equality,
        /// which compares instance members only. Its value is "MapDeviceOperationStatus".
        /// </summary>
        public static readonly string TOPIC = nameof(MapDeviceOperationStatus);
    }
}
