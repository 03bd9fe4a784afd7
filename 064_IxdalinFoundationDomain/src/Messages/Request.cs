/*
 * Abstract base for request messages, each carrying an id of type TId.
 */
namespace Ixdalin.Foundation.Domain.Messages;

public abstract class Request<TId> : Identifiable<TId>
{
    protected Request(TId id) : base(id)
    {
    }
}
