using System.Text;
using Ixdalin.BelraRo.Akka.Messages.Contract;
using Ixdalin.Foundation;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Ixdalin.BelraRo.Akka.Messages.Events.Contract;

/// <summary>
/// Events that result of domain events operations. <strong>Immutable</strong>. Both properties are <strong>mandatory</strong>.
/// </summary>
/// <typeparam name="T">A .NET type that represents the correlation id.</typeparam>
/// <typeparam name="TOk">A .NET type that represents the type of the <see cref="Result{TOk,TError}"/>OK.</typeparam>
/// <typeparam name="TError">A .NET type that represents the type of the <see cref="Result{TOk,TError}"/>Error.</typeparam>
public abstract record MappedEventResult<T, TOk, TError> : MessageIdentifiable<T>
{
    /// <summary>
    /// Create a new instance of a mapped event result.
    /// </summary>
    /// <param name="correlationId">A .NET type that represents the correlation id.</param>
    /// <param name="outcome">Represents a result of an operation of type <see cref="Result{TOk,TError}"/>.</param>
    /// <exception cref="ArgumentNullException">Thrown when argument is <strong>default</strong> or <strong>null</strong>.</exception>
    public MappedEventResult(T correlationId, Result<TOk, TError> outcome) : base(correlationId)
    {
        // The base constructor checks the correlation id first. Here only a null outcome is
        // rejected; its Ok or Error value is not inspected.
        ArgumentNullException.ThrowIfNull(outcome);
        Outcome = outcome;
    }

    /// <summary>
    /// Create a new instance of a mapped event result.
    /// </summary>
    /// <param name="correlationId">A .NET type that represents the correlation id.</param>
    /// <param name="result">Represents the type of the <see cref="Result{TOk,TError}"/>OK.</param>
    [UsedImplicitly]
    public MappedEventResult(T correlationId, TOk result) : this(correlationId, Result.Ok<TOk, TError>(result))
    {
    }

    /// <summary>
    /// Create a new instance of a mapped event result.
    /// </summary>
    /// <param name="correlationId">A .NET type that represents the correlation id.</param>
    /// <param name="error">Represents the type of the <see cref="Result{TOk,TError}"/>Error.</param>
    [UsedImplicitly]
    public MappedEventResult(T correlationId, TError error) : this(correlationId, Result.Error<TOk, TError>(error))
    {
    }

    /// <summary>
    /// Represents a result of an operation of type <see cref="Result{TOk,TError}"/>.
    /// </summary>
    [JsonProperty]
    public Result<TOk, TError> Outcome { get;  }

    /// <inheritdoc/>
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        // nameof on the generic type gives "MappedEventResult" with no type arguments.
        builder.Append(nameof(MappedEventResult<T, TOk, TError>));
        builder.Append(" { ");
        // PrintMembers here always returns true, so the output looks like "MappedEventResult {
        // CorrelationId = 7, Outcome = … }".
        if (PrintMembers(builder))
        {
            builder.Append(" ");
        }
        builder.Append("}");
        return builder.ToString();
    }

    /// <inheritdoc/>
    protected override bool PrintMembers(StringBuilder builder)
    {
        // The base always writes CorrelationId and returns true, so a comma always separates it
        // from Outcome.
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }
        builder.Append("Outcome = ");
        builder.Append(Outcome.ToString());
        return true;
    }
}
