/*
 * Carries the outcome of one operation: its correlation id, status, status code, message, and the
 * software name and version it concerns, all stored unchecked and read-only.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO;

/// <summary>
/// DTO for a last operation details implementing the ILastOperationDetails interface.
/// </summary>
public record LastOperationDetails : ILastOperationDetails
{
    /// <summary>
    /// The statusCode argument comes last here, after softwareVersion, unlike its place among the
    /// properties, so positional callers must keep this order.
    /// </summary>
    public LastOperationDetails(string correlationId, string status, string message, string softwareName, string softwareVersion, string statusCode)
    {
        CorrelationId = correlationId;
        Status = status;
        Message = message;
        SoftwareName = softwareName;
        SoftwareVersion = softwareVersion;
        StatusCode = statusCode;
    }

    public string CorrelationId { get; }

    public string Status { get; }

    public string Message { get; }

    public string StatusCode { get; }

    public string SoftwareName { get; }

    public string SoftwareVersion { get; }
}
