/*
 * Base event that reports the outcome of a mapping as a Result holding either a TOk value or a
 * TError, tied to the request's correlation id. The two convenience constructors wrap a bare value
 * with Result.Ok or Result.Error. They then forward to the main constructor, which rejects a null
 * Result.
 */
using System.Text;

using Ixdalin.Ditto.Akka.Messages.Contract;
using Ixdalin.Foundation;


namespace Ixdalin.Ditto.Akka.Messages.Events.Contract;

public abstract record MappedEvent<TOk, TError> : MessageIdentifiable<Guid>
{
    private readonly Result<TOk, TError> _outcome;

    public MappedEvent(Guid correlationId, Result<TOk, TError> outcome)
        : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(outcome);
        
        _outcome = outcome;
    }

    public MappedEvent(Guid correlationId, TOk result)
        :this(correlationId, Result.Ok<TOk, TError>(result))
    {
    }

    public MappedEvent(Guid correlationId, TError error)
        : this(correlationId, Result.Error<TOk, TError>(error))
    {
    }

    public Result<TOk, TError> Outcome => _outcome;

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("MappedEvent");
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');
        return builder.ToString();
    }

    protected override bool PrintMembers(StringBuilder builder)
    {
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }

        builder.Append("Outcome = ");
        // The Result is printed through its own ToString, so this part of the text depends on that
        // type's formatting.
        builder.Append(Outcome.ToString());

        return true;
    }
}
