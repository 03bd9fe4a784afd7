/*
 * Turns installed-package results published on the cluster pub-sub topic into work for two child
 * actors. On start it subscribes to MappedPackagesInstalled.TOPIC through the distributed pub-sub
 * mediator, and on stop it unsubscribes, so results arrive only while the actor is alive. Each
 * MappedPackagesInstalled is logged and then routed. An error outcome or an empty package list
 * goes straight to the notification child as a PackagesInstalledMapped. A non-empty list is
 * converted to PackageItem values and sent to the filter child.
 */
using System.Collections.Immutable;

using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Hosting;

using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.SelreDor.SDK.Extensions;
using Ixdalin.SelreDor.SDK.Features.Software.Actors;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;

using SelreDor.UI.Akka.Features.Notification.Services.Contract;
using SelreDor.UI.Akka.Features.SoftwarePackages.DTOs;
using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events;
using SelreDor.UI.Akka.Services.Contract;

namespace SelreDor.UI.Akka.SDK.Actors;

internal sealed partial class InstalledPackagesMapActor
    : ReceiveActor
{
    public const string NAME = "InstalledPackagesMapActor";

    private readonly IActorRef                _mediator;
    private readonly IActorRef                _packagesInstalledMapper;
    private readonly ISelreDorUIAkkaActorFactory _actorFactory;
    private readonly INotificationActorFactory _notifyActorFactory;
    private readonly ILoggingAdapter          _log;
    private readonly IActorRef                _filterActor;
    private readonly IActorRef                _notifyActor;
    /// <summary>
    /// Topics joined in PreStart and left in PostStop; adding a topic here also needs a matching
    /// Receive in Ready for its messages to be handled.
    /// </summary>
    private readonly string[]                 _topicsSubscribe = [MappedPackagesInstalled.TOPIC];

    public InstalledPackagesMapActor(
        ISelreDorUIAkkaActorFactory          actorFactory,
        INotificationActorFactory          notifyActorFactory,
        IRequiredActor<PackagesInstalledMapper> packagesInstalledMapper)
    {
        _actorFactory          = Ixdalin.Foundation.ObjectExtensions.ThrowIfNull(actorFactory);
        _notifyActorFactory    = Ixdalin.Foundation.ObjectExtensions.ThrowIfNull(notifyActorFactory);
        _packagesInstalledMapper= packagesInstalledMapper.ActorRef;
        _log                   = Context.GetLogger();

        _mediator        = DistributedPubSub.Get(Context.System).Mediator;
        // Both children are created under this actor's context, so they stop with it; their fixed
        // names allow only one of each under this parent.
        _filterActor     = _actorFactory.CreateActor("FilterPackageActor", Context);
        _notifyActor     = _notifyActorFactory.CreateActor("NotifyActor", Context);

        // Ready registers the only Receive handler, so any message type other than
        // MappedPackagesInstalled ends up in Unhandled.
        Become(Ready);
    }

    public static Props CreateProps(
        ISelreDorUIAkkaActorFactory actorFactory,
        INotificationActorFactory notifyActorFactory,
        IRequiredActor<PackagesInstalledMapper> packagesInstalledMapper)
    {
        return Props.Create(() => new InstalledPackagesMapActor(actorFactory, notifyActorFactory, packagesInstalledMapper));
    }

    protected override void Unhandled(object message)
    {
        // Because base is not called, unmatched messages are only logged at debug level instead of
        // being published as UnhandledMessage.
        _log.Debug("Message Unhandled " + message.GetType().Name);
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Subscribe(topic, Self));
        });
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Unsubscribe(topic, Self));
        });
        base.PostStop();
    }

    private void HandleMappedPackagesInstalled(MappedPackagesInstalled msg)
    {
        // The error case is checked first, so Ok is only read once the outcome is known to be
        // successful.
        if (!msg.Outcome.IsOk)
        {
            _log.Warning($"Error on new set of installed packages: {msg.Outcome.Error?.Message}");

            var notify = new PackagesInstalledMapped(msg.Outcome.Error);
            _notifyActor.Tell(notify);

            return;
        }
        else if (!msg.Outcome.Ok.Any())
        {
            _log.Warning("Installed packages empty");

            // An empty result still produces a notification, carrying an empty list, so the
            // receiver sees an outcome; the filter child is not told in this case.
            var notify = new PackagesInstalledMapped(new List<SelreDor.UI.Akka.Features.SoftwarePackages.Actors.FilterPackageActor.SoftwarePackageInstalled>());
            _notifyActor.Tell(notify);

            return;
        }

        // Only Name and Version are carried over. For example, three installed packages become a
        // three-element list that reaches the filter child as one message.
        var packagesInstalled = new List<PackageItem>();
        msg.Outcome.Ok.ForEach(package =>
        {
            packagesInstalled.Add(new PackageItem(package.Name, package.Version));
        });

        _filterActor.Tell(packagesInstalled);
    }

    private void Ready()
    {
        Receive<MappedPackagesInstalled>(OnMappedPackagesInstalled);
    }

    private void OnMappedPackagesInstalled(MappedPackagesInstalled msg)
    {
        _log.ReceiveMessageInfo(NAME, msg, Sender);

        HandleMappedPackagesInstalled(msg);
    }
}
