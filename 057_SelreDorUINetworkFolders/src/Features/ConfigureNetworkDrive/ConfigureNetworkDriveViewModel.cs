/*
 * Runs the connect-and-save form for a network drive. The first press of the action button asks
 * the configurator actor to validate the path and credentials. Once a connected result is held,
 * the next press sends a map request when there is no drive id, or an edit request when there is
 * one. Replies arrive through the bus subscriptions set up in the constructor, and both reply
 * types go to HandleResult, which stores the result, sets the field errors and clears Loading.
 * Each request gets a fresh cancellation source that the cancel command triggers.
 */
using System;
using System.Threading;
using Akka.Actor;
using Akka.Hosting;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;
using SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;
using SelreDor.UI.Resources;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;

internal sealed class ConfigureNetworkDriveViewModel : IConfigureNetworkDriveViewModel, IDisposable
{
    private readonly IActorRef _actor;
    private readonly IComponentBus _bus;

    private CancellationTokenSource _cts = null!;
    private NetworkConnectionResult? _connectionResult;
    private bool _loading;

    public Guid? NetworkDriveId { get; set; }
    public bool RememberCredentials { get; set; }
    /// <summary>
    /// Only UNKNOWN, MULTIPLE_CONNECTIONS and ACCESS_DENIED produce form-level text, and UNKNOWN
    /// has the result's ErrorCode formatted in. Path and credential errors are shown on the fields
    /// instead, so they give null here.
    /// </summary>
    public string? ErrorMessage =>
        _connectionResult switch
        {
            { } result when result.Error?.Equals(ConnectionError.UNKNOWN) == true => string.Format(NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_UNKNOWN_DESCRIPTION, result.ErrorCode),
            { } result when result.Error?.Equals(ConnectionError.MULTIPLE_CONNECTIONS) == true => NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_MULTIPLE_CONNECTIONS_DESCRIPTION,
            { } result when result.Error?.Equals(ConnectionError.ACCESS_DENIED) == true => NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_ACCESS_DENIED_MESSAGE,
            _ => null
        };

    /// <summary>
    /// Disabled while any of the three fields is blank or whitespace, or while a request is
    /// pending.
    /// </summary>
    public bool ActionButtonDisabled =>
        string.IsNullOrWhiteSpace(Path.Value) || string.IsNullOrWhiteSpace(Username.Value) ||
        string.IsNullOrWhiteSpace(Password.Value) || Loading;

    /// <summary>
    /// Shows Connect until a result with Connected true is held, and Save after that, which matches
    /// the branch that ActionButtonCommand takes.
    /// </summary>
    public string ActionButtonText => _connectionResult?.Connected == true
        ? NetworkFoldersResource.MODAL_CONFIGURATION_ACCEPT_BUTTON_SAVE
        : NetworkFoldersResource.MODAL_CONFIGURATION_ACCEPT_BUTTON_CONNECT;

    public bool Loading
    {
        get => _loading;
        // This setter is the only place that raises PropertyChanged, so changes from a reply are
        // announced when HandleResult sets Loading to false.
        private set
        {
            _loading = value;
            PropertyChanged?.Invoke(this, EventArgs.Empty);
        }
    }
    /// <summary>
    /// A new header is built on every read from the current result and drive id.
    /// </summary>
    public ModalHeaderViewModel ModalHeader => new(_connectionResult, NetworkDriveId);

    public event EventHandler? NetworkDriveConfigured;

    public event EventHandler? PropertyChanged;

    public FormItemViewModel<string> Password { get; } = new();
    public FormItemViewModel<string> Path { get; } = new();
    public FormItemViewModel<string> Username { get; } = new();

    public ConfigureNetworkDriveViewModel(IRequiredActor<NetworkDriveConfiguratorActor> actor, IComponentBus bus)
    {
        _actor = actor.ActorRef;
        _bus = bus;
        // The handlers stay subscribed until Dispose.
        _bus.Subscribe<NetworkDriveMapped>(OnNetworkDriveMapped);
        _bus.Subscribe<NetworkDriveConnectionValidated>(OnConnectionValidated);
    }

