using System;
using System.Collections.Generic;
using System.Text;
using Ixdalin.Foundation;

namespace Ixdalin.Scoop.Akka.Messages.Contract.Events;

/// <summary>
/// Represents the result of a mapped event.
/// </summary>
/// <typeparam name="T">The type of the correlation identifier.</typeparam>
/// <typeparam name="TOk">The type of the success result.</typeparam>
/// <typeparam name="TError">The type of the error result.</typeparam>
public abstract record MappedEventResult<T, TOk, TError> : MessageIdentifiable<T>, IEquatable<MappedEventResult<T, TOk, TError>?>
{
    /// <summary>
    /// Never null after construction. Equality and hashing compare it through the default comparer
    /// of Result.
    /// </summary>
    private readonly Result<TOk, TError> m_outcome;

    /// <inheritdoc />
    protected override Type EqualityContract => typeof(MappedEventResult<T, TOk, TError>);

    /// <summary>
    /// Initializes a new instance of the <see cref="MappedEventResult{T, TOk, TError}"/> class, representing the result of a mapped event.
    /// </summary>
    /// <param name="correlationId">The correlation identifier that will be shared throughout the reply/request chain.</param>
    /// <param name="outcome">The result of the event.</param>
    /// <exception cref="ArgumentNullException">Thrown when the <paramref name="outcome" /> parameter is null.</exception>
    public MappedEventResult(T correlationId, Result<TOk, TError> outcome) : base(correlationId)
    {
        // The TOk and TError overloads wrap their value into a Result first, so this check guards
        // only a directly passed Result.
        ArgumentNullException.ThrowIfNull(outcome);

        // If TOk and TError are the same type, the two value constructors are ambiguous, and
        // callers must pass a Result.
        this.m_outcome = outcome;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MappedEventResult{T, TOk, TError}"/> class.
    /// </summary>
    /// <param name="correlationId">The correlation identifier that will be shared throughout the reply/request chain.</param>
    /// <param name="result">The successful result of the event.</param>
    public MappedEventResult(T correlationId, TOk result) : this(correlationId, Result.Ok<TOk, TError>(result)) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="MappedEventResult{T, TOk, TError}"/> class.
    /// </summary>
    /// <param name="correlationId">The correlation identifier that will be shared throughout the reply/request chain.</param>
    /// <param name="error">The error result of the event.</param>
    public MappedEventResult(T correlationId, TError error) : this(correlationId, Result.Error<TOk, TError>(error)) { }

    /// <summary>
    /// Gets the <see cref="Result{T, E}"/> of the event message.
    /// </summary>
    public Result<TOk, TError> Outcome => this.m_outcome;

    /// <inheritdoc />
    public override string ToString()
    {
        // The output reads "MappedEventResult { CorrelationId = X, Outcome = Y }". A derived type
        // that keeps this ToString still prints this name.
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("MappedEventResult");
        stringBuilder.Append(" { ");
        if (PrintMembers(stringBuilder))
            stringBuilder.Append(' ');
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    /// <inheritdoc />
    protected override bool PrintMembers(StringBuilder builder)
    {
        // The base always returns true, so the comma always separates the id from Outcome.
        if (base.PrintMembers(builder))
            builder.Append(", ");
        builder.Append("Outcome = ");
        // The text of Outcome depends entirely on Result's own ToString.
        builder.Append(this.Outcome.ToString());
        return true;
    }



    /// <inheritdoc />
    public override int GetHashCode() => (base.GetHashCode() * -1521134295) + EqualityComparer<Result<TOk, TError>>.Default.GetHashCode(this.m_outcome);



    /// <inheritdoc />
    public virtual bool Equals(MappedEventResult<T, TOk, TError>? other) => ReferenceEquals(this, other) || (base.Equals(other) && EqualityComparer<Result<TOk, TError>>.Default.Equals(this.m_outcome, other!.m_outcome));

    /// <summary>
    /// Initializes a new instance of the <see cref="MappedEventResult{T, TOk, TError}"/> class by copying another instance.
    /// </summary>
    /// <param name="original">The original instance to be copied.</param>
    protected MappedEventResult(MappedEventResult<T, TOk, TError> original) : base(original) => this.m_outcome = original.m_outcome;
}
