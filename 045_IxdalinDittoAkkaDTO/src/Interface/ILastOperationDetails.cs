/*
 * Read-only outcome of the last operation, tied to a correlation id and the software it concerned.
 */
namespace Ixdalin.Ditto.Akka.DTO.Interface;

public interface ILastOperationDetails
{
    string CorrelationId { get; }

    string Status { get; }

    string Message { get; }

    string StatusCode { get; }

    string SoftwareName { get; }

    string SoftwareVersion { get; }
}
