using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Subscription.Messages.Events;

/// <summary>
/// Equality includes the record type, so this never equals a SelreDorUnsubscribe with the same id.
/// </summary>
public record SelreDorUnsubscribed(Guid CorrelationId) : 
    MessageIdentifiable<Guid>(CorrelationId);
