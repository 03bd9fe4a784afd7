/*
 * Holds the state of the network drive list page and raises PropertyChanged so the view redraws.
 * Init subscribes to four bus messages, clears the list and tells ListNetworkDrivesActor to load
 * the drives. The list comes back as a NetworkDrivesObtained bus message, and each row's status
 * arrives later as NetworkDriveStatusObtained. Mapping or removing a drive runs Init again and
 * reloads the list, and Dispose unsubscribes and cancels the query token.
 */
using Akka.Actor;
using Akka.Hosting;
using Microsoft.Extensions.Options;
using SelreDor.UI.NetworkFolders.DependencyInjection;
using SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;
using SelreDor.UI.NetworkFolders.Features.DeleteNetworkDrive;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.Abstractions.DTOs;
using SelreDor.UI.Resources;

namespace SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;

internal sealed class NetworkDrivesListViewModel : INetworkDrivesListViewModel, IDisposable
{
    private readonly NetworkDrivesOptions _options;
    private readonly IActorRef _actor;
    private readonly IComponentBus _bus;
    private NetworkDriveViewModel[]? _networkDrives;
    private CancellationTokenSource? _cts;
    
    public NetworkDrivesListViewModel(
            IOptions<NetworkDrivesOptions> options,
            IRequiredActor<ListNetworkDrivesActor> actor,
            IComponentBus bus)
    {
        _options = options.Value;
        _actor = actor.ActorRef;
        _bus = bus;
    }

    public NetworkDriveViewModel[]? NetworkDrives
    {
        get => _networkDrives;

        private set
        {
            _networkDrives = value;
            PropertyChanged?.Invoke(this, EventArgs.Empty);
        }
    }
    
    /// <summary>
    /// Disabled while the list is loading (null) or full: with MaxMappedFolders set to 3 and three
    /// drives, 3 &gt;= 3 disables the button.
    /// </summary>
    public bool AddButtonDisabled =>
        _networkDrives is null ||
        _networkDrives.Length >= _options.MaxMappedFolders;

    public string AddTooltipText =>
        AddButtonDisabled is false
            ? NetworkFoldersResource.LIST_ADD_BUTTON_TOOLTIP
            : NetworkFoldersResource.LIST_ADD_BUTTON_TOOLTIP_SECONDARY;
        
    public void Init()
    {
        _cts = new();
        _bus.Subscribe<NetworkDrivesObtained>(OnNetworkDrivesObtained);
        _bus.Subscribe<NetworkDriveStatusObtained>(OnConnectionStatusChanged);
        _bus.Subscribe<NetworkDriveMapped>(OnNetworkDriveMapped);
        _bus.Subscribe<NetworkDriveRemoved>(OnNetworkDriveRemoved);

        // Set through the field rather than the property, so no PropertyChanged is raised here;
        // the add button reads as disabled until the list arrives.
        _networkDrives = null;
        _actor.Tell(new GetNetworkDrivesQuery(_cts.Token));
    }

    private void OnNetworkDriveMapped(NetworkDriveMapped c)
    {
        Init();
    }

    private void OnNetworkDriveRemoved(NetworkDriveRemoved c)
    {
        Init();
    }
    
    private void OnNetworkDrivesObtained(NetworkDrivesObtained e)
    {
        NetworkDrives = e.NetworkDrives.Select(networkDrive => new NetworkDriveViewModel(
                networkDrive.Id,
                networkDrive.Path,
                networkDrive.Username,
                networkDrive.DriveLetter
            ))
            .ToArray();
    }

    /// <summary>
    /// Rows are changed in place, so the NetworkDrives setter never runs and the event is raised by
    /// hand. A status for an unknown id, or one arriving before the list, changes nothing but still
    /// raises the event.
    /// </summary>
    private void OnConnectionStatusChanged(NetworkDriveStatusObtained e)
    {
        var networkDrive = _networkDrives?.FirstOrDefault(x => e.Id.Equals(x.Id));
        networkDrive?.SetConnectionStatus(e.Connected);
        
        PropertyChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler? PropertyChanged;
    
    public void Dispose()
    {
        try
        {
            _bus.Unsubscribe<NetworkDrivesObtained>(OnNetworkDrivesObtained);
            _bus.Unsubscribe<NetworkDriveStatusObtained>(OnConnectionStatusChanged);
            _bus.Unsubscribe<NetworkDriveMapped>(OnNetworkDriveMapped);
            _bus.Unsubscribe<NetworkDriveRemoved>(OnNetworkDriveRemoved);

            // On a second Dispose, the already disposed token source can throw
            // ObjectDisposedException, which the catch swallows.
            _cts?.Cancel();
            _cts?.Dispose();
        }
        catch (ObjectDisposedException) { }
    }
}
