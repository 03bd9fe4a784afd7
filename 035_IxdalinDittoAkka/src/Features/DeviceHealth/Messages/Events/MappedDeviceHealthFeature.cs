/*
 * An event record for the device health feature that holds either a PayloadDetails outcome or an
 * Exception cause with a correlation id, both handed to MappedEvent. ToString prints the type name
 * followed by the base members in braces.
 */
using Akka.Event;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;
using System.Collections.Immutable;
using System.Text;

namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Events;

public record MappedDeviceHealthFeature : MappedEvent<PayloadDetails, Exception>
{
    public MappedDeviceHealthFeature(Guid correlationId, PayloadDetails outcome) : base(correlationId, outcome)
    {
    }

    public MappedDeviceHealthFeature(Guid correlationId, Exception cause) : base(correlationId, cause)
    {
    }

    /// <inheritdoc/>
    public override string ToString()
    {
        var s = new StringBuilder();

        s.Append("MappedDeviceHealthFeature");
        s.Append(" { ");

        // The trailing space balances the opening " { " only when members were printed.
        if (PrintMembers(s))
        {
            s.Append(' ');
        }

        s.Append('}');

        return s.ToString();
    }

    /// <inheritdoc/>
    protected override bool PrintMembers(StringBuilder builder)
    {
        // Prints the inherited members unchanged.
        return base.PrintMembers(builder);
    }
}
