using System;
using System.Runtime.CompilerServices;

using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Events;
/// <inheritdoc cref="MessageIdentifiable{T}"/>
public record MetadataUpdated
    : MessageIdentifiable<Guid>
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="MetadataUpdated"/>.
    /// </summary>
    /// <param name="correlationId">
    ///     Identifies the current message.
    /// </param>
    /// <param name="status">
    ///     The status of the operation.
    /// </param>
    /// <exception cref="ArgumentNullException">
    ///     <paramref name="status"/> is <see langword="null"/>.
    /// </exception>
    public MetadataUpdated(Guid correlationId, MetadataUpdateStatus status)
        : base(correlationId)
    {
        // Status is the only payload. Rejecting null here means every MetadataUpdated carries an
        // outcome for its correlation id.
        ArgumentNullException.ThrowIfNull(status);
        Status = status;
    }

    /// <summary>
    ///     The status of the operation.
    /// </summary>
    public MetadataUpdateStatus Status { get; }
}
