/*
 * Drives a two-step network folder form: the action button first asks an actor to validate the
 * path and credentials, and once a reply reports Connected, the same button asks it to map a new
 * folder or edit an existing one. Replies arrive through component bus subscriptions made in the
 * constructor. HandleResult stores each reply, sets the field errors and clears Loading, which
 * raises PropertyChanged. Dispose removes the subscriptions and cancels the current token source.
 */
using Akka.Actor;
using Akka.Hosting;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.Domain.ValueObjects;
using SelreDor.UI.Resources;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

internal sealed class ConfigureNetworkFolderViewModel : IConfigureNetworkFolderViewModel, IDisposable
{
	private readonly IActorRef _actor;
	private readonly IComponentBus _bus;
	/// <summary>
	/// Replaced on each accepted press; its token travels inside the actor message, so Cancel and
	/// Dispose reach the request in flight.
	/// </summary>
	private CancellationTokenSource _cts = null!;
	/// <summary>
	/// Last reply from the bus, null until the first one and after ResetStatus; ErrorMessage,
	/// ActionButtonText and ModalHeader are all derived from it.
	/// </summary>
	private NetworkConnectionResult? _connectionResult;
	private bool _loading;

	public event EventHandler? NetworkFolderConfigured;
	public event EventHandler? PropertyChanged;

	public Guid? NetworkDriveId { get; set; }

	public FormItemViewModel<string> Path { get; } = new();
	public bool RememberCredentials { get; set; }
	public FormItemViewModel<string> Username { get; } = new();
	public FormItemViewModel<string> Password { get; } = new();

	public string? ErrorMessage
	{
		get
		{
			var _ = _connectionResult;

			// Only UNKNOWN, MULTIPLE_CONNECTIONS and ACCESS_DENIED give a modal-level message,
			// with UNKNOWN also showing the numeric ErrorCode; path and credential errors return
			// null here because HandleResult puts them on the fields.
			return _connectionResult?.Error?.Equals(ConnectionError.UNKNOWN) is true
				? string.Format(NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_UNKNOWN_DESCRIPTION, _connectionResult.ErrorCode)
				: _connectionResult?.Error?.Equals(ConnectionError.MULTIPLE_CONNECTIONS) is true
					? NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_MULTIPLE_CONNECTIONS_DESCRIPTION
					: _connectionResult?.Error?.Equals(ConnectionError.ACCESS_DENIED) is true
						? NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_ACCESS_DENIED_MESSAGE
						: null;
		}
	}

	/// <summary>
	/// Whitespace counts as empty, so a Path of " " keeps the button disabled.
	/// </summary>
	public bool ActionButtonDisabled =>
		string.IsNullOrWhiteSpace(Path.Value) ||
		string.IsNullOrWhiteSpace(Username.Value) ||
		string.IsNullOrWhiteSpace(Password.Value) ||
		Loading;

	/// <summary>
	/// Shows Save only after a reply with Connected true; ResetStatus brings back Connect.
	/// </summary>
	public string ActionButtonText =>
		_connectionResult?.Connected is true
			? NetworkFoldersResource.MODAL_CONFIGURATION_ACCEPT_BUTTON_SAVE
			: NetworkFoldersResource.MODAL_CONFIGURATION_ACCEPT_BUTTON_CONNECT;

	public bool Loading
	{
		get => _loading;
		// Raises PropertyChanged on every assignment, even when the value does not change, so the
		// modal re-renders.
		private set
		{
			_loading = value;
			PropertyChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Built anew on every read from the current reply and id.
	/// </summary>
	public ModalHeaderViewModel ModalHeader => new(_connectionResult, NetworkDriveId);


	public ConfigureNetworkFolderViewModel(IRequiredActor<NetworkFolderConfiguratorActor> actor,
										   IComponentBus bus)
	{
		_actor = actor.ActorRef;
		_bus = bus;

		_bus.Subscribe<NetworkFolderMapped>(OnNetworkFolderMapped);
		_bus.Subscribe<NetworkFolderConnectionValidated>(OnConnectionValidated);
	}


	public void CancelButtonCommand() => _cts?.Cancel();

	public void ActionButtonCommand()
	{
		// Loading blocks a second press while a request is waiting for its reply.
		if(ActionButtonDisabled || Loading)
		{
			return;
		}

		Loading = true;
		// Created before dispatch so the message carries a fresh token.
		_cts    = new CancellationTokenSource();

		// No reply yet, or a failed one, means validate first; after a successful validation, a
		// null id maps a new folder with a new Guid and a set id edits that folder.
		if(_connectionResult is null || !_connectionResult.Connected)
		{
			ValidateNetworkFolderConnection();

			return;
		}

		if(NetworkDriveId is null)
		{
			MapNetworkFolder();

			return;
		}

		EditNetworkFolder(NetworkDriveId.Value);
	}

	/// <summary>
	/// Only the reply is cleared; field errors and Loading are left as they are, and the next press
	/// validates again.
	/// </summary>
	public void ResetStatus() => _connectionResult = null;


	private void ValidateNetworkFolderConnection() =>
		_actor.Tell(new ValidateNetworkFolderConnection(new Domain.ValueObjects.NetworkPath(Path.Value),
														new NetworkCredentials(Username.Value, Password.Value),
														_cts.Token));

	private void MapNetworkFolder() =>
		_actor.Tell(new MapNetworkFolder(Guid.NewGuid(),
										 new Domain.ValueObjects.NetworkPath(Path.Value),
										 new NetworkCredentials(Username.Value, Password.Value),
										 RememberCredentials,
										 _cts.Token));

	private void EditNetworkFolder(Guid id) =>
		_actor.Tell(new EditNetworkFolder(id,
										  new Domain.ValueObjects.NetworkPath(Path.Value),
										  new NetworkCredentials(Username.Value, Password.Value),
										  RememberCredentials,
										  _cts.Token));

	private void OnConnectionValidated(NetworkFolderConnectionValidated message) => HandleResult(message.Result);

	private void OnNetworkFolderMapped(NetworkFolderMapped message)
	{
		HandleResult(message.Result);

		// Only a successful mapping raises NetworkFolderConfigured; a failure only updates the
		// error messages.
		if(message.Result.Connected)
		{
			NetworkFolderConfigured?.Invoke(this, EventArgs.Empty);
		}
	}

	private void HandleResult(NetworkConnectionResult result)
	{
		_connectionResult = result;

		Path.ErrorMessage     = _connectionResult?.Error?.Equals(ConnectionError.INVALID_PATH) is true ? NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_PATH : null;
		// A credential error marks both the Username and Password fields.
		Username.ErrorMessage = _connectionResult?.Error?.Equals(ConnectionError.INVALID_CREDENTIALS) is true
			? NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_CREDENTIALS
			: null;
		Password.ErrorMessage = _connectionResult?.Error?.Equals(ConnectionError.INVALID_CREDENTIALS) is true
			? NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_CREDENTIALS
			: null;
		// Set last so the PropertyChanged it raises comes after the errors are in place.
		Loading               = false;
	}

	public void Dispose()
	{
		// Unsubscribing runs first; the catch stops an ObjectDisposedException from the token
		// source from escaping Dispose.
		try
		{
			_bus.Unsubscribe<NetworkFolderMapped>(OnNetworkFolderMapped);
			_bus.Unsubscribe<NetworkFolderConnectionValidated>(OnConnectionValidated);
			_cts?.Cancel();
			_cts?.Dispose();
		}
		catch(ObjectDisposedException) { }
	}
}
