namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Actors;

using System;

using global::Akka.Actor;
using global::Akka.Event;

using Ixdalin.Ditto.Akka.Extensions;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Events;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.ValueObject;

/// <summary>
/// An actor class to map a json payload to a software updatable module command message.
/// </summary>
public sealed class SoftwareUpdatableOperationsMapper : ReceiveActor
{
    /// <summary>
    /// The name of the actor, used for logging purposes.
    /// </summary>
    public const string Name = nameof(SoftwareUpdatableOperationsMapper);

    private readonly ILoggingAdapter _log;

    /// <summary>
    /// Initializes a new instance of the <see cref="SoftwareUpdatableOperationsMapper"/> class.
    /// </summary>
    public SoftwareUpdatableOperationsMapper()
    {
        _log = Context.GetLogger();

        // One-shot worker: parse the content, reply with the command under the request's
        // correlation id, then stop.
        Receive<MapSoftwareUpdatableOperation>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var softwareUpdatableOperation = new SoftwareUpdatableOperation(msg.Content);
            var softwareUpdatableModuleCommand = softwareUpdatableOperation.CreateDTO();
            var mappedMessage = new MappedSoftwareUpdatableOperation(msg.CorrelationId, softwareUpdatableModuleCommand);
            Sender.Tell(mappedMessage);
            Context.Stop(Self);
        });
    }

    /// <summary>
    /// Create <see cref="Props"/> for <see cref="SoftwareUpdatableOperationsMapper"/> actor.
    /// </summary>
    /// <returns>An actor config containing the configuration information to create a <see cref="SoftwareUpdatableOperationsMapper"/> actor /> object.</returns>
    public static Props CreateProps() => Props.Create<SoftwareUpdatableOperationsMapper>();

    /// <inheritdoc />
    protected override void PreRestart(Exception cause, object message)
    {
        // A failure while parsing or creating the command is sent back as the exception, keyed by
        // the correlation id of the failed request.
        if (message is MapSoftwareUpdatableOperation msg)
        {
            var mappedMessage = new MappedSoftwareUpdatableOperation(msg.CorrelationId, cause);
            Sender.Tell(mappedMessage);
        }

        // Stops rather than restarting, because the request has already been answered.
        Context.Stop(Self);
        base.PreRestart(cause, message);
    }
}
