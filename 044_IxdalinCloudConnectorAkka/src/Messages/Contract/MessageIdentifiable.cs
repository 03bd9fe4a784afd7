using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace Ixdalin.CloudConnector.Akka.Messages.Contract;

/// <summary>
/// Base class for all message that needs to be correlated with response and is a contract between actors.
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract record MessageIdentifiable<T>
{
    /// <summary>
    /// Hashed and compared together with EqualityContract, so messages of different derived types
    /// differ even when they share an id.
    /// </summary>
    private readonly T correlationId;

    /// <summary>
    /// Initialize instance of <see cref="MessageIdentifiable{T}" /> record.
    /// </summary>
    /// <param name="CorrelationId">Cannot be null.</param>
    protected MessageIdentifiable(T CorrelationId)
    {
        this.CorrelationId = CorrelationId;
    }

    /// <summary>
    /// Gets the identifier correlating this message with its response.
    /// </summary>
    public T CorrelationId
    {
        get
        {
            return this.correlationId;
        }
        init
        {
            this.correlationId = value;
        }
    }

    /// <inheritdoc/>
    public override string ToString()
    {
        // Always prints MessageIdentifiable; derived records override this to show their own type
        // name.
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

    /// <inheritdoc/>
    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException on very deep nested printing instead of
        // overflowing the stack.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("CorrelationId = ");
        builder.Append(this.CorrelationId);
        return true;
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // Mixing in EqualityContract gives a MapRemoteInfo and a RemoteInfoMapped with the same
        // Guid different hashes in most cases.
        return EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<T>.Default.GetHashCode(this.correlationId);
    }

    /// <inheritdoc/>
    public virtual bool Equals(MessageIdentifiable<T> other)
    {
        // For the same Guid, a MapRemoteInfo never equals a RemoteInfoMapped, because their
        // EqualityContract types differ.
        return ((object)this == other || (other is not null && this.EqualityContract == other.EqualityContract && EqualityComparer<T>.Default.Equals(this.correlationId, other.correlationId)));
    }

    /// <summary>
    /// Copy constructor for record instances
    /// </summary>
    /// <param name="original">The record to copy values from</param>
    protected MessageIdentifiable(MessageIdentifiable<T> original)
    {
        // Copies only the id; each derived copy constructor copies its own fields.
        this.correlationId = original.correlationId;
    }

    /// <summary>
    /// Deconstructs the 'CorrelationId' property
    /// </summary>
    /// <param name="CorrelationId">The value of the 'CorrelationId' property</param>
    public void Deconstruct(out T CorrelationId)
    {
        CorrelationId = this.CorrelationId;
    }
}
