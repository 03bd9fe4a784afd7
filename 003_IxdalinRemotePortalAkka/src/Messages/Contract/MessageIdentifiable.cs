/*
 * Abstract base record that gives every message a correlation id, settable at init, and a
 * Deconstruct so it can be unpacked positionally.
 */
namespace Ixdalin.RemotePortal.Akka.Messages.Contract;

public abstract record MessageIdentifiable<T>
{
    protected MessageIdentifiable(T CorrelationId)
    {
        this.CorrelationId = CorrelationId;
    }
    
    public T CorrelationId { get; init; }

    public void Deconstruct(out T CorrelationId)
    {
        CorrelationId = this.CorrelationId;
    }
}
