/*
 * Wraps the mapped hardware details for one correlation id as an event that holds either the
 * details on success or an exception on failure. Both are stored by the MappedEvent base. The
 * record adds no state, so its string form, hash and equality all come from the base members.
 */
using System.Text;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.Messages.Events.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Events;

public record MappedHardwareInfo : MappedEvent<HardwareDetails, Exception>
{
    /// <inheritdoc />
    public MappedHardwareInfo(
        Guid correlationId,
        HardwareDetails outcome
    ) : base(
        correlationId,
        outcome
    )
    {
    }

    /// <inheritdoc />
    public MappedHardwareInfo(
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
        builder.Append("MappedHardwareInfo");
        builder.Append(" { ");
        // PrintMembers returns whether it wrote any member text, and only then is a separating
        // space placed before the closing brace.
        if (PrintMembers(builder)) builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    /// <inheritdoc />
    protected override bool PrintMembers(StringBuilder builder)
    {
        return base.PrintMembers(builder);
    }

    /// <summary>
    /// Delegating to the base keeps the hash consistent with Equals, which also defers to the base.
    /// </summary>
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <inheritdoc />
    public virtual bool Equals(MappedHardwareInfo? other)
    {
        return ReferenceEquals(this, other) || base.Equals(other);
    }

    #region Copy

    /// <inheritdoc />
    protected MappedHardwareInfo(MappedHardwareInfo original) : base(original)
    {
    }
    #endregion
    #endregion
}
