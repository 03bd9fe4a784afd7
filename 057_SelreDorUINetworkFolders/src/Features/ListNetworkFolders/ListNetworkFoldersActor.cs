/*
 * Keeps the configured network folders, publishes them on the component bus and polls each
 * folder's connection status on a timer. At first the actor accepts only a remap request. It asks
 * the delete worker to unmap every stored drive letter, drops folders whose secret can no longer
 * be read, then switches to the ready behaviour and queries itself. In that state a periodic timer
 * sends status queries to the status worker. Folders reported as not mapped are mapped again with
 * their stored credentials.
 */
using Akka.Actor;
using Akka.Event;
using Akka.Hosting;
using Microsoft.Extensions.Options;
using SelreDor.Security.Akka.Actors.Contracts;
using SelreDor.Security.Akka.Features.Vault.Actors;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.DependencyInjection;
using SelreDor.UI.NetworkFolders.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.DTOs;
using SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;
using SelreDor.UI.NetworkFolders.Features.DeleteNetworkFolder;
using System.Net.NetworkInformation;

namespace SelreDor.UI.NetworkFolders.Features.ListNetworkFolders;
internal sealed class ListNetworkFoldersActor : ReceiveActor, IWithTimers {
  private readonly NetworkFoldersOptions _options;
  private readonly IPersistenceService _persistence;
  private readonly IRequiredActor<NetworkFolderStatusCheckerActor> _statusWorker;
  private readonly IRequiredActor<NetworkFolderConfiguratorActor> _networkDriveConfigurator;
  private readonly IRequiredActor<DeleteNetworkFolderActor> _deleteWorker;
  private readonly IRequiredActor<ISecurityManager> _securityManager;
  private readonly IComponentBus _bus;
  /// <summary>
  /// Holds the one folder currently treated as disconnected. Loss and reconnection events are
  /// published only for it, so a second failing folder publishes nothing until this one reconnects.
  /// </summary>
  private NetworkFolderDto? _connectionLost = null;

  private const string TIMER_KEY = "status-checker";
  public ITimerScheduler Timers { get; set; } = null!;

  /// <summary>
  /// Snapshot set by the query handler. Scans and status replies read only this set, not
  /// persistence.
  /// </summary>
  private HashSet<NetworkFolderDto> _networkFolders = [];
  /// <summary>
  /// Ids with a mapping request in flight, so repeated NOT_MAPPED replies don't start a second
  /// mapping.
  /// </summary>
  private readonly HashSet<Guid> _remapping = [];

  public ListNetworkFoldersActor(IPersistenceService persistence,
    IOptions<NetworkFoldersOptions> options,
    IRequiredActor<NetworkFolderStatusCheckerActor> statusWorker,
    IRequiredActor<NetworkFolderConfiguratorActor> configuratorWorker,
    IRequiredActor<DeleteNetworkFolderActor> deleteWorker,
    IRequiredActor<ISecurityManager> securityManager,
    IComponentBus bus) {
    _persistence = persistence;
    _statusWorker = statusWorker;
    _networkDriveConfigurator = configuratorWorker;
    _deleteWorker = deleteWorker;
    _securityManager = securityManager;
    _bus = bus;
    _options = options.Value;

    // Only these two messages are handled until Become(Ready), so folder queries are not received
    // in this phase.
    ReceiveAsync<RemapNetworkFolders>(Handle);
    ReceiveAsync<NetworkFoldersUnmapped>(Handle);
  }

  /// <summary>
  /// Runs before a restart. If the failing message was a folder query, subscribers get an empty
  /// list in place of the lost result.
  /// </summary>
  public override void AroundPreRestart(Exception cause, object message) {
    if (message is GetNetworkFoldersQuery) {
      _bus.Publish(new NetworkFoldersObtained([]));
    }
  }

  protected override void PostRestart(Exception reason) {
    base.PostRestart(reason);
    // A restarted actor starts in the constructor's behaviour, so it switches straight to Ready,
    // skips the remap phase and reloads the list.
    Become(Ready);
    Self.Tell(new GetNetworkFoldersQuery(CancellationToken.None));
  }

  private async Task Handle(RemapNetworkFolders d) {
    var networkDrives = await _persistence.GetNetworkFoldersAsync();
    // The remap phase continues in the NetworkFoldersUnmapped handler.
    _deleteWorker.ActorRef.Tell(new TryUnmapNetworkFolders([.. networkDrives.Select(x => new Domain.ValueObjects.DriveLetter(x.DriveLetter))]));
  }

