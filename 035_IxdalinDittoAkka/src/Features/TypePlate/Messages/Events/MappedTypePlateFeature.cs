using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;

namespace Ixdalin.Ditto.Akka.Features.TypePlate.Messages.Events;

/// <summary>
///     Message contains the result of the Map operation for the specific type plate from a thing.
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
///                 Outcome: The mapped {payload} of typeplatefeature<br />
///                 Cause: {Unexpected Exception},{null}<br />
///             </description>
///         </item>
///     </list>
/// </remarks>
public record MappedTypePlateFeature : MappedEvent<PayloadDetails, Exception>
{
    /// <summary>
    /// Success reply holding the Ditto payload built from the type plate. The mapper sends it to
    /// the sender of MapTypePlateFeature.
    /// </summary>
    public MappedTypePlateFeature(Guid correlationId, PayloadDetails outcome) : base(correlationId, outcome)
    {
    }

    /// <summary>
    /// Failure reply. The mapper sends it from PreRestart with the exception that broke the mapping
    /// and the same correlation id.
    /// </summary>
    public MappedTypePlateFeature(Guid correlationId, Exception cause) : base(correlationId, cause)
    {
    }
}
