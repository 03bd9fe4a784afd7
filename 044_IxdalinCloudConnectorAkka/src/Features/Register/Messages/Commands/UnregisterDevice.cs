using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;

/// <summary>
/// - Unregister a device from a Remote Portal.
/// - In Cloud Connector, this command deletes the device certificate and resets the configuration in the property.service.
/// </summary>
public record UnregisterDevice : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = nameof(UnregisterDevice);

    /// <summary>
    /// No credentials or device id are carried; only the correlation id identifies the request.
    /// </summary>
    public UnregisterDevice(Guid CorrelationId) : base(CorrelationId)
    {
    }
}
