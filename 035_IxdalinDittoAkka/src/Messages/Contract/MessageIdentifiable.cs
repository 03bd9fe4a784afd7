/*
 * Root record for correlated messages: it stores a correlation id and starts the PrintMembers
 * chain that derived messages extend in their ToString output.
 */
using System.Runtime.CompilerServices;
using System.Text;


namespace Ixdalin.Ditto.Akka.Messages.Contract;

public abstract record MessageIdentifiable<T>
{
    private readonly T _correlationId;

    public MessageIdentifiable(T correlationId)
    {
        // For value-type ids such as Guid this check can never fail; it only rejects null when T
        // is a reference type.
        ArgumentNullException.ThrowIfNull(correlationId);

        _correlationId = correlationId;
    }
    
    public T CorrelationId => _correlationId;

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("MessageIdentifiable");
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing the stack if printing
        // recurses too deeply.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("CorrelationId = ");
        builder.Append((object?)CorrelationId);
        return true;
    }
}
