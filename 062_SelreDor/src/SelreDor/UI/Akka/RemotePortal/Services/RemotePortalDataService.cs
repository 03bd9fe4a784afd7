/*
 * Implements ICloudData by sending each request to the mapper actor as a MapUserCompanies command
 * with a new Guid correlation id. It returns without waiting; the outcome is published later on
 * the actor system's event stream.
 */
using Akka.Actor;
using Akka.Hosting;
using SelreDor.UI.Akka.Features.CloudProvider.Messages.Command;
using SelreDor.UI.Domain.Contract;
using SelreDor.UI.Akka.RemotePortal.Actors;

namespace SelreDor.UI.Akka.RemotePortal.Services;

internal sealed class RemotePortalDataService : ICloudData
{
    private readonly IActorRef _remotePortalMapper;

    public RemotePortalDataService(IRequiredActor<SelreDorUIRemotePortalMapper> remotePortalMapper)
    {
        _remotePortalMapper = remotePortalMapper.ActorRef;
    }

    public void RequestUserCompanies(
        string username,
        string password)
    {
        MapUserCompanies m = new(
            Guid.NewGuid(),
            username,
            password);

        _remotePortalMapper.Tell(m);
    }
}
