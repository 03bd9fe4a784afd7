namespace Ixdalin.BelraRo.Akka.Messages.Events;
/// <summary>
/// This is the result of <b><see cref="QueryOperationStatus"/>.</b>
/// It is supplied when you query the status of an Operation and this message represents the current status of said Operation.
/// </summary>
/// <remarks>
/// <para>The <see cref="CorrelationId"/> refers to any message sent to the IOHub that supplies a CorrelationID.</para>
/// <para>This event sourced from BelraRo is wrapped within a <see cref="MappedBelraRoEvent"/></para>
/// </remarks>
public record OperationStatusChanged
{
    private readonly string _correlationId;
    /// <summary>
    /// Status and StatusCode are stored separately, and this type does nothing to keep them
    /// consistent with each other.
    /// </summary>
    private readonly BelraRoperationStatus _status;
    private readonly string _senderMessage;
    private readonly BelraRoStatusCode _statusCode;
    /// <summary>
    /// Name and version are set independently, so either may be present without the other.
    /// </summary>
    private readonly string _softwareName;
    private readonly string _softwareVersion;

    /// <param name="correlationId">The unique identifier for the Operation.</param>
    /// <param name="status">The status of the Operation.</param>
    /// <param name="senderMessage">(Optional) Extra details about this status.</param>
    /// <param name="statusCode">The status code of the Operation.</param>
    /// <param name="softwareName">(Optional) The software package name, if provided this is the package related to the operationid.</param>
    /// <param name="softwareVersion">(Optional) The software package version, if provided this is the package related to the operationid.</param>
    public OperationStatusChanged(string correlationId, BelraRoperationStatus status, string senderMessage, BelraRoStatusCode statusCode, string softwareName, string softwareVersion)
    {
        // No argument is checked. senderMessage, softwareName and softwareVersion are optional and
        // may be null, so readers must treat null as absent.
        _correlationId = correlationId;
        _status = status;
        _senderMessage = senderMessage;
        _statusCode = statusCode;
        _softwareName = softwareName;
        _softwareVersion = softwareVersion;
    }

    /// <summary>
    /// This is the only link back to the originating request, so status updates for one operation
    /// are matched on it.
    /// </summary>
    public string CorrelationId
    {
        get { return _correlationId; }
    }

    public BelraRoperationStatus Status
    {
        get { return _status; }
    }

    public string SenderMessage
    {
        get { return _senderMessage; }
    }

    public BelraRoStatusCode StatusCode
    {
        get { return _statusCode; }
    }

    public string SoftwareName
    {
        get { return _softwareName; }
    }

    public string SoftwareVersion
    {
        get { return _softwareVersion; }
    }
}
