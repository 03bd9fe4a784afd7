/*
 * Handles network folder configuration requests as an Akka actor. Validation makes a temporary
 * connection from a path and credentials and reports the result. Mapping connects a share to the
 * first free drive letter. Editing unmaps the stored drive and then re-runs the map step.
 * Successful mappings are saved through the persistence service, and persistent ones also store
 * the credentials with the security manager actor under the folder Id. Replies go to the sender,
 * or onto the component bus when there is none, and PreRestart turns a failed request into an
 * UNKNOWN failure result.
 */
using System.IO;
using Akka.Actor;
using Akka.Event;
using Microsoft.Extensions.Options;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.DependencyInjection;
using SelreDor.UI.NetworkFolders.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Domain.ValueObjects;
using SelreDor.UI.NetworkFolders.DTOs;
using SelreDor.Security.Akka.Actors.Contracts;
using SelreDor.Security.Akka.Features.Vault.Actors;
using Akka.Hosting;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

internal sealed class NetworkFolderConfiguratorActor : ReceiveActor
{
    private readonly ILoggingAdapter _log = Context.GetLogger();
    private readonly INetworkDriveService _networkDriveService;
    private readonly IPersistenceService _persistence;
    private readonly IComponentBus _bus;
    private readonly NetworkFoldersOptions _options;
    private readonly IActorRef _securityManager;
    /// <summary>
    /// Drive letter chosen by the MapNetworkFolder request being handled, kept in a field so
    /// PreRestart can unmap it if that handling fails.
    /// </summary>
    private string? _letter;

    public NetworkFolderConfiguratorActor(INetworkDriveService networkFolderService, IPersistenceService persistence, IComponentBus bus, IOptions<NetworkFoldersOptions> options, IRequiredActor<ISecurityManager> securityManager)
    {
        _networkDriveService = networkFolderService;
        _persistence = persistence;
        _bus = bus;
        _options = options.Value;
        _securityManager = securityManager.ActorRef;
        
        // Dynamic dispatch picks the private Handle overload matching the message's runtime type.
        // Async receive finishes each message before the next, which keeps _letter tied to the
        // current request.
        ReceiveAnyAsync(msg => Handle((dynamic)msg));
    }

    private async Task Handle(ValidateNetworkFolderConnection msg)
    {
        // Validation connects without a drive letter and uses only the error code, where a null
        // code converts to success.
        var series = await _networkDriveService.TryConnectAsync(msg.Path, msg.Credentials, msg.CancellationToken);
        var result = ConvertMappingToConnectionResult(series.Item2);
        
        _log.Info("Network folder connection validation result: {0}", result);
        
        _bus.Publish(new NetworkFolderConnectionValidated(result));
        
        // The test connection is removed after publishing, using CancellationToken.None so cleanup
        // is not skipped when the request's token is already cancelled.
        await _networkDriveService.RemoveAsync(msg.Path, CancellationToken.None);
    }
    
    private async Task Handle(MapNetworkFolder msg)
    {
        // Cleared first so that if GetAvailableDriveLetter throws, PreRestart sees no letter and
        // does not unmap one left from an earlier request.
        _letter = null;
        _letter = GetAvailableDriveLetter();

        var (success, errorCode) = await _networkDriveService.TryConnectAsync(new DriveLetter(_letter), msg.Path, msg.Credentials, msg.CancellationToken);
        
        var result = success ? NetworkConnectionResult.Success() : ConvertMappingToConnectionResult(errorCode);

        if (success)
        {
            // Any stored entry with the same Id is dropped before the new one is added, so each Id
            // appears once, which EditNetworkFolder's SingleOrDefault relies on. Only the username
            // is persisted here, not the password.
            var networkDrives = await _persistence.GetNetworkFoldersAsync();
            networkDrives.RemoveWhere(x => x.Id.Equals(msg.Id));
            
            networkDrives.Add(new(msg.Id, msg.Path.Value, msg.Credentials.Username, _letter));
            
            await _persistence.SaveNetworkFoldersAsync(networkDrives);
            
            // For persistent mappings the old secret is removed before the new username and
            // password are stored under the folder Id, and the store request waits at most 10
            // seconds.
            if (msg.PersistAfterReboot)
            {
                await _securityManager.Ask<SecretRemovedEvent>(new RemoveSecretCommand(msg.Id.ToString()));
                await _securityManager.Ask<SecretStoredEvent>(new StoreSecretCommand(msg.Id.ToString(), msg.Credentials.Username, msg.Credentials.Password), TimeSpan.FromSeconds(10));
            }
        }
        
        _log.Info("Network folder mapping result: {0}", result);
        
        var message = new NetworkFolderMapped(msg.Id, result);
        // A request sent with no sender gets its reply on the component bus; otherwise the sender
        // gets it directly, which after an edit is the edit's original sender.
        if (Sender.IsNobody())
        {
            _bus.Publish(message);
        }
        else
        {
            Sender.Tell(message);
        }
    }
    
