/*
 * Reply to a gateway mapping request, built from a full Result, from a successful PayloadDetails
 * or from an Exception, each with the request's correlation id.
 */
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;

namespace Ixdalin.Ditto.Akka.Features.GatewayService.Messages.Events;

public record MappedGatewayServiceFeature : MappedEvent<PayloadDetails, Exception>, IEquatable<MappedGatewayServiceFeature>
{
    public MappedGatewayServiceFeature(Guid correlationId, Foundation.Result<PayloadDetails, Exception> outcome) : base(correlationId, outcome)
    {
    }

    public MappedGatewayServiceFeature(Guid correlationId, PayloadDetails result) : base(correlationId, result)
    {
    }

    public MappedGatewayServiceFeature(Guid correlationId, Exception error) : base(correlationId, error)
    {
    }
}
