/*
 * Actor that converts one MapHardwareDrivesFeature request into a Ditto payload for the fixed path
 * /features/HardwareDrives and answers the sender with a MappedHardwareDrivesFeature tied to the
 * request's correlation id. The drive dictionary is wrapped in HardDrives, whose payload the
 * injected converter combines with thing id and command. After replying the actor stops, so each
 * request needs a new instance from CreateProps; an exception in the handler leads to PreRestart,
 * which sends the exception back under the same correlation id and stops the actor.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Extensions;
using Ixdalin.Ditto.Akka.Features.HardwareDrives.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.HardwareDrives.Messages.Events;
using Ixdalin.Ditto.Akka.Features.HardwareDrives.ValueObject;
using Ixdalin.Ditto.Akka.Services.Contract;

namespace Ixdalin.Ditto.Akka.Features.HardwareDrives.Actors;

public sealed class HardwareDrivesFeatureMapper : ReceiveActor
{
    public const string Name = "HardwareDrivesFeatureMapper";
    private readonly ILoggingAdapter _log;
    private readonly IDittoConverter _dittoConverter;

    public HardwareDrivesFeatureMapper(IDittoConverter dittoConverter)
    {
        ArgumentNullException.ThrowIfNull(dittoConverter);

        _dittoConverter = dittoConverter;
        _log = Context.GetLogger();

        Receive<MapHardwareDrivesFeature>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            var hardwareDrives = new HardDrives(msg.HardwareDrives);

            var payloadAsString = _dittoConverter.ConvertToDittoPayload(
                msg.ThingId,
                msg.Command,
                "/features/HardwareDrives",
                hardwareDrives.CreatePayload());

            var outcome = new MappedHardwareDrivesFeature(msg.CorrelationId, new PayloadDetails(payloadAsString));
            Sender.Tell(outcome);

            // Stopping here makes the actor single-use.
            Context.Stop(Self);
        });
    }

    public static Props CreateProps(IDittoConverter dittoConverter) => Props.Create<HardwareDrivesFeatureMapper>(dittoConverter);

    protected override void PreRestart(Exception cause, object message)
    {
        if (message is MapHardwareDrivesFeature msg)
        {
            var mapped = new MappedHardwareDrivesFeature(msg.CorrelationId, cause);
            Sender.Tell(mapped);
        }

        Context.Stop(Self);
        base.PreRestart(cause, message);
    }
}
