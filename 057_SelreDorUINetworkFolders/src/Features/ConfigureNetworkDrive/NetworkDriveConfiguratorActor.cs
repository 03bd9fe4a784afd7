/*
 * Actor that starts in Init and holds every incoming request in its stash until an OK
 * MappedDeviceOperationMode arrives on the event stream. It then switches to Ready and replays the
 * stashed requests. A map request picks a free letter and hides it, then connects. On success it
 * persists the drive record, announces the drive to scanners and can store the credentials as a
 * vault secret. An edit removes the old mapping and secret, then forwards a fresh map request to
 * itself. The _letter field carries the current map's letter into PreRestart, which undoes it and
 * replies with an UNKNOWN failure.
 */
using System.IO.Abstractions;
using System.Runtime.Versioning;
using Akka.Actor;
using Akka.Dispatch;
using Akka.Event;
using Akka.Util.Internal;
using SelreDor.Security.Akka.Actors.Contracts;
using SelreDor.Security.Akka.Features.Vault.Actors;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.DrivesScanning.Actors;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;
using SelreDor.UI.NetworkFolders.DependencyInjection;
using SelreDor.UI.NetworkFolders.Infrastructure;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Events;
using Microsoft.Extensions.Options;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;

/// <summary>
/// Configures a network drive to be accessed by the current user.
/// </summary>
internal sealed class NetworkDriveConfiguratorActor : ReceiveActor, IWithStash
{
    private readonly ILoggingAdapter _log = Logging.GetLogger(Context);

    private readonly INetworkDriveService _networkDriveService;
    private readonly IPersistenceService _persistence;
    private readonly IComponentBus _bus;
    private readonly IDriveVisibilityService _driveVisibilityService;

    private readonly NetworkDrivesOptions _networkDrivesOptions;

    /// <summary>
    /// Security-manager actor; secret removal and storage are request/reply Asks against it, so a
    /// missing reply or timeout fails the handler.
    /// </summary>
    private readonly IActorRef _securityManager;

    /// <summary>
    /// Used both to receive the operation-mode topic and to publish drive found and lost events.
    /// </summary>
    private readonly EventStream _eventStream;
    private readonly ArtifactPriorityOptions _artifactPriorityOptions;

    /// <summary>
    /// Subscribed in PreStart and unsubscribed in PostStop; this topic is what moves the actor out
    /// of Init.
    /// </summary>
    private readonly Type[] _topicsSubscribe =
        [
            typeof(MappedDeviceOperationMode)
        ];

    /// <summary>
    /// Letter chosen by the map request in progress, kept as a field so PreRestart can release it
    /// if the handler throws.
    /// </summary>
    private string? _letter;

    [SupportedOSPlatform("windows")]
    public NetworkDriveConfiguratorActor(
        INetworkDriveService networkDriveService,
        IPersistenceService persistence,
        IComponentBus bus,
        IOptions<NetworkDrivesOptions> networkDrivesOptions,
        IRequiredActor<ISecurityManager> securityManager,
        IDriveVisibilityService driveVisibilityService,
        IOptions<ArtifactPriorityOptions> artifactPriorityOptions)
    {
        _networkDriveService = networkDriveService;
        _persistence = persistence;
        _bus = bus;
        _driveVisibilityService = driveVisibilityService;
        _networkDrivesOptions = networkDrivesOptions.Value;
        _securityManager = securityManager.ActorRef;
        _eventStream = Context.System.EventStream;
        _artifactPriorityOptions = artifactPriorityOptions.Value;

        // Requests arriving before the operation mode is known are not handled here, so they reach
        // Unhandled and get stashed.
        Become(Init);
    }

    public required IStash Stash { get; set; }

    /// <summary>
    /// Messages no current behavior accepts are stashed instead of dropped; this includes a
    /// MappedDeviceOperationMode whose outcome is not OK.
    /// </summary>
    protected override void Unhandled(object message)
    {
        Stash.Stash();
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        _topicsSubscribe.ForEach(topic => _eventStream.Subscribe(Self, topic));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        _topicsSubscribe.ForEach(topic => _eventStream.Unsubscribe(Self, topic));
        base.PostStop();
    }

    public void Init()
    {
        // The predicate admits only OK outcomes, so the actor stays in Init until the first
        // successful one.
        Receive<MappedDeviceOperationMode>(operationModeMapped => operationModeMapped.Outcome.IsOk, operationModeMapped =>
        {
            Become(Ready);
            // Unstashing after Become replays the held requests against the Ready handlers in
            // arrival order.
            Stash.UnstashAll();
        });
    }

    public void Ready()
    {
        // ReceiveAsync suspends the mailbox until each task completes, so requests run one at a
        // time and _letter is not overwritten mid-request.
        ReceiveAsync<ValidateNetworkDriveConnection>(HandleValidateNetworkDriveConnection);
        ReceiveAsync<MapNetworkDrive>(HandleMapNetworkDrive);
        ReceiveAsync<EditNetworkDrive>(HandleEditNetworkDrive);
    }

