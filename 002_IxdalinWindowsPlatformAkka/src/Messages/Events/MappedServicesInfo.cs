/*
 * Reports mapped service details for one correlation id, either as an array of service details or
 * as an exception, with both stored by the MappedEvent base. Unlike the dictionary-based events,
 * the success array is handed to the base as given, with no conversion or null check here.
 */
using System.Text;
using Ixdalin.WindowsPlatform.Akka.DTOs;
using Ixdalin.WindowsPlatform.Akka.Messages.Events.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Events;

public record MappedServicesInfo : MappedEvent<ServiceDetails[], Exception>
{
    /// <inheritdoc />
    public MappedServicesInfo(
        Guid correlationId,
        ServiceDetails[] outcome
    ) : base(
        correlationId,
        outcome
    )
    {
    }

    /// <inheritdoc />
    public MappedServicesInfo(
        Guid correlationId,
        Exception cause
    ) : base(
        correlationId,
        cause
    )
    {
    }

    #region Overrides

    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("MappedServicesInfo");
        builder.Append(" { ");
        // PrintMembers signals whether any members were written, and the separating space is added
        // only in that case.
        if (PrintMembers(builder)) builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    /// <inheritdoc />
    protected override bool PrintMembers(StringBuilder builder)
    {
        return base.PrintMembers(builder);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <inheritdoc />
    public virtual bool Equals(MappedServicesInfo? other)
    {
        // Equality beyond the same reference rests wholly on the base, since no members are
        // declared here.
        return ReferenceEquals(this, other) || base.Equals(other);
    }

    #region Copy

    /// <inheritdoc />
    protected MappedServicesInfo(MappedServicesInfo original) : base(original)
    {
    }
    #endregion
    #endregion
}
