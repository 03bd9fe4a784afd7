using Ixdalin.Ditto.Akka.Features.Thing.DTOs;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;

namespace Ixdalin.Ditto.Akka.Features.Thing.Messages.Events;

/// <summary>
///     Message contains the result of the Map operation for the reboot operation part from a thing.
/// </summary>
/// <remarks>
///     Available fields are:<br />
///     <list type="bullet">
///         <item>
///             <term>CorrelationId</term>
///             <description>the correlation id</description>
///         </item>
///         <item>
///             <term>Outcome or Cause</term>
///             <description>
///                 Outcome: The mapped {payload} of thing<br />
///                 Cause: {Unexpected Exception},{null}<br />
///             </description>
///         </item>
///     </list>
/// </remarks>
public record MappedRebootOperation : MappedEvent<RebootCommand, Exception>
{
    /// <summary>
    /// Success reply holding the reboot command read from the incoming payload.
    /// </summary>
    public MappedRebootOperation(Guid correlationId, RebootCommand outcome) : base(correlationId, outcome)
    {
    }

    /// <summary>
    /// Failure reply holding the exception in place of a command, under the same correlation id.
    /// </summary>
    public MappedRebootOperation(Guid correlationId, Exception cause) : base(correlationId, cause)
    {
    }
}
