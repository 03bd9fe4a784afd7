using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands;

/// <summary>
///     Use it as a command to map those software components installed
/// </summary>
/// <param name="correlationId">
///     <para>Use it to uniquely reference each message/command sent. Allows reference answers to their msgs/commands</para>
/// </param>
public record MapComponentsInstalled(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    /// <summary>
    /// The topic string is the record's type name, so renaming the record changes the topic
    /// subscribers must match.
    /// </summary>
    public static readonly string TOPIC = nameof(MapComponentsInstalled);
}
