using Ixdalin.CloudConnector.Akka.Features.Register.ValueObject;
using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;

/// <summary>
/// To register a device in a Remote Portal instance, it must be provisioned and the certificate created first.
/// </summary>
public record RegisterDevice : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = nameof(RegisterDevice);

    /// <summary>
    /// Data must not be null, but its fields are not checked, so empty or null credentials are
    /// carried as given.
    /// </summary>
    public RegisterDevice(Guid correlationId, RegisterData data) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(data, nameof(data));
        Data = data;
    }

    /// <summary>
    /// Builds RegisterData from the strings, then runs the same null check, which always passes
    /// here.
    /// </summary>
    public RegisterDevice(Guid correlationId, string username, string password, string companyRemoteId) : this(
        correlationId, new RegisterData(username, password, companyRemoteId))
    {
    }

    public RegisterData Data { get; }
}
