/*
 * Represents the outcome of mapping hardware drives for one correlation id, as a string-keyed set
 * of drive details or as an exception, and passes either one to the MappedEvent base. On success
 * the incoming pairs are first copied into a read-only dictionary. The record adds no state of its
 * own, so formatting, hashing and equality all defer to the base.
 */
using System.Text;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.Messages.Events.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Events;

public record MappedHardwareDrivesInfo : MappedEvent<IReadOnlyDictionary<string, HardwareDriveDetails>, Exception>
{
    /// <summary>
    /// The conversion runs as an argument to the base constructor, so a null sequence or a
    /// duplicate key throws before any instance exists.
    /// </summary>
    public MappedHardwareDrivesInfo(
        Guid correlationId,
        IEnumerable<KeyValuePair<string, HardwareDriveDetails>> outcome
    ) : base(
            correlationId,
            ConvertToReadOnlyDictionary(outcome)
        )
    {
    }

    /// <inheritdoc />
    public MappedHardwareDrivesInfo(
        Guid correlationId,
        Exception cause
    ) : base(
        correlationId,
        cause
    )
    {
    }

    private static IReadOnlyDictionary<string, HardwareDriveDetails> ConvertToReadOnlyDictionary(
        IEnumerable<KeyValuePair<string, HardwareDriveDetails>> drives)
    {
        ArgumentNullException.ThrowIfNull(drives);
        // ToDictionary uses the default string comparer, so keys are case-sensitive: ("C:", a)
        // with ("C:", b) throws ArgumentException, while ("C:", a) with ("c:", b) keeps both. The
        // new dictionary is separate from the source sequence.
        return drives.ToDictionary(
            kvp => kvp.Key,
            kvp => kvp.Value
        ).AsReadOnly();
    }

    #region Overrides

    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("MappedHardwareDrivesInfo");
        builder.Append(" { ");
        // The space before the closing brace is added only when PrintMembers reports that it wrote
        // members, so an empty result reads "MappedHardwareDrivesInfo { }".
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
    public virtual bool Equals(MappedHardwareDrivesInfo? other)
    {
        // With no fields added here, any comparison other than reference identity is decided
        // entirely by the base record.
        return ReferenceEquals(this, other) || base.Equals(other);
    }

    #region Copy

    /// <inheritdoc />
    protected MappedHardwareDrivesInfo(MappedHardwareDrivesInfo original) : base(original)
    {
    }

    #endregion
    #endregion
}
