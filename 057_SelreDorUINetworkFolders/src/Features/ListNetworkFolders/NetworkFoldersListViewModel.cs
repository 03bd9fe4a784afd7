/*
 * Holds the list state behind the network folders component. Init subscribes to bus events and
 * asks ListNetworkFoldersActor for the folders, and the obtained list becomes
 * NetworkFolderViewModel rows. Status events update the matching row's connection flag, while
 * mapped and removed events rerun Init to reload. Every update raises PropertyChanged so the
 * component re-renders, and Dispose unsubscribes and cancels the pending query.
 */
using Akka.Actor;
using Akka.Hosting;
using SelreDor.Security.Akka.Authorization;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.DependencyInjection;
using SelreDor.UI.NetworkFolders.DTOs;
using SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;
using SelreDor.UI.NetworkFolders.Features.DeleteNetworkFolder;
using SelreDor.UI.NetworkFolders.Domain.ValueObjects;
using Microsoft.Extensions.Options;
using SelreDor.UI.NetworkFolders.Domain.Interfaces;
using SelreDor.UI.Resources;

namespace SelreDor.UI.NetworkFolders.Features.ListNetworkFolders;

internal sealed class NetworkFoldersListViewModel : INetworkFoldersListViewModel
{
    private readonly NetworkFoldersOptions _options;
    private readonly IActorRef _actor;
    private readonly IComponentBus _bus;

    private NetworkFolderViewModel[]? _networkFolders;
    /// <summary>
    /// Its token is passed with the folders query, and Dispose cancels it.
    /// </summary>
    private CancellationTokenSource? _cts;

    public NetworkFoldersListViewModel(IOptions<NetworkFoldersOptions> options,
        IRequiredActor<ListNetworkFoldersActor> actor, IComponentBus bus)
    {
        _options = options.Value;
        _actor = actor.ActorRef;
        _bus = bus;
    }
    public NetworkFolderViewModel[]? NetworkFolders
    {
        get => _networkFolders;
        private set { _networkFolders = value; PropertyChanged?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>
    /// Example: with MaxMappedFolders at 5, four folders leave adding enabled and five disable it.
    /// A null list while loading also disables it.
    /// </summary>
    public bool AddButtonDisabled
        => _networkFolders is null || _networkFolders.Length >= _options.MaxMappedFolders;

    public string? AddTooltipText
        => AddButtonDisabled
            ? NetworkFoldersResource.LIST_ADD_BUTTON_TOOLTIP_SECONDARY
            : NetworkFoldersResource.LIST_ADD_BUTTON_TOOLTIP;

    public void Init()
    {
        _cts = new();

        _bus.Subscribe<NetworkFoldersObtained>(OnNetworkFoldersObtained);
        _bus.Subscribe<NetworkFolderStatusObtained>(OnConnectionStatusChanged);
        _bus.Subscribe<NetworkFolderMapped>(OnNetworkFolderMapped);
        _bus.Subscribe<NetworkFolderRemoved>(OnNetworkFolderRemoved);

        // Assigned to the field, not the property, so no PropertyChanged fires here. The list
        // counts as loading until NetworkFoldersObtained arrives.
        _networkFolders = null;
        _actor.Tell(new GetNetworkFoldersQuery(_cts.Token));
    }

    private void OnNetworkFolderMapped(NetworkFolderMapped d) => Init();

    private void OnNetworkFolderRemoved(NetworkFolderRemoved d) => Init();

    private void OnNetworkFoldersObtained(NetworkFoldersObtained e)
    {
        NetworkFolders = e.NetworkFolders.Select(networkFolder =>
            new NetworkFolderViewModel(networkFolder.Id, networkFolder.Path, networkFolder.Username, networkFolder.DriveLetter))
                .ToArray();
    }

    private void OnConnectionStatusChanged(NetworkFolderStatusObtained e)
    {
        // Matches by drive letter value. If the list is not loaded yet or no row matches, nothing
        // changes, but PropertyChanged still fires.
        NetworkFolderViewModel? networkFolder = _networkFolders?.FirstOrDefault(x => e.DriveLetter.Value.Equals(x.DriveLetter));
        networkFolder?.SetConnectionStatus(e.Connected);

        PropertyChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler? PropertyChanged;

    public void Dispose()
    {
        // Calling Cancel on a CancellationTokenSource that is already disposed, for example on a
        // second Dispose, throws ObjectDisposedException, which is swallowed here.
        try
        {
            _bus.Unsubscribe<NetworkFoldersObtained>(OnNetworkFoldersObtained);
            _bus.Unsubscribe<NetworkFolderStatusObtained>(OnConnectionStatusChanged);
            _bus.Unsubscribe<NetworkFolderMapped>(OnNetworkFolderMapped);
            _bus.Unsubscribe<NetworkFolderRemoved>(OnNetworkFolderRemoved);

            _cts?.Cancel();
            _cts?.Dispose();
        }
        catch(ObjectDisposedException) { }
    }
}
