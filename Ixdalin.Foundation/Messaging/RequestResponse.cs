namespace Ixdalin.Foundation.Messaging;

/// <summary>
/// A response with its own id and the id of the request it answers.
/// </summary>
[Serializable]
public abstract class RequestResponse<TId, TRequestId> : Identifiable<TId>
{
    protected RequestResponse(TId id, TRequestId requestCorrelationId) : base(id)
    {
        RequestCorrelationId = requestCorrelationId;
    }

    public TRequestId RequestCorrelationId { get; }

    public override string ToString() => $"Id: {Id}, RequestCorrelationId: {RequestCorrelationId}";
}
