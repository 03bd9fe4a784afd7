/*
 * An unsubscribe command record carrying a Guid correlation id; being a distinct record type, it
 * never equals a same-id subscribe.
 */
using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Subscription.Messages.Commands;

public record SelreDorUnsubscribe(Guid CorrelationId) : 
    MessageIdentifiable<Guid>(CorrelationId);
