/*
 * The root record for messages, which stores a non-null correlation id. Derived records compare
 * equal only when the type and the id match.
 */
namespace Ixdalin.SelreDor.SDK.Messages.Contract;

public abstract record MessageIdentifiable<T> where  T : notnull
{
    public T CorrelationId { get; }

    public MessageIdentifiable(T correlationId)
    {
        ArgumentNullException.ThrowIfNull(correlationId);
        CorrelationId = correlationId;
    }
}