    private async Task Handle(EditNetworkFolder msg)
    {
        var networkDrives = await _persistence.GetNetworkFoldersAsync();
        var networkDrive = networkDrives.SingleOrDefault(x => x.Id.Equals(msg.Id));

        if (networkDrive is not null)
        {
            // The old mapping is unmapped by its stored drive letter before its entry is dropped
            // from the list.
            await _networkDriveService.RemoveAsync(new DriveLetter(networkDrive.DriveLetter), msg.CancellationToken);

            networkDrives.Remove(networkDrive);
        }

        // Saving the reduced list and removing the secret run concurrently, and the secret removal
        // is asked even when no stored entry matched the Id.
        await Task.WhenAll(_persistence.SaveNetworkFoldersAsync(networkDrives), _securityManager.Ask<SecretRemovedEvent>(new RemoveSecretCommand(msg.Id.ToString())));

        // Forward keeps the original sender, so the map step replies to whoever sent the edit. The
        // new mapping gets a freshly chosen drive letter.
        Self.Forward(new MapNetworkFolder(msg.Id, msg.Path, msg.Credentials, msg.PersistAfterReboot, msg.CancellationToken));
    }
    
    protected override void PreRestart(Exception? reason, object? message)
    {
        // A failure whose inner exception is a TaskCanceledException is treated as a cancelled
        // request, and nothing is reported.
        if (reason?.InnerException is TaskCanceledException) return;
        
        var result = NetworkConnectionResult.Failure(ConnectionError.UNKNOWN);

        // The message that was being handled when the failure occurred decides what is cleaned up
        // and where the UNKNOWN failure is reported.
        switch (message)
        {
            case ValidateNetworkFolderConnection msg:
                _networkDriveService.RemoveAsync(msg.Path, CancellationToken.None);
                _bus.Publish(new NetworkFolderConnectionValidated(result));
                break;
            case MapNetworkFolder msg2:
                if (!string.IsNullOrWhiteSpace(_letter))
                {
                    _networkDriveService.RemoveAsync(new DriveLetter(_letter), CancellationToken.None);
                }
                
                var message1 = new NetworkFolderMapped(msg2.Id, result);
                if (Sender.IsNobody())
                {
                    _bus.Publish(message1);
                }
                else
                {
                    Sender.Tell(message1);
                }
                break;
            case EditNetworkFolder msg3:
                _bus.Publish(new NetworkFolderMapped(msg3.Id, result));
                break;
        }
    }
    
    private string GetAvailableDriveLetter()
    {
        // Used letters are the first character of each drive's root name, such as C from "C:\".
        var used = DriveInfo.GetDrives()
                            .Select(d => d.Name[0])
                            .ToArray();

        // Example: with FirstDriveLetter 'M', the count is 'Z' - 'M' + 1 = 14, covering M through
        // Z. If M and N are in use, "O" is returned. First throws when every letter in the range
        // is taken.
        return Enumerable.Range(_options.FirstDriveLetter, 'Z' - _options.FirstDriveLetter + 1)
                         .Select(x => (char)x)
                         .Except(used)
                         .First()
                         .ToString();
    }

    private static NetworkConnectionResult ConvertMappingToConnectionResult(int? errorCode)
    {
        // A null code means success, and each listed code maps to a ConnectionError category. Any
        // other code is passed to Failure as its number.
        return errorCode switch
        {
            null => NetworkConnectionResult.Success(),
            3 => NetworkConnectionResult.Failure(ConnectionError.INVALID_PATH),
            // Access is denied.
            5 => NetworkConnectionResult.Failure(ConnectionError.ACCESS_DENIED),
            53 => NetworkConnectionResult.Failure(ConnectionError.INVALID_PATH),
            // The specified network resource or device is no longer available.
            55 => NetworkConnectionResult.Failure(ConnectionError.INVALID_PATH),
            // The network name cannot be found.
            67 => NetworkConnectionResult.Failure(ConnectionError.INVALID_PATH),
            // The specified network password is not correct.
            86 => NetworkConnectionResult.Failure(ConnectionError.INVALID_CREDENTIALS),
            1909 => NetworkConnectionResult.Failure(ConnectionError.ACCESS_DENIED),
            1219 => NetworkConnectionResult.Failure(ConnectionError.MULTIPLE_CONNECTIONS),
            // Logon failure: unknown user name or bad password.
            1326 => NetworkConnectionResult.Failure(ConnectionError.INVALID_CREDENTIALS),
            // The user account has not been granted the requested logon type at this computer.
            1385 => NetworkConnectionResult.Failure(ConnectionError.ACCESS_DENIED),
            2242 => NetworkConnectionResult.Failure(ConnectionError.INVALID_CREDENTIALS),
            _ => NetworkConnectionResult.Failure(errorCode.Value)
        };
    }
}
