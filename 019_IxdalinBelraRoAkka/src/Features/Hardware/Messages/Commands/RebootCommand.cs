/*
 * A command record that passes its correlation id to the base and carries the
 * RebootOperationDetails as its Command property.
 */
using Ixdalin.BelraRo.Akka.Features.Hardware.DTO;
using Ixdalin.BelraRo.Akka.Messages.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Commands;

public record RebootCommand(Guid CorrelationId, RebootOperationDetails Command) : MessageIdentifiable<Guid>(
    CorrelationId
)
{
    public static readonly string TOPIC = "RebootCommand";
}
