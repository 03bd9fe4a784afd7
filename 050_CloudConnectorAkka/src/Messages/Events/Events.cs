/*
 * Event and notification records that report outcomes, each tagged with the requester's id where
 * one applies; RegistrationInfoMapped folds either data or an error code into a single Result.
 */
using System;
using Ixdalin.Foundation;
using CloudConnector.Akka.ValueObject;

namespace CloudConnector.Akka.Messages.Events;

public record CloudConnectorNotification(Enumeration? Status, object? Data)
{
	/// <summary>
	/// An argument whose static type is Enumeration binds here rather than to the object overload,
	/// so it fills Status and leaves Data null.
	/// </summary>
	public CloudConnectorNotification(Enumeration status) : this(status, null) {}

	public CloudConnectorNotification(object data) : this(null, data) { }
}

public record RegistrationInfoMapped
{
	public RegistrationInfoMapped(Guid requesterId, RegistrationData data) : this(requesterId, Result.Ok<RegistrationData, RegistrationInfoErrorCode>(data)) {}

	public RegistrationInfoMapped(Guid requesterId, RegistrationInfoErrorCode status): this(requesterId, Result.Error<RegistrationData, RegistrationInfoErrorCode>(status)) {}

	/// <summary>
	/// Both shorter constructors end here: one wraps the data with Result.Ok, the other wraps the
	/// error code with Result.Error.
	/// </summary>
	public RegistrationInfoMapped(Guid requesterId, Result<RegistrationData, RegistrationInfoErrorCode> info)
	{
		RequesterId = requesterId;
		Info = info;
	}

	public Guid RequesterId { get; }

	public Result<RegistrationData, RegistrationInfoErrorCode> Info { get; }
}

public record DeviceRegistered(Guid RequesterId, RegisterStatus Status) {}

public record DeviceUnregistered(Guid RequesterId, UnregisterStatus Status) {}

public record RegistrationStatusUpdated(Guid RequesterId, RegistrationStatus Status) {}

public record ConnectionStatusUpdated(Guid RequesterId, ConnectionStatus Status) {}
