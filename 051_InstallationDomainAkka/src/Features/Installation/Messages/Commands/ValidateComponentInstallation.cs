/*
 * Command with no payload beyond its Guid correlation id, and TOPIC set to its type name.
 */
using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Installation.Messages.Commands;

public record ValidateComponentInstallation(Guid CorrelationId) : MessageIdentifiable<Guid>(CorrelationId), IEquatable<ValidateComponentInstallation>
{
    public static readonly string TOPIC = nameof(ValidateComponentInstallation);
}
