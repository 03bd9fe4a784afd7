using System;
using System.Collections.Generic;
using System.Text;

namespace Ixdalin.Scoop.Akka.Messages.Contract;

/// <summary>
/// Represents the base class for a message that can be identified,
/// providing a common contract with a <see cref="CorrelationId"/> for correlation purposes.
/// </summary>
/// <typeparam name="T">The type of the correlation identifier.</typeparam>
public abstract record MessageIdentifiable<T> : IEquatable<MessageIdentifiable<T>>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MessageIdentifiable{T}"/> class.
    /// </summary>
    /// <param name="correlationId">The correlation identifier that will be shared throughout the reply/request chain.</param>
    /// <exception cref="ArgumentNullException">Thrown when the <paramref name="correlationId" /> parameter is null.</exception>
    public MessageIdentifiable(T correlationId)
    {
        // Never throws for a value-type id such as Guid. This check is what lets GetHashCode
        // assume a non-null id.
        ArgumentNullException.ThrowIfNull(correlationId);
        this.CorrelationId = correlationId;
    }

    /// <summary>
    /// The correlation identifier that will be shared throughout the reply/request chain.
    /// </summary>
    public T CorrelationId { get; }

    /// <summary>
    /// Gets the type that instances must share to be considered equal.
    /// </summary>
    protected virtual Type EqualityContract => typeof(MessageIdentifiable<T>);

    /// <inheritdoc />
    public override string ToString()
    {
        // Output has the form "MessageIdentifiable { CorrelationId = X }". Subclasses override
        // ToString to print their own type name.
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("MessageIdentifiable");
        stringBuilder.Append(" { ");
        // The space before the closing brace is added only when some member was printed.
        if (PrintMembers(stringBuilder))
            stringBuilder.Append(' ');
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Represents a function that prints the members of the <see cref="MessageIdentifiable{T}"/> type.
    /// </summary>
    /// <param name="builder">The StringBuilder to which the members will be printed.</param>
    /// <returns><b>true</b> if any members were printed, otherwise <b>false</b>.</returns>
    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing the stack when
        // printing recurses through nested members.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("CorrelationId = ");
        builder.Append(CorrelationId);
        return true;
    }



    /// <inheritdoc />
    public override int GetHashCode() => (EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295) + EqualityComparer<T>.Default.GetHashCode(CorrelationId!);


    /// <inheritdoc />
    public virtual bool Equals(MessageIdentifiable<T>? other) => ReferenceEquals(this, other) || (other is not null && EqualityContract == other.EqualityContract && EqualityComparer<T>.Default.Equals(CorrelationId, other.CorrelationId));

    /// <summary>
    /// Initializes a new instance of the <see cref="MessageIdentifiable{T}"/> class by copying another instance.
    /// </summary>
    /// <param name="original">The original instance to be copied.</param>
    protected MessageIdentifiable(MessageIdentifiable<T> original)
    {
        // No null check here because the copied instance already passed it in the public
        // constructor.
        this.CorrelationId = original.CorrelationId;
    }
}
