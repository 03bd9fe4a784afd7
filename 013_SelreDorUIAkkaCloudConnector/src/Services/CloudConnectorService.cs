/*
 * Turns ICloudProvider calls into fire-and-forget commands for the CloudConnectorManager actor:
 * each method builds one command tagged with a fresh Guid and sends it with Tell, so callers get
 * no reply or confirmation.
 */
using Akka.Actor;
using Akka.Hosting;
using Ixdalin.CloudConnector.Akka.Actors;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Messages.Commands;
using SelreDor.UI.Domain.Contract;

namespace SelreDor.UI.Akka.CloudConnector.Services;

public sealed class CloudConnectorService : ICloudProvider
{
    private readonly IActorRef _cloudActor;

    public CloudConnectorService(IRequiredActor<CloudConnectorManager> cloudActor)
    {
        // The actor reference is taken once at construction and reused by every method.
        _cloudActor = cloudActor.ActorRef;
    }

    public void RegisterDIP(string userId, string password, string companyId)
    {
        // The credentials go into the command exactly as passed; nothing here checks them for null
        // or empty.
        var command = new RegisterDevice(Guid.NewGuid(), userId, password, companyId);
        _cloudActor.Tell(command);
    }

    public void UnregisterDIP()
    {
        var command = new UnregisterDevice(Guid.NewGuid());
        _cloudActor.Tell(command);
    }

    public void GetRemoteId()
    {
        var command = new MapRemoteInfo(Guid.NewGuid());
        _cloudActor.Tell(command);
    }

    public void GetProvisionStatus()
    {
        var command = new FetchRegistrationStatus(Guid.NewGuid());
        _cloudActor.Tell(command);
    }
}