    /// <summary>
    /// Tests the share without assigning a letter, publishes the verdict on the bus, then tears the
    /// connection down with no token so cleanup is not cancelled with the request.
    /// </summary>
    private async Task HandleValidateNetworkDriveConnection(ValidateNetworkDriveConnection msg)
    {
        // The success flag is discarded; a null error code alone means success.
        var (_, errorCode) = await _networkDriveService.TryConnectAsync(msg.Path, msg.Credentials, msg.CancellationToken);
        var result         = ConvertMappingToConnectionResult(errorCode);
        _log.Info("Network drive connection validation result: {0}", result);

        _bus.Publish(new NetworkDriveConnectionValidated(result));
        await _networkDriveService.RemoveAsync(msg.Path, CancellationToken.None);
    }

    private async Task HandleMapNetworkDrive(MapNetworkDrive msg)
    {
        // Cleared first so that if choosing a letter throws, PreRestart sees no letter rather than
        // one left from an earlier request.
        _letter = null;
        _letter = GetAvailableDriveLetter();
        var driveLetter = new DriveLetter(_letter);
        // The letter is hidden before connecting and only shown again on failure.
        await _driveVisibilityService.HideDriveAsync(driveLetter);

        var (mapped, errorCode) = await _networkDriveService.TryConnectAsync(driveLetter, msg.Path, msg.Credentials, msg.CancellationToken);
        NetworkConnectionResult result;
        if (!mapped)
        {
            result = ConvertMappingToConnectionResult(errorCode);
            await _driveVisibilityService.ShowDriveAsync(driveLetter);
        }
        else
        {
            result = NetworkConnectionResult.Success();

            var networkDrives = await _persistence.GetNetworkDrivesAsync();
            // Dropping any entry with the same Id makes a re-map replace the record instead of
            // duplicating it.
            networkDrives.RemoveWhere(x => x.Id.Equals(msg.Id));
            // Only path, username and letter are persisted here; the password goes to the vault
            // below, and only when persistence is requested.
            networkDrives.Add(new(msg.Id, msg.Path.Value, msg.Credentials.Username, _letter));

            // Scanner priority comes from the "NetworkMapping" entry of the artifact priority
            // options.
            _eventStream.Publish(
                                 DriveScannerActor.DrivesFoundEvent.Create(new HashSet<DriveScannerActor.IDriveInfoPriority>
                                     {
                                         DriveScannerActor.DriveInfoPriority.Create((DriveInfoBase) new DriveInfo(_letter), _artifactPriorityOptions.GetPriority("NetworkMapping"))
                                     }));

            await _persistence.SaveNetworkDrivesAsync(networkDrives);

            if (msg.PersistAfterReboot)
            {
                var key = msg.Id.ToString();

                // We can't use the method RemoveSecretExtensions.RemoveSecretAsync() since it will stop in case the secret doesn't exit and we need it to delete the secret in case it exists and save it only if persistence is required
                await _securityManager.Ask<SecretRemovedEvent>(new RemoveSecretCommand(key));

                // Keyed by the drive Id, so the earlier removal guarantees the stored secret
                // replaces any previous one; a reply later than ten seconds fails the handler.
                await _securityManager.Ask<SecretStoredEvent>(new StoreSecretCommand(key, msg.Credentials.Username, msg.Credentials.Password), TimeSpan.FromSeconds(10));
            }
        }

        _log.Info("Network drive mapping result: {0}", result);

        var response = new NetworkDriveMapped(msg.Id, result);
        // Requests sent without a sender get the reply on the component bus; otherwise it goes
        // straight back, which after an edit is the edit's sender.
        if (Sender.IsNobody())
        {
            _bus.Publish(response);
        }
        else
        {
            Sender.Tell(response);
        }
    }

    /// <summary>
    /// Rebuilds a drive: the old record and letter are removed, then the request is replayed as a
    /// MapNetworkDrive with the same Id.
    /// </summary>
    private async Task HandleEditNetworkDrive(EditNetworkDrive msg)
    {
        var networkDrives = await _persistence.GetNetworkDrivesAsync();
        // SingleOrDefault throws if two records share the Id; an unknown Id skips the removal
        // steps but still saves, deletes the secret and remaps.
        var networkDrive  = networkDrives.SingleOrDefault(x => x.Id.Equals(msg.Id));
        if (networkDrive is not null)
        {
            if (!string.IsNullOrWhiteSpace(networkDrive.DriveLetter))
            {
                await _networkDriveService.RemoveAsync(new DriveLetter(networkDrive.DriveLetter), msg.CancellationToken);
            }

            networkDrives.Remove(networkDrive);

            // Lost drives are announced with priority 0, unlike the configured priority used when
            // found.
            _eventStream.Publish(
                                 DriveScannerActor.DrivesLostEvent.Create(new HashSet<DriveScannerActor.IDriveInfoPriority>
                                     {
                                         DriveScannerActor.DriveInfoPriority.Create((DriveInfoBase) new DriveInfo(networkDrive.DriveLetter), 0)
                                     }));
        }

        // Saving the list and deleting the secret run concurrently and must both finish before the
        // remap is queued.
        await Task.WhenAll(
                           _persistence.SaveNetworkDrivesAsync(networkDrives),

                           // We can't use the method RemoveSecretExtensions.RemoveSecretAsync() since it will stop in case the secret doesn't exit
                           _securityManager.Ask<SecretRemovedEvent>(new RemoveSecretCommand(msg.Id.ToString()))
                          );

        // Forward keeps the original sender, and the new message is queued behind the current one,
        // so it runs after this handler completes.
        Self.Forward(new MapNetworkDrive(msg.Id, msg.Path, msg.Credentials, msg.PersistAfterReboot, msg.CancellationToken));
    }

