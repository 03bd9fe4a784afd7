using System;
using System.Text;

using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Messages.Commands;
/// <summary>
/// Carries no payload besides the correlation id, so two commands with the same Guid are equal and
/// hash alike.
/// </summary>
public record MapRemoteInfo : MessageIdentifiable<Guid>
{
    /// <summary>
    /// Gets the topic for this notification event.
    /// </summary>
    public static readonly string TOPIC = nameof(MapRemoteInfo);

    /// <summary>
    /// Initializes a new instance of the <see cref="MapRemoteInfo" /> record.
    /// </summary>
    /// <inheritdoc/>
    public MapRemoteInfo(Guid CorrelationId) : base(CorrelationId)
    {
    }

    /// <inheritdoc/>
    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("MapRemoteInfo");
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
        // Adds no members, so the output is, for example, "MapRemoteInfo { CorrelationId = … }".
        return base.PrintMembers(builder);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <inheritdoc/>
    public virtual bool Equals(MapRemoteInfo other)
    {
        return (ReferenceEquals(this, other) || base.Equals(other));
    }

    /// <summary>
    /// Copy constructor for record instances
    /// </summary>
    /// <param name="original">The record to copy values from</param>
    protected MapRemoteInfo(MapRemoteInfo original) : base(original)
    {
    }

    /// <summary>
    /// Deconstructs the 'CorrelationId' property
    /// </summary>
    /// <param name="CorrelationId">The value of the 'CorrelationId' property</param>
    public void Deconstruct(out Guid CorrelationId)
    {
        CorrelationId = this.CorrelationId;
    }
}
