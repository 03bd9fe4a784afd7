/*
 * Maps a list of dependency component names to validated install commands. On MapDependencies it
 * records each name with its input position, publishes a ValidateMetadata for each name through
 * the distributed pub-sub mediator, and switches to processing. Valid metadata starts a child
 * command validator with an install command. Invalid metadata and each validator reply add one
 * entry to the collected results. When the entry count equals the dependency count, the successful
 * commands go back to the original sender in input order and the actor returns to Ready.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Messages.Commands;
using InstallationDomain.Akka.Messages.Events;
using InstallationDomain.Akka.Services.Contract;
using SharedDomain.Messages.Commands;
using static Ixdalin.Foundation.Result;

namespace InstallationDomain.Akka.Actors;

public sealed class DependenciesActor : ReceiveActor
{
    public const string Name = "DependenciesActor";

    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    private readonly IInstallationActorFactory _actorFactory;

    private readonly TimeSpan _timeout;
    private IActorRef? _sender;

    private int _order;
    private IDictionary<string, int>? _dependencies;
    private List<DependencyCommand>? _dependenciesCommands;

    public DependenciesActor(IInstallationActorFactory actorFactory)
    {
        _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        _timeout = TimeSpan.FromSeconds(10);

        Become(Ready);
    }

    public static Props CreateProps(IInstallationActorFactory actorFactory) =>
        Props.Create<DependenciesActor>(actorFactory);

    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name , "Message Unhandle");
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        base.PostStop();
    }

    private void Ready()
    {
        Receive<MapDependencies>(msg =>
        {
            {
                _log.Info(nameof(MapDependencies), string.Empty);
                _sender = Sender;

                _order = 0;
                _dependencies = new Dictionary<string, int>();
                _dependenciesCommands = new List<DependencyCommand>();

                Become(ProcessingDependencies);

                // With an empty list nothing is published, so the completion check is run
                // directly after the loop.
                msg.Dependencies.ForEach(dependency =>
                {
                    // Positions start at 0, so ["a","b"] gives a→0 and b→1; Dictionary.Add throws
                    // if the same name appears twice.
                    _dependencies.Add(dependency, _order++);

                    _mediator.Tell(new Publish(nameof(ValidateMetadata), new ValidateMetadata(dependency), sendOneMessageToEachGroup: false));
                });

                // With an empty list both counts are 0, so an empty MappedDependencies is sent at
                // once and the actor goes back to Ready.
                CheckAllDependenciesValidated();
            }
        });
    }

    private void ProcessingDependencies()
    {
        // Two filtered handlers for the same message type split error results from ok results; a
        // message matching neither goes to Unhandled.
        Receive<ValidatedMetadata>(new Predicate<ValidatedMetadata>(msg => msg.Info.IsError), HandleInvalidMetadata);
        Receive<ValidatedMetadata>(new Predicate<ValidatedMetadata>(msg => msg.Info.IsOk), HandleValidMetadata);
        Receive<ValidatedCommand>(HandleValidatedCommand);
    }

    private void CheckAllDependenciesValidated()
    {
        {
            // Completion is judged by count alone: the reply is sent once as many result entries
            // exist as names were recorded.
            if (_dependenciesCommands.Count.Equals(_dependencies.Count))
            {
                // Failed entries are dropped, so the reply can hold fewer commands than
                // dependencies; sorting by order restores input sequence regardless of the order
                // in which replies arrived.
                var validatedCommands =
                    _dependenciesCommands
                        .FindAll(command => command.info.IsOk)
                        .OrderBy(command => command.order)
                        .Select(commad => commad.info.Ok);

                _sender.Tell(new MappedDependencies(validatedCommands));

                Become(Ready);
            }
        }
    }

    private record DependencyCommand(int order, Result<SelreDorCommand, Exception> info);

    private void HandleInvalidMetadata(ValidatedMetadata msg)
    {
        _log.Error(nameof(ValidatedMetadata), "Files Invalid from dependency: " + msg.ComponentName);

        // If the name is unknown, TryGetValue leaves order at 0.
        _dependencies.TryGetValue(msg.ComponentName, out var order);
        _dependenciesCommands.Add(new DependencyCommand(order, Error<SelreDorCommand, Exception>(new Exception("Files Invalid"))));

        CheckAllDependenciesValidated();
    }

    private void HandleValidMetadata(ValidatedMetadata msg)
    {
        _log.Info(nameof(ValidatedMetadata), "Files Valid");

        var validateCommand = new ValidateCommand(new SelreDorCommand(Guid.NewGuid(), CommandType.install, msg.ComponentName, string.Empty, new SharedDomain.Timeout()));
        // A new validator child is created for each valid dependency; HandleValidatedCommand stops
        // it through Sender when it replies.
        _actorFactory.CreateActor("CommandValidatorActor", Context).Tell(validateCommand);
    }

    private void HandleValidatedCommand(ValidatedCommand msg)
    {
        _log.Info(nameof(ValidatedCommand), string.Empty);

        // The replying validator child is stopped before its result is recorded.
        Context.Stop(Sender);
        if (msg.Info.IsOk)
        {
            _dependencies.TryGetValue(msg.Info.Ok.Command.ComponentName, out var order2);
            _dependenciesCommands.Add(new DependencyCommand(order2, Ok<SelreDorCommand, Exception>(msg.Info.Ok.Command)));
        }
        else
        {
            // Order 0 does not matter here because error entries are filtered out before ordering.
            _dependenciesCommands.Add(new DependencyCommand(0, Error<SelreDorCommand, Exception>(new Exception("Invalid Command"))));
        }
        CheckAllDependenciesValidated();
    }
}
