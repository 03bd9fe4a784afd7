/*
 * A subscription-confirmed event carrying the correlation id and the longest interval allowed
 * between heartbeats.
 */
using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Subscription.Messages.Events;

public record SelreDorSubscribed(Guid CorrelationId, TimeSpan MaxIntervalHeartBeat) : 
    MessageIdentifiable<Guid>(CorrelationId);
