namespace Ixdalin.BelraRo.Akka.Features.Software.Messages.Commands
{
    using System;
    using Ixdalin.BelraRo.Akka.Messages.Commands.Contract;

    /// <summary>
    /// Represents an installation operation, acting as a specialized data transfer object (DTO) for software packaging tasks.
    /// </summary>
    /// <remarks>
    /// This record carries the raw binary content of an install operation together with its correlation id,
    /// so that the installation instructions can be conveyed through the messaging infrastructure.
    /// </remarks>
    public record InstallOperation
    (
        Guid CorrelationId,
        byte[] Content
    ) : DeviceOperationRaw(CorrelationId, Content)
        , IEquatable<InstallOperation>
    {
        /// <summary>
        /// Content goes straight to DeviceOperationRaw unchanged. TOPIC is fixed at compile time by
        /// nameof, giving "InstallOperation", and follows any rename of the type.
        /// </summary>
        public static readonly string TOPIC = nameof(InstallOperation);
    }
}
