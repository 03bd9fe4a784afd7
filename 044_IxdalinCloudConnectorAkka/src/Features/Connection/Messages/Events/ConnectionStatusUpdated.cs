/*
 * Event that carries a correlation id and the non-null ConnectionStatus it reports. ToString and
 * the hash code are extended to include the status along with the base record's members.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Features.Connection.Messages.Events;

public record ConnectionStatusUpdated : MessageIdentifiable<Guid>
{
    public ConnectionStatusUpdated(Guid correlationId, ConnectionStatus status) : base(correlationId)
    {
        // Null is rejected here, so Status is never null afterwards.
        ArgumentNullException.ThrowIfNull(status);
        Status = status;
    }

    public static readonly string TOPIC = nameof(ConnectionStatusUpdated);

    public ConnectionStatus Status { get; }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("ConnectionStatusUpdated");
        builder.Append(" { ");
        if (PrintMembers(builder))
            builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    protected override bool PrintMembers(StringBuilder builder)
    {
        // The comma is added only when the base printed members, giving for example
        // "ConnectionStatusUpdated { <base members>, Status = ... }".
        if (base.PrintMembers(builder))
            builder.Append(", ");
        builder.Append("Status = ");
        builder.Append(Status);
        // Returning true makes ToString always add the space before the closing brace.
        return true;
    }


    /// <summary>
    /// Multiplies the base hash by -1521134295 and adds the hash of Status, so events that differ
    /// only in status usually hash differently.
    /// </summary>
    public override int GetHashCode() => base.GetHashCode() * -1521134295 + EqualityComparer<ConnectionStatus>.Default.GetHashCode(Status);
}
