/*
 * Routes display-info mapping requests to short-lived worker children and returns each result to
 * whoever asked. _workers links a request's CorrelationId to its original sender between the
 * forward and the reply; each reply removes that link, forwards the result and stops the worker
 * that sent it.
 */
using System;
using System.Collections.Generic;
using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation;
using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Commands;
using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events;
using SelreDor.UI.CrossCutting.Extensions;
using SelreDor.UI.Akka.Services.Contract;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDisplayInfo;

internal sealed class PackageDisplayInfoActor : ReceiveActor
{
    public const string NAME = nameof(PackageDisplayInfoActor);
    private readonly ISelreDorUIAkkaActorFactory _actorFactory;
    private readonly ILoggingAdapter _log;
    /// <summary>
    /// One entry per request in progress, added when a worker is created and removed when its reply
    /// is forwarded.
    /// </summary>
    private readonly IDictionary<Guid, IActorRef> _workers;

    public PackageDisplayInfoActor(ISelreDorUIAkkaActorFactory actorFactory)
    {
        _actorFactory = actorFactory.ThrowIfNull();
        _log = Context.GetLogger();
        _workers = new Dictionary<Guid, IActorRef>();
        Become(Ready);
    }

    public static Props CreateProps(ISelreDorUIAkkaActorFactory actorFactory) =>
        Props.Create<PackageDisplayInfoActor>(actorFactory);

    protected override void Unhandled(object message)
        => _log.Debug($"Message Unhandled {message.GetType().Name}");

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

    void Ready()
    {
        // Guards registered before the general handlers are tried first, so a request whose id is
        // already in progress is only logged and gets no reply.
        Receive<MapPackageDisplayInfo>(msg => _workers.ContainsKey(msg.CorrelationId),
                                       msg => _log.Info($"Already working for this requestor {msg.CorrelationId}")
        );

        Receive<MapPackageDisplayInfo>(msg =>
        {
            _log.Info(msg, Context.Sender);
            // A fresh worker per request; the message is told from inside this actor, so the
            // worker replies here, not to the requestor.
            var child = _actorFactory.CreateActor(PackageDisplayInfoMapActor.NAME, Context);
            _workers.Add(msg.CorrelationId, Sender);
            child.Tell(msg);
        });

        // A reply with an unknown id is logged and dropped, and its worker is not stopped.
        Receive<PackageDisplayInfoMapped>(msg => !_workers.ContainsKey(msg.CorrelationId),
                                          msg => _log.Info($"Requestor {msg.CorrelationId} not found.")
        );

        Receive<PackageDisplayInfoMapped>(msg =>
        {
            _log.Info(msg, Context.Sender);
            _ = _workers.TryGetValue(msg.CorrelationId, out var requestor);
            _ = _workers.Remove(msg.CorrelationId);
            requestor.Tell(msg);
            // Sender here is the worker that replied, so each worker serves one request.
            Context.Stop(Sender);
        });
    }
}
