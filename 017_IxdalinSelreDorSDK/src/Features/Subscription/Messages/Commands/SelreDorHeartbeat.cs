/*
 * A heartbeat command record that carries only a Guid correlation id, held and checked by
 * MessageIdentifiable.
 */
using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Subscription.Messages.Commands;

public record SelreDorHeartbeat(Guid CorrelationId) : 
    MessageIdentifiable<Guid>(CorrelationId);
