/*
 * Event answering a certificate-creation command: it reuses the command's correlation id and
 * carries the resulting CertificateStatus.
 */
using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;

/// <summary>
/// Event for <see cref="Messages.Commands.CreateDeviceCertificate"/>.
/// </summary>
public record DeviceCertificateCreated : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = nameof(DeviceCertificateCreated);

    public DeviceCertificateCreated(Guid correlationId, CertificateStatus status) : base(correlationId)
    {
        // A status is required, and a null one throws ArgumentNullException.
        ArgumentNullException.ThrowIfNull(status, nameof(status));
        Status = status;
    }

    public CertificateStatus Status { get; }
}
