/*
 * Command record naming one component to map, with a correlation id passed to the
 * MessageComponentIdentifiable base; TOPIC equals "MapComponentInfo".
 */
using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands;

public record MapComponentInfo(Guid CorrelationId, string ComponentName) : MessageComponentIdentifiable<Guid>(
    CorrelationId,
    ComponentName)
{
    public static readonly string TOPIC = nameof(MapComponentInfo);
}
