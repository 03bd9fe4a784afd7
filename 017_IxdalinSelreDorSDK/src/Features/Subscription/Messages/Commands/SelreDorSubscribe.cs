/*
 * A subscribe command record whose only data is a Guid correlation id; equality compares record
 * type and id.
 */
using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Subscription.Messages.Commands;

public record SelreDorSubscribe(Guid CorrelationId) : 
    MessageIdentifiable<Guid>(CorrelationId);
