/*
 * A record that passes its correlation id and raw byte content straight to DeviceOperationRaw, and
 * adds only a static TOPIC.
 */
using Ixdalin.BelraRo.Akka.Messages.Commands.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Commands;

public record RebootOperation(Guid correlationId, byte[] content) : DeviceOperationRaw(correlationId, content)
{
    public static readonly string TOPIC = "RebootOperation";
}
