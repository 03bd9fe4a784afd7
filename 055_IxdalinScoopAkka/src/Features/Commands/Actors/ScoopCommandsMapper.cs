/*
 * Subscribes through the cluster's distributed pub-sub mediator to the MapScoopExecutableCommands
 * topic, turns each requested ScoopCommand into one or more PowerShell-ready
 * ScoopExecutableCommand records via ScoopCommandFactory, and publishes them as a
 * MappedScoopExecutableCommands event on that event's topic. Before mapping, syncBucket requests
 * get the local manifest path appended to their arguments, so the factory sees both source and
 * target. Subscriptions are made in PreStart and withdrawn in PostStop from the same topic list.
 */
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Scoop.Akka.Extensions;
using Ixdalin.Scoop.Akka.Features.Commands.DTO;
using Ixdalin.Scoop.Akka.Features.Commands.Messages.Commands;
using Ixdalin.Scoop.Akka.Features.Commands.Messages.Events;
using Ixdalin.Scoop.Akka.Features.Manifest.Configurations;
using Ixdalin.Scoop.Akka.Services.Contract;
using Microsoft.Extensions.Options;

namespace Ixdalin.Scoop.Akka.Features.Commands.Actors;

public class ScoopCommandsMapper : ReceiveActor
{
    public const string Name = "ScoopCommandsMapper";
    private readonly ILoggingAdapter _log;

    /// <summary>
    /// Shared by PreStart and PostStop, so every topic subscribed is also unsubscribed.
    /// </summary>
    private readonly string[] _topicsSubscribe = [
        MapScoopExecutableCommands.TOPIC
    ];
    private readonly ScoopOptions _options;
    private readonly IManifestsRepository _manifestsRepository;
    private readonly IActorRef _mediator;

    public ScoopCommandsMapper(IOptions<ScoopOptions> options, IManifestsRepository manifestsRepository)
    {
        _log = Context.GetLogger();
        _options = options.Value;
        _manifestsRepository = manifestsRepository;
        // Both subscriptions and the outgoing event go through this mediator rather than a direct
        // reply to Sender.
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        Receive<MapScoopExecutableCommands>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // The sequence is materialized here, so command generation, the manifest path lookup
            // and argument indexing run once, in this handler.
            // Any resulting exceptions surface here.
            var commands = msg.Commands.SelectMany(command =>
                ScoopCommandFactory.GenerateScoopExecutableCommand(
                    command.Command,
                    EnrichArguments(command.Command, command.Arguments),
                    command.ComponentName)
            ).ToArray();
            // Reusing the request's correlation id lets subscribers pair the mapped event with the
            // request that produced it.
            var commandResponse = new MappedScoopExecutableCommands(msg.CorrelationId, commands);
            _mediator.Tell(new Publish(MappedScoopExecutableCommands.TOPIC, commandResponse));
        });
    }

    /// <summary>
    /// For syncBucket the factory reads arguments[0] as the source and arguments[1] as the target
    /// path, so the local manifest path is appended as the second element, e.g. ["src"] becomes
    /// ["src", localPath]. A new array is built; other command types return the input unchanged.
    /// </summary>
    private string[] EnrichArguments(ScoopCommandType scoopCommandType, string[] arguments)
    {
        return scoopCommandType == ScoopCommandType.syncBucket ? [.. arguments, _manifestsRepository.GetLocalManifestPath(_options.BucketPath)] : arguments;
    }

    /// <summary>
    /// Passes options and repository positionally to the constructor above.
    /// </summary>
    public static Props CreateProps(IOptions<ScoopOptions> options, IManifestsRepository manifestsRepository)
    {
        return Props.Create<ScoopCommandsMapper>(options, manifestsRepository);
    }

    protected override void PreStart()
    {
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Subscribe(topic, Self));
        });
        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Unsubscribe(topic, Self));
        });
        base.PostStop();
    }
}
