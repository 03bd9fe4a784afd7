using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;

/// <summary>
/// Fetches the current device registration status from the Cloud Connector.
/// </summary>
public record FetchRegistrationStatus : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = nameof(FetchRegistrationStatus);

    /// <summary>
    /// Carries no payload beyond the correlation id; the topic is the type name.
    /// </summary>
    public FetchRegistrationStatus(Guid CorrelationId) : base(CorrelationId)
    {
    }
}
