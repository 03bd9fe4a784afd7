/*
 * Gives every message a non-null correlation id, plus hand-written record members for equality,
 * hashing, printing and copying that derived messages extend.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace ServiceBus.Akka.Messages.Contract;

public abstract record MessageIdentifiable<T>(T correlationId) : IEquatable<MessageIdentifiable<T>>
{
    /// <summary>
    /// For a reference or nullable type T, a null id throws at construction; for a non-nullable
    /// value type such as Guid, the check never fires.
    /// </summary>
    public T CorrelationId { get; } = correlationId ?? throw new ArgumentNullException( nameof( correlationId ) );

    public virtual MessageIdentifiable<T> ToCopy() => this with { };

    protected virtual Type EqualityContract => typeof(MessageIdentifiable<T>);
    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("MessageIdentifiable");
        stringBuilder.Append(" { ");
        if (PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }

        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing the stack if printing
        // recurses through deeply nested records.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("CorrelationId = ");
        builder.Append((object)CorrelationId);
        return true;
    }

    public override int GetHashCode()
    {
        return EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<T>.Default.GetHashCode(CorrelationId);
    }

    public virtual bool Equals(MessageIdentifiable<T> other)
    {
        // Instances are equal only when their EqualityContract matches, so records of different
        // runtime types that share one id differ; a null other returns false.
        return (object)this == other || ((object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<T>.Default.Equals(CorrelationId, other.CorrelationId));
    }
}
