/*
 * Carries the result of mapping network interfaces for one correlation id, as a string-keyed set
 * of interface details or as the exception that stopped the mapping. The success constructor
 * snapshots the incoming pairs into a read-only dictionary before handing them to the MappedEvent
 * base. All overrides defer to the base, because this record declares no members of its own.
 */
using System.Text;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.Messages.Events.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Messages.Events;

public record MappedNetworkInterfacesInfo
    : MappedEvent<IReadOnlyDictionary<string, NetworkInterfaceDetails>, Exception>
{
    /// <summary>
    /// Any sequence of pairs is accepted, but it is materialised once here, so a lazily built
    /// sequence is enumerated at construction time.
    /// </summary>
    public MappedNetworkInterfacesInfo(
        Guid correlationId,
        IEnumerable<KeyValuePair<string, NetworkInterfaceDetails>> outcome
    ) : base(
            correlationId,
            ConvertToReadOnlyDictionary(outcome)
        )
    {
    }

    /// <inheritdoc />
    public MappedNetworkInterfacesInfo(
        Guid correlationId,
        Exception cause
    ) : base(
        correlationId,
        cause
    )
    {
    }

    private static IReadOnlyDictionary<string, NetworkInterfaceDetails> ConvertToReadOnlyDictionary(
        IEnumerable<KeyValuePair<string, NetworkInterfaceDetails>> interfaces)
    {
        ArgumentNullException.ThrowIfNull(interfaces);
        // A repeated key throws ArgumentException, and a null key throws ArgumentNullException.
        // For example, two adapters both reported under "eth0" stop construction instead of one
        // overwriting the other.
        return interfaces.ToDictionary(
            kvp => kvp.Key,
            kvp => kvp.Value
        ).AsReadOnly();
    }

    #region Overrides

    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("MappedNetworkInterfacesInfo");
        builder.Append(" { ");
        // This gives output such as "MappedNetworkInterfacesInfo { ... }", with a trailing space
        // only when members were printed.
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
    public virtual bool Equals(MappedNetworkInterfacesInfo? other)
    {
        // Reference identity is checked first as a shortcut, and otherwise the base comparison
        // decides.
        return ReferenceEquals(this, other) || base.Equals(other);
    }

    #region Copy

    /// <inheritdoc />
    protected MappedNetworkInterfacesInfo(MappedNetworkInterfacesInfo original) : base(original)
    {
    }

    #endregion
    #endregion
}
