/*
 * Answers a GetNetworkFolderStatusQuery by awaiting the network drive service's status for that
 * drive letter. It then sends the resulting NetworkFolderStatusObtained both to the component bus
 * and back to the sender. If handling a query fails and the actor restarts, the restart hook
 * publishes UNKNOWN for that drive instead, so bus subscribers still get a status.
 */
using Akka.Actor;
using SelreDor.Security.Akka.Authorization;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.Domain.Interfaces;

namespace SelreDor.UI.NetworkFolders.Features.ListNetworkFolders;

sealed record GetNetworkFolderStatusQuery(Domain.ValueObjects.DriveLetter DriveLetter, CancellationToken CancellationToken);

sealed record NetworkFolderStatusObtained(Domain.ValueObjects.DriveLetter DriveLetter, NetworkFolderStatus Status) : IMessage
{
    public bool Connected => Status == NetworkFolderStatus.OK;
}

internal sealed class NetworkFolderStatusCheckerActor : ReceiveActor
{
    private readonly INetworkDriveService _service;
    private readonly IComponentBus _bus;

    public NetworkFolderStatusCheckerActor(INetworkDriveService service, IComponentBus bus)
    {
        _service = service;
        _bus = bus;

        ReceiveAsync<GetNetworkFolderStatusQuery>(Handle);
    }

    /// <summary>
    /// On failure the sender gets no reply; only the bus sees the UNKNOWN status.
    /// </summary>
    public override void AroundPreRestart(Exception cause, object message)
    {
        if (message is GetNetworkFolderStatusQuery msg)
            _bus.Publish(new NetworkFolderStatusObtained(msg.DriveLetter, NetworkFolderStatus.UNKNOWN));
    }

    private async Task Handle(GetNetworkFolderStatusQuery msg)
    {
        NetworkFolderStatus status = await _service.GetStatusAsync(msg.DriveLetter, msg.CancellationToken);
        NetworkFolderStatusObtained e = new(msg.DriveLetter, status);

        _bus.Publish(e);
        Sender.Tell(e);
    }
}