  private async Task Handle(NetworkFoldersUnmapped d) {
    var networkDrives = await _persistence.GetNetworkFoldersAsync();
    // Iterates over a copy so entries can be removed from the loaded set, and each removal is
    // saved at once.
    foreach (var drive in networkDrives.ToList()) {
      var credentialsResult = await _securityManager.ActorRef.Ask<SecretRetrievedEvent>(new RetreiveSecretCommand(drive.Id.ToString()));
      if (!credentialsResult.Success) {
        _ = networkDrives.Remove(drive);
        await _persistence.SaveNetworkFoldersAsync(networkDrives);
      }
    }
    Become(Ready);
    Self.Tell(new GetNetworkFoldersQuery(CancellationToken.None));
  }

  private void Ready() {
    ReceiveAsync<GetNetworkFoldersQuery>(Handle);
    Receive<ScanNetworkFoldersStatus>(Handle);
    ReceiveAsync<NetworkFolderStatusObtained>(Handle);
    Receive<NetworkFolderMapped>(Handle);
  }

  private async Task Handle(GetNetworkFoldersQuery msg) {
    _networkFolders = await _persistence.GetNetworkFoldersAsync();
    _bus.Publish(new NetworkFoldersObtained(_networkFolders));
    // Starting the timer under the same key replaces any running one, so repeated queries don't
    // stack timers.
    InitPooling();
  }

  private sealed record ScanNetworkFoldersStatus {

    static ScanNetworkFoldersStatus _instance = null;
    /// <summary>
    /// Lazily created single instance, reused as the timer's message.
    /// </summary>
    public static ScanNetworkFoldersStatus Instance => _instance ??= new ScanNetworkFoldersStatus();
    private ScanNetworkFoldersStatus() {

    }
  }

  private void Handle(ScanNetworkFoldersStatus d) {
    // With no folders, polling stops; only a later query or a successful mapping starts it again.
    if (_networkFolders.Count.Equals(0)) {
      Timers.Cancel(TIMER_KEY);
      return;
    }

    foreach (var drive in _networkFolders) {
      // Each status query carries its own 10-second token, so with three folders every tick sends
      // three queries.
      var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
      var msg = new GetNetworkFolderStatusQuery(new Domain.ValueObjects.DriveLetter(drive.DriveLetter), cts.Token);
      _statusWorker.ActorRef.Tell(msg);
    }
  }

  private async Task Handle(NetworkFolderStatusObtained msg) {
    // Replies are matched by drive letter, and a reply for a letter no longer in the snapshot is
    // ignored.
    var data = _networkFolders.SingleOrDefault(x => x.DriveLetter.Equals(msg.DriveLetter.Value));
    if (data == null) {
      return;
    }
    if (msg.Connected) {
      // Reconnection is announced only for the tracked lost folder, which is then cleared.
      if (_connectionLost?.Id.Equals(data.Id) ?? false) {
        _bus.Publish(new NetworkFolderConnectionReestablished(data.Path));
        _connectionLost = null;
        return;
      }
    } else {
      _connectionLost ??= data;

      if (_connectionLost.DriveLetter.Equals(data.DriveLetter)) {
        _bus.Publish(new NetworkFolderConnectionLost(data.Path));
      }

      // Only a NOT_MAPPED status triggers remapping, and not while a mapping for this id is
      // pending.
      if (!NetworkFolderStatus.NOT_MAPPED.Equals(msg.Status) || _remapping.TryGetValue(data.Id, out _)) {
        return;
      }

      // Without a retrievable secret the folder stays unmapped and is tried again on a later scan.
      var result = await _securityManager.ActorRef.Ask<SecretRetrievedEvent>(new RetreiveSecretCommand(data.Id.ToString()));
      if (!result.Success) {
        return;
      }

      var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));
      // A cancelled mapping sends no reply, so the timeout itself releases the id.
      var self = Self;
      var id = data.Id;
      cts.Token.Register(() => self.Tell(new NetworkFolderMapped(id, NetworkConnectionResult.Failure(ConnectionError.UNKNOWN))));
      var dto = new MapNetworkFolder(
          data.Id,
          new Domain.ValueObjects.NetworkPath(data.Path),
          new Domain.ValueObjects.NetworkCredentials(data.Username, result.Secret),
          true,
          cts.Token);

      _networkDriveConfigurator.ActorRef.Tell(dto);
      _ = _remapping.Add(data.Id);
    }
  }

  private void Handle(NetworkFolderMapped msg) {
    // Releases the id whether the mapping succeeded or timed out, so a later scan can retry it.
    _ = _remapping.Remove(msg.Id);
    if (!msg.Result.Connected) {
      return;
    }
    InitPooling();
  }

  private void InitPooling() {
    // A zero initial delay makes the first scan run at once, and later scans follow every
    // _options.Pooling.
    Timers.StartPeriodicTimer(
          key: TIMER_KEY,
          msg: ScanNetworkFoldersStatus.Instance,
          initialDelay: TimeSpan.Zero,
          interval: _options.Pooling);
  }
}
