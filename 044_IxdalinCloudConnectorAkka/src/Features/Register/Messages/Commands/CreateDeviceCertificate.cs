/*
 * Command carrying the registration credentials for certificate creation, with a correlation id
 * passed to the base message so replies can be matched to it.
 */
using Ixdalin.CloudConnector.Akka.Features.Register.ValueObject;
using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;

/// <summary>
/// To create a device cert, Remote Portal must be reachable.
/// </summary>
public record CreateDeviceCertificate : MessageIdentifiable<Guid>
{
    /// <summary>
    /// Topic equals the type name.
    /// </summary>
    public static readonly string TOPIC = nameof(CreateDeviceCertificate);

    public CreateDeviceCertificate(Guid correlationId, RegisterData data) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(data, nameof(data));
        Data = data;
    }

    /// <summary>
    /// Wraps the three strings in a RegisterData and chains to the main constructor, so its null
    /// check still applies.
    /// </summary>
    public CreateDeviceCertificate(Guid correlationId, string username, string password, string companyRemoteId) : this(
        correlationId, new RegisterData(username, password, companyRemoteId))
    {
    }

    public RegisterData Data { get; }
}
