using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands;

/// <summary>
/// Represents a command to collect component information.
/// </summary>
/// <param name="CorrelationId">The correlation identifier of the command.</param>
/// <param name="ComponentName">The name of the component.</param>
public record CollectComponentInfo(Guid CorrelationId, string ComponentName) : MessageComponentIdentifiable<Guid>(CorrelationId, ComponentName)
{
    /// <summary>
    /// Topic of the command.
    /// </summary>
    public static readonly string TOPIC = nameof(CollectComponentInfo);
}
