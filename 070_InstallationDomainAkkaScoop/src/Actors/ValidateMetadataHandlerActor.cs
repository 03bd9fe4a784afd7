/*
 * Turns a domain request to validate a component's extracted metadata into a Scoop manifest
 * validation and answers the requester with the outcome. The actor subscribes to the domain
 * validate-metadata topic for its lifetime and forwards each request to an info actor with Ask. It
 * then pipes a ValidatedMetadata event back to the sender of the request. The info actor is looked
 * up by the /user/ComponentInfo path in the actor's own system, unless one is injected through the
 * second constructor.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Akka;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using DomainValidateMetadata = InstallationDomain.Akka.Messages.Commands.ValidateMetadata;
using DomainValidatedMetadata = InstallationDomain.Akka.Messages.Events.ValidatedMetadata;
using ScoopValidateManifests = Scoop.Akka.Messages.Commands.ValidateManifests;
using Akka.Actor.Internal;

namespace InstallationDomain.Akka.Scoop.Actors;

public class ValidateMetadataHandlerActor : ReceiveActor
{
    public const string Name = "ValidateMetadataHandlerActor";

    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    private readonly ICanTell _infoActor;
    private readonly IEnumerable<string> _topicsSubscribe = new List<string>() { DomainValidateMetadata.Topic };

    public ValidateMetadataHandlerActor()
    {
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _infoActor = Context.System.ActorSelection($"akka://{Context.System.Name}/user/ComponentInfo");

        Become(Ready);
    }

    /// <summary>
    /// Runs the parameterless constructor first, which sets up the mediator, the Ready behavior and
    /// a path selection. It then replaces that selection with the given target.
    /// </summary>
    public ValidateMetadataHandlerActor(ICanTell infoActor) : this()
    {
        _infoActor = infoActor;
    }

    public static Props CreateProps()
    {
        return Props.Create<ValidateMetadataHandlerActor>();
    }

    public static Props CreateProps(ICanTell infoActor)
    {
        return Props.Create(() => new ValidateMetadataHandlerActor(infoActor));
    }

    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");

        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");

        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

        base.PostStop();
    }

    private void Ready()
    {
        Receive((DomainValidateMetadata msg) =>
        {
            _log.Info(DomainValidateMetadata.Topic, "ExtractPath: " + msg.ExtractPath + " - Component: " + msg.ComponentName);

            HandleValidateMetadata(msg);
        });
    }

    private void HandleValidateMetadata(DomainValidateMetadata msg)
    {
        var request = new ScoopValidateManifests(msg.ExtractPath, msg.ComponentName);
        // Sender is read while the handler is still running, so the reply reaches the original
        // requester even though the continuation completes later on another thread.
        _infoActor
                    .Ask<Result<ScoopValidateManifests, Exception>>(request)
                    .ContinueWith(task =>
                    {
                        // Result rethrows if the Ask faulted or timed out. The piped task then
                        // fails, and the sender receives a failure status instead of a
                        // ValidatedMetadata event.
                        var result = task.Result;
                        // An error is classified only by its message text. A message containing
                        // "Corrupted" (case-sensitive) becomes CORRUPTED, and any other error
                        // becomes METADATA_MISSING.
                        if (result.IsOk)
                            return new DomainValidatedMetadata(msg.ComponentName, new InstallationDomain.Akka.Messages.Events.ValidMetadata());
                        else
                            if (result.Error.Message.Contains("Corrupted"))
                                return new DomainValidatedMetadata(msg.ComponentName, new InstallationDomain.Akka.Messages.Events.InvalidMetadata(InstallationDomain.Akka.Messages.Events.InvalidMetadataCode.CORRUPTED));
                            else
                                return new DomainValidatedMetadata(msg.ComponentName, new InstallationDomain.Akka.Messages.Events.InvalidMetadata(InstallationDomain.Akka.Messages.Events.InvalidMetadataCode.METADATA_MISSING));
                    })
                    .PipeTo(Sender);
    }
}
