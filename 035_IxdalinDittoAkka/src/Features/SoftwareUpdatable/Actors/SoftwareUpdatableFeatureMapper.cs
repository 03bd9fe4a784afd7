/*
 * Actor that turns each of four software-updatable mapping requests into a Ditto payload through
 * the injected converter, replies to the sender, and then stops, so one instance serves a single
 * request. Each handler builds a value object from the request, takes that object's payload, and
 * passes it to the converter with the thing id, the command and a fixed resource path. The reply
 * carries the request's correlation id and the converted payload. If a handler throws, PreRestart
 * sends the same reply type carrying the exception instead, then stops the actor.
 */
namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Actors;

using System;

using global::Akka.Actor;
using global::Akka.Event;

using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Extensions;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Events;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.ValueObject;
using Ixdalin.Ditto.Akka.Services.Contract;
/// <summary>
/// An actor class to map the SoftwareUpdatable feature to ditto.
/// </summary>
public sealed class SoftwareUpdatableFeatureMapper : ReceiveActor
{
    /// <summary>
    /// The name of the actor, used for logging purposes.
    /// </summary>
    public const string Name = nameof(SoftwareUpdatableFeatureMapper);

    /// <summary>
    /// Logger taken from the actor context; each handler logs the incoming message and its sender
    /// before mapping.
    /// </summary>
    private readonly ILoggingAdapter _log;
    /// <summary>
    /// Converter shared by all four handlers; it wraps a value object's payload with the thing id,
    /// command and resource path.
    /// </summary>
    private readonly IDittoConverter _dittoConverter;

    /// <summary>
    /// Initializes a new instance of the <see cref="SoftwareUpdatableFeatureMapper"/> class.
    /// </summary>
    /// <param name="dittoConverter">Service to communicate with ditto.</param>
    /// <exception cref="ArgumentNullException">When <paramref name="dittoConverter"/> is null.</exception>
    public SoftwareUpdatableFeatureMapper(IDittoConverter dittoConverter)
    {
        // Rejects a null converter at construction, so no handler runs without one.
        ArgumentNullException.ThrowIfNull(dittoConverter);

        _dittoConverter = dittoConverter;
        _log = Context.GetLogger();

        Receive<MapSoftwareUpdatableFeature>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // The value object combines module type, installed software and installed context; its
            // CreatePayload result becomes the body written at the whole-feature path.
            var badBloodPattern = new SoftwareSummary(msg.SoftwareModuleType, msg.SoftwareInstalled, msg.ContextInstalled);
            var newMessagePayload = _dittoConverter.ConvertToDittoPayload(msg.ThingId, msg.Command, "/features/SoftwareUpdatable", badBloodPattern.CreatePayload());
            var mappedMessage = new MappedSoftwareUpdatableFeature(msg.CorrelationId, new PayloadDetails(newMessagePayload));
            // Reply first, then stop. The correlation id lets the requester match the reply to its
            // request, and the actor handles nothing further.
            Sender.Tell(mappedMessage);
            Context.Stop(Self);
        });

        Receive<MapSoftwareUpdatableInstalledDependenciesProperty>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var badBloodPattern = new SoftwareInstalled(msg.SoftwareInstalled);
            // Unlike the feature handler, this one targets the installedDependencies property
            // path, so only that node under status is addressed.
            var newMessagePayload = _dittoConverter.ConvertToDittoPayload(msg.ThingId, msg.Command, "/features/SoftwareUpdatable/properties/status/installedDependencies", badBloodPattern.CreatePayload());
            var mappedMessage = new MappedSoftwareUpdatableInstalledDependenciesProperty(msg.CorrelationId, new PayloadDetails(newMessagePayload));
            Sender.Tell(mappedMessage);
            Context.Stop(Self);
        });

        Receive<MapSoftwareUpdatableLastOperationProperty>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // Both operation handlers build the same OperationStatus from OperationInfo; only the
            // property path and the reply type tell them apart.
            var badBloodPattern = new OperationStatus(msg.OperationInfo);
            var newMessagePayload = _dittoConverter.ConvertToDittoPayload(msg.ThingId, msg.Command, "/features/SoftwareUpdatable/properties/status/lastOperation", badBloodPattern.CreatePayload());
            var mappedMessage = new MappedSoftwareUpdatableLastOperationProperty(msg.CorrelationId, new PayloadDetails(newMessagePayload));
            Sender.Tell(mappedMessage);
            Context.Stop(Self);
        });

        Receive<MapSoftwareUpdatableLastFailedOperationProperty>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var badBloodPattern = new OperationStatus(msg.OperationInfo);
            var newMessagePayload = _dittoConverter.ConvertToDittoPayload(msg.ThingId, msg.Command, "/features/SoftwareUpdatable/properties/status/lastFailedOperation", badBloodPattern.CreatePayload());
            var mappedMessage = new MappedSoftwareUpdatableLastFailedOperationProperty(msg.CorrelationId, new PayloadDetails(newMessagePayload));
            Sender.Tell(mappedMessage);
            Context.Stop(Self);
        });
    }

    /// <summary>
    /// Create <see cref="Props"/> for <see cref="SoftwareUpdatableFeatureMapper"/> actor.
    /// </summary>
    /// <param name="dittoService">Service to communicate with ditto.</param>
    /// <returns>An actor config containing the configuration information to create a <see cref="SoftwareUpdatableFeatureMapper"/> actor /> object.</returns>
    public static Props CreateProps(IDittoConverter dittoService) => Props.Create<SoftwareUpdatableFeatureMapper>(dittoService);

    /// <inheritdoc />
    protected override void PreRestart(Exception cause, object message)
    {
        // Matches the message being handled when the exception arose and answers with the
        // corresponding reply type, which carries the correlation id and the exception. An
        // unrecognised or null message gets no reply.
        switch (message)
        {
            case MapSoftwareUpdatableFeature feat:
                {
                    var mappedMessage = new MappedSoftwareUpdatableFeature(feat.CorrelationId, cause);
                    Sender.Tell(mappedMessage);
                }

                break;
            case MapSoftwareUpdatableInstalledDependenciesProperty mod:
                {
                    var mappedMessage = new MappedSoftwareUpdatableInstalledDependenciesProperty(mod.CorrelationId, cause);
                    Sender.Tell(mappedMessage);
                }

                break;
            case MapSoftwareUpdatableLastOperationProperty mod:
                {
                    var mappedMessage = new MappedSoftwareUpdatableLastOperationProperty(mod.CorrelationId, cause);
                    Sender.Tell(mappedMessage);
                }

                break;
            case MapSoftwareUpdatableLastFailedOperationProperty mod:
                {
                    var mappedMessage = new MappedSoftwareUpdatableLastFailedOperationProperty(mod.CorrelationId, cause);
                    Sender.Tell(mappedMessage);
                }

                break;
        }

        // Stopping here, before the base restart logic, shuts the actor down instead of leaving a
        // recreated instance running after a failed one-shot request.
        Context.Stop(Self);
        base.PreRestart(cause, message);
    }
}
