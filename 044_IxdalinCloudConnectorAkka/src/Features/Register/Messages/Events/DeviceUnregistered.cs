/*
 * Event answering an unregister command with that command's correlation id and an UnregisterStatus
 * whose Success flag tells whether it worked.
 */
using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;

/// <summary>
/// Event for <see cref="Messages.Commands.UnregisterDevice"/>.
/// </summary>
public record DeviceUnregistered : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = nameof(DeviceUnregistered);

    public DeviceUnregistered(Guid correlationId, UnregisterStatus status) : base(correlationId)
    {
        // A null status is rejected at construction.
        ArgumentNullException.ThrowIfNull(status, nameof(status));
        Status = status;
    }

    public UnregisterStatus Status { get; }
}