    public void CancelButtonCommand()
    {
        // _cts is null until the first request, so the null check covers a cancel before any
        // request is sent.
        _cts?.Cancel();
    }

    public void ActionButtonCommand()
    {
        // Blocks a second request while a reply is still awaited.
        if (ActionButtonDisabled || Loading)
            return;

        Loading = true;
        // A new source is made per request, and its token travels with the message.
        _cts = new CancellationTokenSource();

        // Validation always comes first when there is no result or the last attempt did not
        // connect.
        if (_connectionResult is null || !_connectionResult.Connected)
        {
            ValidateNetworkDriveConnection();
            return;
        }

        // With no id a new drive is mapped under a fresh Guid; otherwise the existing id is
        // edited.
        if (!NetworkDriveId.HasValue)
        {
            MapNetworkDrive();
            return;
        }

        EditNetworkDrive(NetworkDriveId.Value);
    }

    public void ResetStatus()
    {
        // Dropping the result sends the button back to Connect, so the next press validates again.
        _connectionResult = null;
    }

    private void ValidateNetworkDriveConnection()
    {
        _actor.Tell(
            new ValidateNetworkDriveConnection(
                new NetworkPath(Path.Value),
                new NetworkCredentials(Username.Value, Password.Value),
                _cts.Token));
    }

    private void MapNetworkDrive()
    {
        _actor.Tell(
            new MapNetworkDrive(
                Id: Guid.NewGuid(),
                new NetworkPath(Path.Value),
                new NetworkCredentials(Username.Value, Password.Value),
                RememberCredentials,
                _cts.Token));
    }

    private void EditNetworkDrive(Guid id)
    {
        _actor.Tell(
            new EditNetworkDrive(
                id,
                new NetworkPath(Path.Value),
                new NetworkCredentials(Username.Value, Password.Value),
                RememberCredentials,
                _cts.Token));
    }

    private void OnConnectionValidated(NetworkDriveConnectionValidated message)
    {
        HandleResult(message.Result);
    }

    private void OnNetworkDriveMapped(NetworkDriveMapped message)
    {
        HandleResult(message.Result);

        // Only a connected NetworkDriveMapped reply raises NetworkDriveConfigured; validation
        // replies never do.
        if (message.Result.Connected)
            NetworkDriveConfigured?.Invoke(this, EventArgs.Empty);
    }

    private void HandleResult(NetworkConnectionResult result)
    {
        _connectionResult = result;

        // INVALID_CREDENTIALS marks both Username and Password, and any other result clears all
        // three field errors.
        Path.ErrorMessage = _connectionResult?.Error?.Equals(ConnectionError.INVALID_PATH) == true
            ? NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_PATH
            : null;

        Username.ErrorMessage = _connectionResult?.Error?.Equals(ConnectionError.INVALID_CREDENTIALS) == true
            ? NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_CREDENTIALS
            : null;

        Password.ErrorMessage = _connectionResult?.Error?.Equals(ConnectionError.INVALID_CREDENTIALS) == true
            ? NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_CREDENTIALS
            : null;

        // Set last so that the PropertyChanged notification fires after the result and field
        // errors are updated.
        Loading = false;
    }

    public void Dispose()
    {
        // On a repeated Dispose, cancelling the already disposed source throws
        // ObjectDisposedException, which is swallowed.
        try
        {
            _bus.Unsubscribe<NetworkDriveMapped>(OnNetworkDriveMapped);
            _bus.Unsubscribe<NetworkDriveConnectionValidated>(OnConnectionValidated);
            _cts?.Cancel();
            _cts?.Dispose();
        }
        catch (ObjectDisposedException) { }
    }
}
