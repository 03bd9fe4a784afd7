/*
 * Packages mapped operating-system details for one correlation id, either as a string-keyed
 * read-only dictionary or as the exception raised while mapping. The success path converts the
 * supplied pairs into a new dictionary, then passes it to the MappedEvent base, which holds all
 * state. The string, hash and equality overrides simply route through the base.
 */
using System.Text;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.Messages.Events.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Events;

public record MappedOperationSystemInfo : MappedEvent<IReadOnlyDictionary<string, OperationSystemDetails>, Exception>
{
    /// <summary>
    /// The conversion helper is evaluated before the base constructor runs, so invalid input
    /// surfaces as an exception from this constructor.
    /// </summary>
    public MappedOperationSystemInfo(Guid correlationId,
        IEnumerable<KeyValuePair<string, OperationSystemDetails>> outcome) : base(correlationId,
        ConvertToReadOnlyDictionary(outcome))
    {
    }

    /// <inheritdoc />
    public MappedOperationSystemInfo(Guid correlationId, Exception cause) : base(correlationId, cause)
    {
    }

    private static IReadOnlyDictionary<string, OperationSystemDetails> ConvertToReadOnlyDictionary(
        IEnumerable<KeyValuePair<string, OperationSystemDetails>> software)
    {
        ArgumentNullException.ThrowIfNull(software);
        // Because each pair is copied into a new dictionary, later changes to the caller's
        // collection do not alter the event. Keys are compared case-sensitively, so only exact
        // duplicates throw.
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
        builder.Append("MappedOperationSystemInfo");
        builder.Append(" { ");
        // The space is conditional so that an event with nothing printed renders as
        // "MappedOperationSystemInfo { }" rather than with a doubled space.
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
        // The hash comes from the base alone, since this type holds no extra data.
        return base.GetHashCode();
    }

    /// <inheritdoc />
    public virtual bool Equals(MappedOperationSystemInfo? other)
    {
        return ReferenceEquals(this, other) || base.Equals(other);
    }

    #region Copy

    /// <inheritdoc />
    protected MappedOperationSystemInfo(MappedOperationSystemInfo original) : base(original)
    {
    }

    #endregion
    #endregion
}
