using System.Text;

namespace Ixdalin.BelraRo.Akka.Messages.Contract;

/// <summary>
/// Messages that can be identifiable via a property named <see cref="CorrelationId"/>. <strong>Immutable</strong>.
/// </summary>
/// <typeparam name="T">A .NET type that represents the correlation id.</typeparam>
public abstract record MessageIdentifiable<T>
{
    /// <summary>
    /// Create a new instance of a message identifiable.
    /// </summary>
    /// <param name="correlationId">A .NET type that represents the correlation id.</param>
    /// <exception cref="ArgumentNullException">Thrown when argument is <strong>default</strong> or <strong>null</strong>.</exception>
    public MessageIdentifiable(T correlationId)
    {
        // Only null is rejected. A value-type id is never null, so its default value passes.
        ArgumentNullException.ThrowIfNull(correlationId);
        CorrelationId = correlationId;
    }

    /// <summary>
    /// A .NET type that represents the correlation id.
    /// </summary>
    public T CorrelationId { get; }

    /// <inheritdoc/>
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(nameof(MessageIdentifiable<T>));
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(" ");
        }

        builder.Append("}");
        return builder.ToString();
    }

    /// <inheritdoc/>
    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing the stack when deeply
        // nested records print each other.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("CorrelationId = ");
        // The object cast selects Append(object), which writes the id's ToString().
        builder.Append((object?)CorrelationId);
        return true;
    }
}
