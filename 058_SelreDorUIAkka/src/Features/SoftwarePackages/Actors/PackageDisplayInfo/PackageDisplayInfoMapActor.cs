/*
 * Worker that parses one display-info text through IPackageDisplayInfoService and replies with the
 * result under the request's CorrelationId. If parsing throws, the restart hook still sends a
 * failure reply, so the coordinator can pass an error on instead of leaving the requestor to time
 * out.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation;
using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Commands;
using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events;
using SelreDor.UI.Akka.Features.SoftwarePackages.Services.Contract;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDisplayInfo;

internal class PackageDisplayInfoMapActor : ReceiveActor
{
    public const string NAME = nameof(PackageDisplayInfoMapActor);
    private readonly IPackageDisplayInfoService _packageDisplayInfoService;
    private readonly ILoggingAdapter _log;

    public PackageDisplayInfoMapActor(IPackageDisplayInfoService packageDísplayInfoService)
    {
        _packageDisplayInfoService = packageDísplayInfoService.ThrowIfNull();
        _log = Context.GetLogger();
        Become(Ready);
    }

    public static Props CreateProps(IPackageDisplayInfoService packageDisplayInfoService) =>
        Props.Create<PackageDisplayInfoMapActor>(packageDisplayInfoService);

    protected override void Unhandled(object message)
        => _log.Debug($"Message Unhandled {message.GetType().Name}");

    protected override void PreStart() => _log.Debug("started.");

    protected override void PostStop() => _log.Debug("stopped.");

    /// <summary>
    /// Runs when the actor is restarted after a failure; only a failing MapPackageDisplayInfo
    /// produces a reply, with the exception message wrapped in MapPackageDisplayInfoFailed.
    /// </summary>
    protected override void PreRestart(System.Exception cause, object message)
    {
        if (message is MapPackageDisplayInfo msg)
        {
            Sender.Tell(new PackageDisplayInfoMapped(msg.CorrelationId, new MapPackageDisplayInfoFailed(cause.Message)));
        }
        base.PreRestart(cause, message);
    }

    void Ready() => Receive<MapPackageDisplayInfo>(msg =>
    {
        // The service's result is passed on unchanged; whether it holds a representation or an
        // error is left to the requestor.
        var packageDisplayInfoRepresentation = _packageDisplayInfoService.ParsePackageDisplayInfoValues(msg.Content);
        Sender.Tell(new PackageDisplayInfoMapped(msg.CorrelationId, packageDisplayInfoRepresentation));
    });
}
