/*
 * Routes package description mapping requests to short-lived worker actors and returns each result
 * to the actor that asked. For each new correlation ID it creates a PackageDescriptionMapActor
 * through the factory, records the requesting Sender in _workers and forwards the command. When
 * the mapped event comes back, it replies to that requestor, drops the entry and stops the worker
 * that sent it.
 */
using Akka.Actor;
using Akka.Event;

using Ixdalin.Foundation;

using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Commands;
using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.CrossCutting.Extensions;
namespace SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDescription;

internal sealed class PackageDescriptionActor : ReceiveActor {
    public const string NAME = "PackageDescriptionInfo";

    private readonly ISelreDorUIAkkaActorFactory _actorFactory;
    private readonly ILoggingAdapter _log;
    /// <summary>
    /// Maps a correlation ID to the requesting actor, not to the worker, while a request is in
    /// flight.
    /// </summary>
    private readonly IDictionary<Guid, IActorRef> _workers;

    public PackageDescriptionActor(ISelreDorUIAkkaActorFactory actorFactory) {
        _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
        _log = Logging.GetLogger(Context);
        _workers = new Dictionary<Guid, IActorRef>();

        Become(Ready);
    }

    public static Props CreateProps(ISelreDorUIAkkaActorFactory actorFactory) =>
        Props.Create(() => new PackageDescriptionActor(actorFactory));

    protected override void Unhandled(object message) {
        _log.Debug("Message Unhandled " + message.GetType().Name);
    }

    protected override void PreStart() {
        _log.Debug("Started.");

        base.PreStart();
    }

    protected override void PostStop() {
        _log.Debug("Stopped.");

        base.PostStop();
    }

    /// <summary>
    /// The guarded handlers come first because Akka tries Receive handlers in order. A repeated
    /// correlation ID is ignored, and a result with an unknown ID is logged and dropped.
    /// </summary>
    private void Ready() {
        Receive<MapPackageDescription>(msg => _workers.ContainsKey(msg.CorrelationId),
            msg => {
                _log.Info($"Already working for this requestor {msg.CorrelationId}");
            });

        Receive<MapPackageDescription>(msg => {
            _log.Info(msg, Context.Sender);

            var worker = _actorFactory.CreateActor(PackageDescriptionMapActor.NAME, Context);
            _workers.Add(msg.CorrelationId, Sender);

            // The command is sent from inside this actor, so the worker's reply comes back here
            // rather than to the requestor.
            worker.Tell(msg);
        });

        Receive<PackageDescriptionMapped>(msg => !_workers.ContainsKey(msg.CorrelationId),
            msg => {
                _log.Info($"Requestor {msg.CorrelationId} not found.");
            });

        Receive<PackageDescriptionMapped>(msg => {
            _log.Info(msg, Context.Sender);

            _workers.TryGetValue(msg.CorrelationId, out var worker);
            _workers.Remove(msg.CorrelationId);

            worker.Tell(msg);
            Context.Stop(Sender);
        });
    }
}
