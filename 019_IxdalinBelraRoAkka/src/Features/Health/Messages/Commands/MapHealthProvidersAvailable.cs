/*
 * Command record that carries only a correlation id, passed through to MessageIdentifiable.
 */
using Ixdalin.BelraRo.Akka.Messages.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Health.Messages.Commands;

public record MapHealthProvidersAvailable(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    /// <summary>
    /// The topic string is the record's own type name.
    /// </summary>
    public static readonly string TOPIC = nameof(MapHealthProvidersAvailable);
}
