/*
 * A query reply that wraps a Result; its two constructors turn a success value or an error into
 * that Result.
 */
using Ixdalin.Foundation;

namespace SharedDomain.Messages.Queries
{
    public record DigitalTwinInfo<TOk, TError>(Result<TOk, TError> Info)
    {
        public DigitalTwinInfo(TOk result)
            : this(Result.Ok<TOk, TError>(result))
        { }

        public DigitalTwinInfo(TError error)
            : this(Result.Error<TOk, TError>(error))
        { }
    }
}
