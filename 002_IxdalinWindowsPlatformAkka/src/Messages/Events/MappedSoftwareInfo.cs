/*
 * Holds the result of mapping installed software for one correlation id, as string-keyed software
 * details or as the exception from a failed mapping. The success constructor copies the supplied
 * pairs into a new read-only dictionary, and the MappedEvent base holds the result. Formatting,
 * hashing and equality all pass through to the base, since the record declares no state.
 */
using System.Text;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.Messages.Events.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Events;

public record MappedSoftwareInfo : MappedEvent<IReadOnlyDictionary<string, SoftwareDetails>, Exception>
{
    /// <summary>
    /// Passing null for the outcome throws ArgumentNullException from the helper, not from the
    /// base.
    /// </summary>
    public MappedSoftwareInfo(
        Guid correlationId,
        IEnumerable<KeyValuePair<string, SoftwareDetails>> outcome
    ) : base(
            correlationId,
            ConvertToReadOnlyDictionary(outcome)
        )
    {
    }

    /// <inheritdoc />
    public MappedSoftwareInfo(
        Guid correlationId,
        Exception cause
    ) : base(
        correlationId,
        cause
    )
    {
    }

    private static IReadOnlyDictionary<string, SoftwareDetails> ConvertToReadOnlyDictionary(
        IEnumerable<KeyValuePair<string, SoftwareDetails>> software)
    {
        ArgumentNullException.ThrowIfNull(software);
        // Entries such as ("App", x) and ("app", y) both survive under the default comparer, but a
        // second ("App", z) throws ArgumentException.
        return software.ToDictionary(
            kvp => kvp.Key,
            kvp => kvp.Value
        ).AsReadOnly();
    }

    #region Overrides

    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("MappedSoftwareInfo");
        builder.Append(" { ");
        // The space is added only when members were printed, which keeps the output at
        // "MappedSoftwareInfo { }" when there are none.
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
    public virtual bool Equals(MappedSoftwareInfo? other)
    {
        // If the references are the same, the comparison returns true at once, and any other case
        // is delegated to the base record.
        return ReferenceEquals(this, other) || base.Equals(other);
    }

    #region Copy

    /// <inheritdoc />
    protected MappedSoftwareInfo(MappedSoftwareInfo original) : base(original)
    {
    }

    #endregion
    #endregion
}
