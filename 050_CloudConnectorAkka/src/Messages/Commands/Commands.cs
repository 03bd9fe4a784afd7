/*
 * Command records for the connector, each carrying a RequesterId; the shorter constructors create
 * a new Guid, so a caller without its own id still gets a distinct one for each command.
 */
using System;
using CloudConnector.Akka.ValueObject;

namespace CloudConnector.Akka.Messages.Commands;

public record RegisterDevice(Guid RequesterId, DeviceRegistrationFormData Data)
{
	/// <summary>
	/// Wraps the username and password in DeviceRegistrationFormData before chaining to the primary
	/// constructor.
	/// </summary>
	public RegisterDevice(Guid requesterId, string username, string password) : this(requesterId, new (username, password)) {}

	public RegisterDevice(string username, string password) : this(Guid.NewGuid(), username, password) {}
}

public record FetchRegistrationStatus(Guid RequesterId)
{
	public FetchRegistrationStatus() : this(Guid.NewGuid()) {}
}
public record MapRegistrationInfo(Guid RequesterId)
{
	public MapRegistrationInfo() : this(Guid.NewGuid()) {}
}
public record FetchConnectionStatus(Guid RequesterId)
{
	public FetchConnectionStatus() : this(Guid.NewGuid()) {}
}
