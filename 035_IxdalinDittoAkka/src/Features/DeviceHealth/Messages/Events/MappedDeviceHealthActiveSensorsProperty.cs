/*
 * An event record for the active-sensors property that holds either a PayloadDetails outcome or an
 * Exception cause under a correlation id, both passed straight to MappedEvent. ToString writes the
 * type name around the base members, as a compiler-made record ToString would.
 */
using Akka.Event;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;
using System.Collections.Immutable;
using System.Text;

namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Events;

public record MappedDeviceHealthActiveSensorsProperty : MappedEvent<PayloadDetails, Exception>
{
    public MappedDeviceHealthActiveSensorsProperty(Guid correlationId, PayloadDetails outcome) : base(correlationId, outcome)
    {
    }

    public MappedDeviceHealthActiveSensorsProperty(Guid correlationId, Exception cause) : base(correlationId, cause)
    {
    }


    /// <inheritdoc/>
    public override string ToString()
    {
        var s = new StringBuilder();

        s.Append("MappedDeviceHealthActiveSensorsProperty");
        s.Append(" { ");

        // The space after the members only goes in when the base wrote something, so empty output
        // stays "MappedDeviceHealthActiveSensorsProperty { }".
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
        // Defers entirely to MappedEvent, so only base members appear.
        return base.PrintMembers(builder);
    }
}
