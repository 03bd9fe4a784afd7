using System;
using System.Collections.Generic;

using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Events;

/// <inheritdoc cref="MessageIdentifiable{T}"/>
public sealed record MetadataProcessed
    : MessageIdentifiable<Guid>
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="MetadataProcessed"/> class.
    /// </summary>
    /// <param name="correlationId">
    ///     Identifies the current message.
    /// </param>
    /// <param name="commands">
    ///     The commands derived from the process.
    /// </param>
    /// <param name="status">
    ///     The status of the operation.
    /// </param>
    /// <exception cref="ArgumentNullException">
    ///     <paramref name="status"/> is <see langword="null"/>.
    ///     <para>- or -</para>
    ///     <paramref name="commands"/> is <see langword="null"/>.
    /// </exception>
    public MetadataProcessed(
        Guid correlationId,
        IEnumerable<SelreDorCommand> commands,
        MetadataProcessedStatus status)
        : base(correlationId)
    {
        // Status is checked before commands, so when both are null the exception names status.
        // Commands keeps the caller's sequence without copying it, and an empty sequence is
        // allowed.
        ArgumentNullException.ThrowIfNull(status);
        ArgumentNullException.ThrowIfNull(commands);
        Commands = commands;
        Status = status;
    }

    /// <summary>
    ///     The commands derived from the process.
    /// </summary>
    public IEnumerable<SelreDorCommand> Commands { get; }

    /// <summary>
    ///     The status of the operation.
    /// </summary>
    public MetadataProcessedStatus Status { get; }
}