    protected override void PreRestart(Exception reason, object message)
    {
        // Cancellation arriving as the inner exception is treated as intentional: no cleanup and
        // no reply.
        if (reason.InnerException is TaskCanceledException)
        {
            return;
        }

        // Every other failure is reported as UNKNOWN, whatever the exception was.
        var errorCode = ConnectionError.UNKNOWN;
        switch (message)
        {
            case ValidateNetworkDriveConnection msg:
                Become(Ready);
                // Cleanup tasks are started and not awaited, since this hook is synchronous.
                _ = _networkDriveService.RemoveAsync(msg.Path, CancellationToken.None);
                _bus.Publish(new NetworkDriveConnectionValidated(NetworkConnectionResult.Failure(errorCode)));

                break;
            case MapNetworkDrive msg:
                Become(Ready);

                // Non-empty only if this map request got as far as choosing a letter, because the
                // handler resets it to null first.
                if (!string.IsNullOrWhiteSpace(_letter))
                {
                    var letter = new DriveLetter(_letter);
                    _ = _networkDriveService.RemoveAsync(letter, CancellationToken.None);
                    _ = _driveVisibilityService.ShowDriveAsync(letter);
                }

                var response = new NetworkDriveMapped(msg.Id, NetworkConnectionResult.Failure(errorCode));
                if (Sender.IsNobody())
                {
                    _bus.Publish(response);
                }
                else
                {
                    Sender.Tell(response);
                }

                break;
            case EditNetworkDrive msg:
                Become(Ready);
                // Edit failures are always published on the bus, never told to the sender.
                _bus.Publish(new NetworkDriveMapped(msg.Id, NetworkConnectionResult.Failure(errorCode)));

                break;
        }
    }

    /// <summary>
    /// Takes the first character of each existing drive name (C:\ gives C) and returns the lowest
    /// unused letter from the configured first letter to Z inclusive. With first letter D that is
    /// 'Z'-'D'+1 = 23 candidates; if C, D and E exist the result is F. First throws when all are
    /// taken.
    /// </summary>
    private string GetAvailableDriveLetter()
    {
        var drives = DriveInfo.GetDrives()
                              .Select(d => d.Name[0])
                              .ToArray();
        return Enumerable.Range(_networkDrivesOptions.FirstDriveLetter, 'Z' - _networkDrivesOptions.FirstDriveLetter + 1)
                         .Select(x => (char) x)
                         .Except(drives)
                         .First()
                         .ToString();
    }

    /// <summary>
    /// A null code means success; listed system codes collapse into error categories, e.g. 1326
    /// gives INVALID_CREDENTIALS, and any other code is passed through as a numeric failure.
    /// </summary>
    private static NetworkConnectionResult ConvertMappingToConnectionResult(int? errorCode)
    {
        if (errorCode is not { } code)
        {
            return NetworkConnectionResult.Success();
        }

        return code switch
        {
            3 => NetworkConnectionResult.Failure(ConnectionError.INVALID_PATH), //ERROR_PATH_NOT_FOUND
            5 => NetworkConnectionResult.Failure(ConnectionError.ACCESS_DENIED), //ERROR_ACCESS_DENIED
            53 => NetworkConnectionResult.Failure(ConnectionError.INVALID_PATH), //ERROR_BAD_NETPATH
            55 => NetworkConnectionResult.Failure(ConnectionError.INVALID_PATH), //ERROR_DEV_NOT_EXIST
            67 => NetworkConnectionResult.Failure(ConnectionError.INVALID_PATH), //ERROR_BAD_NET_NAME
            86 => NetworkConnectionResult.Failure(ConnectionError.INVALID_CREDENTIALS), //ERROR_INVALID_PASSWORD
            1219 => NetworkConnectionResult.Failure(ConnectionError.MULTIPLE_CONNECTIONS), //ERROR_SESSION_CREDENTIAL_CONFLICT
            1326 => NetworkConnectionResult.Failure(ConnectionError.INVALID_CREDENTIALS), //ERROR_LOGON_FAILURE
            1385 => NetworkConnectionResult.Failure(ConnectionError.ACCESS_DENIED), //ERROR_LOGON_TYPE_NOT_GRANTED
            1909 => NetworkConnectionResult.Failure(ConnectionError.ACCESS_DENIED), //ERROR_ACCOUNT_LOCKED_OUT
            2242 => NetworkConnectionResult.Failure(ConnectionError.INVALID_CREDENTIALS), //NERR_PasswordExpired
            _ => NetworkConnectionResult.Failure(code)
        };
    }
}
