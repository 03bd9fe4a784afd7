/*
 * Actor that turns one MapGatewayServiceFeature request into a Ditto payload string and replies to
 * the sender with a MappedGatewayServiceFeature carrying the same correlation id. The details
 * become a GatewayServiceSummary JSON object, which the injected converter combines with thing id,
 * command and a provider-specific feature path. Each instance handles one request and then stops
 * itself; if handling throws, PreRestart replies with the exception instead and stops the actor.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Extensions;
using Ixdalin.Ditto.Akka.Features.GatewayService.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.GatewayService.Messages.Events;
using Ixdalin.Ditto.Akka.Features.GatewayService.ValueObject;
using Ixdalin.Ditto.Akka.Services.Contract;

namespace Ixdalin.Ditto.Akka.Features.GatewayService.Actors;

public class GatewayServiceFeatureMapper : ReceiveActor
{
    public const string Name = "GatewayServiceFeatureMapper";
    private readonly ILoggingAdapter _log;
    private readonly IDittoConverter _dittoConverter;

    public GatewayServiceFeatureMapper(IDittoConverter dittoConverter)
    {
        ArgumentNullException.ThrowIfNull(dittoConverter);

        _dittoConverter = dittoConverter;
        _log = Context.GetLogger();

        this.Receive<MapGatewayServiceFeature>(msg =>
        {
            this._log.ReceiveMessageInfo(Name, msg, Sender);

            var summary = new GatewayServiceSummary(msg.Details);

            var payloadAsString = _dittoConverter.ConvertToDittoPayload(
                msg.ThingId,
                msg.Command,
                "/features/GatewayService:{ProviderID}".Replace("{ProviderID}", msg.ProviderId),
                summary.CreatePayload());

            var outcome = new MappedGatewayServiceFeature(msg.CorrelationId, new PayloadDetails(payloadAsString));
            Sender.Tell(outcome);

            Context.Stop(Self);
        });
    }

    public static Props CreateProps(IDittoConverter dittoConverter) => Props.Create<GatewayServiceFeatureMapper>(dittoConverter);

    protected override void PreRestart(Exception cause, object message)
    {
        // Only a failed MapGatewayServiceFeature can be answered, since the correlation id comes
        // from that message.
        if (message is MapGatewayServiceFeature msg)
        {
            var mapped = new MappedGatewayServiceFeature(msg.CorrelationId, cause);
            this.Sender.Tell(mapped);
        }

        Context.Stop(Self);
        base.PreRestart(cause, message);
    }
}
