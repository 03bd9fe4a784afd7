/*
 * Keeps the persisted network drive list in memory, publishes it on the component bus and polls
 * each drive's status on a periodic timer. Construction handles only remapping: RemapNetworkDrives
 * asks the delete worker to unmap a range of letters, and the NetworkDrivesUnmapped reply clears
 * stored letters, switches to Ready and queues a GetNetworkDrivesQuery. In Ready, loading the list
 * starts the timer, each tick sends status queries, and a DOWN status with a retrievable secret
 * sends one map command per drive, tracked in _mapping until NetworkDriveMapped arrives. Only one
 * lost connection at a time is reported, held in _connectionLost.
 */
using Akka.Actor;
using Akka.Hosting;
using Akka.Util.Internal;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.DependencyInjection;
using SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;
using SelreDor.UI.NetworkFolders.Features.DeleteNetworkDrive;
using SelreDor.Security.Akka.Actors.Contracts;
using SelreDor.Security.Akka.Features.Vault.Actors;
using Microsoft.Extensions.Options;
using SelreDor.UI.NetworkFolders.Abstractions.DTOs;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;

internal sealed class ListNetworkDrivesActor : ReceiveActor, IWithTimers
{
    private const string TIMER_KEY = "status-checker";
    /// <summary>
    /// Ids with a map command still outstanding; a scan skips them, and a repeated DOWN status
    /// sends no further command until NetworkDriveMapped removes the id.
    /// </summary>
    private readonly HashSet<Guid> _mapping = new();
    private readonly NetworkDrivesOptions _options;
    private readonly IPersistenceService _persistence;
    private readonly IRequiredActor<NetworkDriveStatusCheckerActor> _statusWorker;
    private readonly IRequiredActor<NetworkDriveConfiguratorActor> _networkDriveConfigurator;
    private readonly IRequiredActor<DeleteNetworkDriveActor> _deleteWorker;
    private readonly IRequiredActor<ISecurityManager> _securityManager;
    private readonly IComponentBus _bus;
    private HashSet<NetworkDriveDto> _networkFolders = [];
    /// <summary>
    /// The single drive currently reported as disconnected; other drives failing while it is set
    /// raise no lost event.
    /// </summary>
    private NetworkDriveDto? _connectionLost;

    public ListNetworkDrivesActor(
        IPersistenceService persistence,
        IOptions<NetworkDrivesOptions> options,
        IRequiredActor<NetworkDriveStatusCheckerActor> statusWorker,
        IRequiredActor<NetworkDriveConfiguratorActor> configuratorWorker,
        IRequiredActor<DeleteNetworkDriveActor>deleteWorker,
        IRequiredActor<ISecurityManager> securityManager,
        IComponentBus bus)
    {
        _persistence = persistence;
        _statusWorker = statusWorker;
        _networkDriveConfigurator = configuratorWorker;
        _deleteWorker = deleteWorker;
        _securityManager = securityManager;
        _bus = bus;
        _options = options.Value;
        Receive<RemapNetworkDrives>(Handle);
        ReceiveAsync<NetworkDrivesUnmapped>(Handle);
    }

    /// <summary>
    /// Assigned by Akka because the actor implements IWithTimers, before any message is handled.
    /// </summary>
    public ITimerScheduler Timers { get; set; } = null!;

    /// <summary>
    /// If the failed message was a load query, bus subscribers still get an empty
    /// NetworkDrivesObtained. The self-sent query waits in the mailbox and is handled by the new
    /// instance after PostRestart has switched it to Ready.
    /// </summary>
    public override void AroundPreRestart(Exception cause, object message)
    {
        if(message is GetNetworkDrivesQuery)
        {
            _bus.Publish(new NetworkDrivesObtained([]));
        }
        Become(Ready);
        Self.Tell(new GetNetworkDrivesQuery(CancellationToken.None));
    }

    protected override void PostRestart(Exception reason)
    {
        base.PostRestart(reason);
        // A restarted instance runs the constructor again, which registers only the remap
        // handlers, so Ready must be entered here for queries and status messages to be handled.
        Become(Ready);
    }

    private void Handle(RemapNetworkDrives c)
    {
        // Builds one DriveLetter per letter from FirstDriveLetter through 'Z' inclusive; for 'E'
        // the count is 'Z' - 'E' + 1 = 22, giving E to Z.
        _deleteWorker.ActorRef.Tell(new TryUnmapNetworkDrives(Enumerable.Range(_options.FirstDriveLetter, 'Z' - _options.FirstDriveLetter + 1).Select(d => new DriveLetter((char)d))));
    }

    private async Task Handle(NetworkDrivesUnmapped c)
    {
        var networkDrives = await _persistence.GetNetworkDrivesAsync();
        foreach (var drive in networkDrives)
        {
            var secret = await _securityManager.ActorRef.Ask<SecretRetrievedEvent>(new RetreiveSecretCommand(drive.Id.ToString()));
            if (!secret.Success)
            {
                networkDrives.Remove(drive);
            }
        }
        // With letters cleared and saved, every remaining stored drive is recorded as unmapped
        // before the list is reloaded.
        networkDrives.ForEach(x => x.DriveLetter = null);
        await _persistence.SaveNetworkDrivesAsync(networkDrives);
        // Become replaces the constructor's handlers, so RemapNetworkDrives is no longer handled
        // after this point.
        Become(Ready);
        Self.Tell(new GetNetworkDrivesQuery(CancellationToken.None));
    }

