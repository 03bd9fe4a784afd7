using Ixdalin.CloudConnector.Akka.Features.Register.ValueObject;
using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;

/// <summary>
/// Provision the device with the provided registration information.
/// The Device must have established an active connection.
/// </summary>
public record ProvisionDevice : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = nameof(ProvisionDevice);

    /// <summary>
    /// Data must not be null, but its fields are not checked, so empty or null credentials are
    /// carried as given.
    /// </summary>
    public ProvisionDevice(Guid correlationId, RegisterData data) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(data, nameof(data));
        Data = data;
    }

    /// <summary>
    /// Builds RegisterData from the strings, then runs the same null check, which always passes on
    /// this path.
    /// </summary>
    public ProvisionDevice(Guid correlationId, string username, string password, string companyRemoteId) : this(
        correlationId, new RegisterData(username, password, companyRemoteId))
    {
    }

    public RegisterData Data { get; }
}
