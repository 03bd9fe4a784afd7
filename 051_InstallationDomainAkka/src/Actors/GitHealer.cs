/*
 * Watches the results of finished process sequences and repairs a broken Git configuration when
 * one of them reports it. In PreStart the actor subscribes through the cluster pub-sub mediator to
 * the ProcessSequenceExecuted topic, and it unsubscribes in PostStop. When a message arrives whose
 * successful output matches GitErrorRegex, it deletes the config file under the Scoop application
 * path, tells its parent GitHealed and stops itself.
 */
using System.Text.RegularExpressions;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.DependencyInjection;
using InstallationDomain.Akka.Features.Installation;
using InstallationDomain.Akka.Features.Installation.Services.Contract;
using Akka.Event;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Foundation.Collections.Generic;

namespace InstallationDomain.Akka.Actors;

internal sealed class GitHealer : ReceiveActor
{
    public const string Name = "GitHealer";

    public static Regex GitErrorRegex = new Regex("fatal: bad config line [0-9]+ in file .git/config");

    private readonly IInstallationActorFactory _actorFactory;
    private readonly IActorRef _mediator;
    private readonly ILoggingAdapter _log;
    private readonly StartProcessFactory _processFactory;
    private readonly string[] _topicsSubscribe = [nameof(ProcessSequenceExecuted)];
    private IActorRef _sender;

    public GitHealer(IInstallationActorFactory actorFactory)
    {
        _actorFactory = actorFactory;
        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _processFactory = new StartProcessFactory();
        Become(Healing);
    }

    /// <summary>
    /// Props come from Akka's DependencyResolver, so the IInstallationActorFactory constructor
    /// argument is supplied by the DI container.
    /// </summary>
    public static Props Props => DependencyResolver.For(Context.System).Props<GitHealer>();

    protected override void PreStart()
    {
        _topicsSubscribe.ForEach((topic) => _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach((topic) => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    private void Healing()
    {
        // Only events that are IsOk with non-null StandardOut are tested, and one match among them
        // is enough. Messages that fail this predicate are left unhandled by this Receive.
        Receive<ProcessSequenceExecuted>(msg => msg.Events
                .Where(x => x.IsOk && x.Ok.StandardOut != null)
                .Any(x => GitErrorRegex.IsMatch(x.Ok.StandardOut)),
            msg =>
            {
                _log.Info($"Starting healing Git Config");
                _sender = this.Sender;
                global::System.IO.File.Delete($"{Resource.SCOOP_APPLICATION_PATH}\\.git\\config");
                Context.Parent.Tell(new GitHealed());
                // The PoisonPill is queued after the parent is notified, so at most one healing
                // runs per actor instance, and stopping triggers the unsubscribe in PostStop.
                Self.Tell(PoisonPill.Instance);
            }
        );
    }
}