    private void Ready()
    {
        ReceiveAsync<GetNetworkDrivesQuery>(Handle);
        Receive<ScanNetworkFoldersStatus>(Handle);
        ReceiveAsync<NetworkDriveStatusObtained>(Handle);
        Receive<NetworkDriveMapped>(Handle);
    }

    /// <summary>
    /// Replaces the cached set that ScanNetworkFoldersStatus iterates, then starts or restarts
    /// polling.
    /// </summary>
    private async Task Handle(GetNetworkDrivesQuery msg)
    {
        _networkFolders = await _persistence.GetNetworkDrivesAsync();
        _bus.Publish(new NetworkDrivesObtained(_networkFolders));

        InitPooling();
    }

    private void Handle(ScanNetworkFoldersStatus c)
    {
        // With nothing to poll the timer is cancelled; only a later load query or a successful
        // mapping starts it again.
        if (0.Equals(_networkFolders.Count))
        {
            Timers.Cancel(TIMER_KEY);
            return;
        }

        foreach (var networkDrive in _networkFolders)
        {
            if (_mapping.Contains(networkDrive.Id))
            {
                continue;
            }

            // Each status query carries its own token that cancels after 10 seconds.
            var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            var query = new GetNetworkDriveStatusQuery(networkDrive.Id, cts.Token);
            _statusWorker.ActorRef.Tell(query);
        }
    }

    private async Task Handle(NetworkDriveStatusObtained msg)
    {
        var persistedNetworkDrive = await _persistence.GetNetworkDriveAsync(msg.Id);
        // Status replies for ids that are no longer persisted are ignored.
        if (persistedNetworkDrive is not null)
        {
            // A connected drive matters only if it is the one tracked as lost; that clears the
            // tracker and announces reconnection, and no remap is attempted.
            if (msg.Connected)
            {
                if (_connectionLost is not null && _connectionLost.Id.Equals(persistedNetworkDrive.Id))
                {
                    _bus.Publish(new NetworkDriveConnectionReestablished(persistedNetworkDrive.Path));
                    _connectionLost = null;
                }

                return;
            }
            else
            {
                // The first disconnected drive becomes the tracked one; the lost event is then
                // published again on each failing check of that same drive.
                if (_connectionLost is null)
                {
                    _connectionLost = persistedNetworkDrive;
                }

                if (_connectionLost.Id.Equals(persistedNetworkDrive.Id))
                {
                    _bus.Publish(new NetworkDriveConnectionLost(persistedNetworkDrive.Path));
                }
            }

            // Remapping is tried only for DOWN status and only when the drive's secret can be
            // retrieved; otherwise the drive stays down until the next tick.
            if (NetworkDriveStatus.DOWN.Equals(msg.Status))
            {
                var secret = await _securityManager.ActorRef.Ask<SecretRetrievedEvent>(new RetreiveSecretCommand(persistedNetworkDrive.Id.ToString()));
                if (secret.Success)
                {
                    var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));
                    // A cancelled mapping sends no reply, so the timeout itself releases the id.
                    var self = Self;
                    cts.Token.Register(() => self.Tell(new NetworkDriveMapped(msg.Id, NetworkConnectionResult.Failure(ConnectionError.UNKNOWN))));
                    var command = new MapNetworkDrive(
                        persistedNetworkDrive.Id,
                        new NetworkPath(persistedNetworkDrive.Path),
                        new NetworkCredentials(persistedNetworkDrive.Username, secret.Secret),
                        true,
                        cts.Token);
                    
                    // HashSet.Add returns false when the id is already mapping, which keeps
                    // duplicate map commands from being sent.
                    if (_mapping.Add(msg.Id))
                    {
                        _networkDriveConfigurator.ActorRef.Tell(command);
                    }
                }
            }
        }
    }

    private void Handle(NetworkDriveMapped msg)
    {
        // Any result, including the failure sent by the 20-second timeout, frees the id for the
        // next scan; only a successful mapping also restarts polling.
        _mapping.Remove(msg.Id);

        if (!msg.Result.Connected)
        {
            return;
        }

        InitPooling();
    }

    private void InitPooling()
    {
        // Starting a timer under the same key replaces the running one; the zero initial delay
        // makes the first scan happen at once, and later scans follow every Pooling interval.
        Timers.StartPeriodicTimer(TIMER_KEY, ScanNetworkFoldersStatus.Instance, TimeSpan.Zero, _options.Pooling);
    }

    /// <summary>
    /// Timer payload exposed as one shared instance through Instance; the private constructor keeps
    /// other code from creating copies.
    /// </summary>
    private sealed record ScanNetworkFoldersStatus
    {
        private static ScanNetworkFoldersStatus? _instance;

        private ScanNetworkFoldersStatus()
        {
        }

        public static ScanNetworkFoldersStatus Instance => _instance ??= new ScanNetworkFoldersStatus();
    }
}
