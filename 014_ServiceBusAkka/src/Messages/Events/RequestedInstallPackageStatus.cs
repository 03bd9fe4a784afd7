/*
 * Reports the progress or outcome of a package installation, pairing one ClientOperationStatus
 * value with the correlation id, the requester's id and a free-text message from the sender.
 */
using System;
using Ixdalin.Foundation;

namespace ServiceBus.Akka.Messages.Events;

/// <summary>
/// Status of a requested package installation
/// </summary>
public record RequestedInstallPackageStatus
{
	public RequestedInstallPackageStatus(string correlationId, Guid requesterId, ClientOperationStatus status, string senderMessage)
	{
		CorrelationId = correlationId;
		RequesterId = requesterId;
		Status = status;
		SenderMessage = senderMessage;
	}

	public string CorrelationId { get; }

	public Guid RequesterId { get; }

	public ClientOperationStatus Status { get; }

	public string SenderMessage { get; }
}
