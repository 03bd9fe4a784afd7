/*
 * An abstract base for commands that carry a correlation id and a timeout. The base constructor
 * checks the id before this constructor stores Timeout.
 */
namespace Ixdalin.SelreDor.SDK.Messages.Contract;

public abstract record CommandWithTimeout<T>: MessageIdentifiable<T> where  T : notnull
{
    public TimeSpan Timeout { get; }
    
    public CommandWithTimeout(T correlationId, TimeSpan timeout)
        :base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(timeout);
        Timeout = timeout;
    }
}
