using System;
using System.Collections.Generic;
using System.Text;

using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.ValueObject;
using Ixdalin.CloudConnector.Akka.Messages.Contract;
using Ixdalin.Foundation;

namespace Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Messages.Events;

/// <summary>
/// Event on result of remote information retrieval.
/// </summary>
public record RemoteInfoMapped : MessageIdentifiable<Guid>
{
    /// <summary>
    /// Gets the topic for this notification event.
    /// </summary>
    public static readonly string TOPIC = nameof(RemoteInfoMapped);

    /// <summary>
    /// Holds either RemoteData on success or a RemoteInfoErrorCode on failure; the shorter
    /// constructors wrap their argument with Result.Ok or Result.Error.
    /// </summary>
    private readonly Result<RemoteData, RemoteInfoErrorCode> outcome;

    /// <summary>
    /// Intializes a new instance of <see cref="RemoteInfoMapped" /> class.
    /// </summary>
    /// <inheritdoc/>
    /// <param name="outcome">Cannot be null.</param>
    public RemoteInfoMapped(Guid correlationId, Result<RemoteData, RemoteInfoErrorCode> outcome) : base(correlationId)
    {
        // Stored as given, with no null check.
        this.outcome = outcome;
    }

    /// <summary>
    /// Intializes a new instance of <see cref="RemoteInfoMapped" /> class.
    /// </summary>
    /// <inheritdoc/>
    /// <param name="data">Cannot be null.</param>
    public RemoteInfoMapped(Guid correlationId, RemoteData data) : this(correlationId, Result.Ok<RemoteData, RemoteInfoErrorCode>(data))
    {
    }

    /// <summary>
    /// Intializes a new instance of <see cref="RemoteInfoMapped" /> class.
    /// </summary>
    /// <inheritdoc/>
    /// <param name="status">Cannot be null.</param>
    public RemoteInfoMapped(Guid correlationId, RemoteInfoErrorCode status) : this(correlationId, Result.Error<RemoteData, RemoteInfoErrorCode>(status))
    {
    }

    /// <summary>
    /// Represents an outcome of an operation that either fails with a specific error code or succeeds optionally with specified data of type.
    /// </summary>
    public Result<RemoteData, RemoteInfoErrorCode> Outcome
    {
        // There is no init accessor, so a with expression cannot replace the outcome; copies take
        // it from the copy constructor.
        get
        {
            return this.outcome;
        }
    }

    /// <inheritdoc/>
    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("RemoteInfoMapped");
        stringBuilder.Append(" { ");
        if (PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    /// <inheritdoc/>
    protected override bool PrintMembers(StringBuilder builder)
    {
        // The base always returns true, so the output reads, for example, "RemoteInfoMapped {
        // CorrelationId = …, Outcome = … }", with the outcome text coming from Result's ToString.
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }

        builder.Append("Outcome = ");
        builder.Append(this.Outcome);
        return true;
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // Same combine factor as the base; arithmetic must stay unchecked so overflow wraps.
        return base.GetHashCode() * -1521134295 + EqualityComparer<Result<RemoteData, RemoteInfoErrorCode>>.Default.GetHashCode(this.outcome);
    }

    /// <inheritdoc/>
    public virtual bool Equals(RemoteInfoMapped other)
    {
        // Requires the same concrete type and correlation id (checked in the base) plus equal
        // outcomes under Result's own equality.
        return (ReferenceEquals(this, other) || (base.Equals(other) && EqualityComparer<Result<RemoteData, RemoteInfoErrorCode>>.Default.Equals(this.outcome, other.outcome)));
    }

    /// <summary>
    /// Copy constructor for record instances
    /// </summary>
    /// <param name="original">The record to copy values from</param>
    protected RemoteInfoMapped(RemoteInfoMapped original) : base(original)
    {
        this.outcome = original.outcome;
    }
}
