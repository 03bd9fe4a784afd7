/*
 * Event carrying the resulting RegistrationStatus under the correlation id of the command it
 * answers.
 */
using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;

/// <summary>
/// Event for <see cref="Messages.Commands.RegisterDevice"/> and <see cref="Messages.Commands.UnregisterDevice"/>.
/// </summary>
public record RegistrationStatusUpdated : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = nameof(RegistrationStatusUpdated);

    /// <summary>
    /// Status must be non-null, so receivers can read Status.Success without a null check.
    /// </summary>
    public RegistrationStatusUpdated(Guid correlationId, RegistrationStatus status) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(status, nameof(status));
        Status = status;
    }

    public RegistrationStatus Status { get; }
}
