using Akka.Actor;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;

/// <summary>
/// Looks up one stored drive and reports its connection status both on the bus and to the sender.
/// </summary>
internal sealed class NetworkDriveStatusCheckerActor : ReceiveActor
{
    private readonly INetworkDriveService _service;
    private readonly IComponentBus _bus;
    private readonly IPersistenceService _persistence;

    public NetworkDriveStatusCheckerActor(
        INetworkDriveService service,
        IComponentBus bus,
        IPersistenceService persistence)
    {
        _service = service;
        _bus = bus;
        _persistence = persistence;
        
        ReceiveAsync<GetNetworkDriveStatusQuery>(Handle);
    }

    /// <summary>
    /// If a query fails, UNKNOWN is still published for its id, so the row in the list gets a
    /// status.
    /// </summary>
    public override void AroundPreRestart(Exception? cause, object? message)
    {
        if (message is GetNetworkDriveStatusQuery query)
        {
            _bus.Publish(new NetworkDriveStatusObtained(
                    query.Id,
                    NetworkDriveStatus.UNKNOWN
                ));
        }
    }

    private async Task Handle(GetNetworkDriveStatusQuery msg)
    {
        var networkDrive = await _persistence.GetNetworkDriveAsync(msg.Id);
        // An id with no stored drive gets no reply and no bus message.
        if (networkDrive is null)
        {
            return;
        }
        
        // A drive without a letter (cleared by the unmap at start) is reported as DOWN, which the list remaps,
        // and the service is not asked.
        var networkDriveStatus = new NetworkDriveStatusObtained(
            msg.Id,
            string.IsNullOrWhiteSpace(networkDrive.DriveLetter)
                ? NetworkDriveStatus.DOWN
                : await _service.GetStatusAsync(new(networkDrive.DriveLetter), msg.CancellationToken)
        );
        
        _bus.Publish(networkDriveStatus);
        Sender.Tell(networkDriveStatus);
    }
}
