/*
 * One-shot actor that turns hardware details into a Ditto payload for the TypePlate feature. A
 * MapTypePlateFeature message is wrapped in a Hardware value object. Its payload goes through
 * IDittoConverter together with the thing id and the command. The sender then gets a
 * MappedTypePlateFeature with the result, and the actor stops itself. If handling fails and the
 * supervisor restarts the actor, PreRestart replies with the exception as the cause instead.
 * Either way the requester gets an answer.
 */
using System;
using Akka.Actor;
using Akka.Event;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Extensions;
using Ixdalin.Ditto.Akka.Features.TypePlate.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.TypePlate.Messages.Events;
using Ixdalin.Ditto.Akka.Features.TypePlate.ValueObject;
using Ixdalin.Ditto.Akka.Services.Contract;

namespace Ixdalin.Ditto.Akka.Features.TypePlate.Actors;

/// <summary>
/// Converts the type plate feature messages to Ditto message
/// </summary>
public sealed class TypePlateFeatureMapper : ReceiveActor
{
    /// <summary>
    /// Actor label passed to the receive log entry.
    /// </summary>
    public const string Name = nameof(TypePlateFeatureMapper);

    private readonly ILoggingAdapter _log;
    private readonly IDittoConverter _dittoConverter;

    /// <summary>
    /// Initializes a new instance of the <see cref="TypePlateFeatureMapper" /> class.
    /// </summary>
    /// <param name="dittoConverter">The ditto converter.</param>
    /// <exception cref="System.ArgumentNullException">dittoConverter</exception>
    public TypePlateFeatureMapper(IDittoConverter dittoConverter)
    {
        ArgumentNullException.ThrowIfNull(dittoConverter, nameof(dittoConverter));
        _dittoConverter = dittoConverter;

        // Context is only available inside the actor, so the logger is taken here in the
        // constructor.
        _log = Context.GetLogger();

        Receive<MapTypePlateFeature>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            var hardware = new Hardware(msg.HardwareInfo);

            // The feature path is fixed, so this mapper only ever targets the TypePlate feature.
            var dittoPayload = _dittoConverter.ConvertToDittoPayload(msg.ThingId,
                                                                     msg.Command,
                                                                     "/features/TypePlate",
                                                                     hardware.CreatePayload());

            var result = new MappedTypePlateFeature(msg.CorrelationId, new PayloadDetails(dittoPayload));

            Sender.Tell(result);

            // The actor handles a single message, so each mapping needs a new instance from
            // CreateProps.
            Context.Stop(Self);
        });
    }

    /// <summary>
    /// Creates the props.
    /// </summary>
    /// <param name="dittoConverter">The ditto converter.</param>
    /// <returns></returns>
    public static Props CreateProps(IDittoConverter dittoConverter)
    {
        // The converter is passed to the constructor when the actor is created, where a null
        // fails.
        return Props.Create<TypePlateFeatureMapper>(dittoConverter);
    }

    protected override void PreRestart(Exception cause, object message)
    {
        // Only a failed MapTypePlateFeature has a correlation id to answer with; other messages
        // get no reply.
        if (message is MapTypePlateFeature msg)
        {
            var retValue = new MappedTypePlateFeature(msg.CorrelationId, cause);
            Sender.Tell(retValue);
        }

        // Stopping here means no restarted instance is left waiting for a message that will not
        // come.
        Context.Stop(Self);
        base.PreRestart(cause, message);
    }
}
