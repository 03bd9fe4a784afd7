/*
 * Event answering a provisioning command, sharing the command's correlation id and carrying a
 * ProvisionStatus.
 */
using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;

/// <summary>
/// Event for <see cref="Messages.Commands.ProvisionDevice"/>.
/// </summary>
public record DeviceProvisioned : MessageIdentifiable<Guid>
{
    /// <summary>
    /// The topic string is the type name, so renaming the record changes it.
    /// </summary>
    public static readonly string TOPIC = nameof(DeviceProvisioned);

    public DeviceProvisioned(Guid correlationId, ProvisionStatus status) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(status, nameof(status));
        Status = status;
    }

    public ProvisionStatus Status { get; }
}
