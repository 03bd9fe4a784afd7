/*
 * Provides a generic event base whose payload is a Result holding either a success value of type
 * TOk or an error of type TError, next to the correlation id kept by MessageIdentifiable. Two
 * convenience constructors wrap a bare value or a bare error. The equality, hash and text members
 * then add Outcome on top of what the base already handles.
 */
using System.Text;
using Ixdalin.Foundation;

namespace ServiceBus.Akka.Messages.Contract.Events;

public abstract record
  MappedEventResult<T, TOk, TError>(T correlationId, Result<TOk, TError> outcome) : MessageIdentifiable<T>(correlationId), IEquatable<MappedEventResult<T, TOk, TError>>
{

  public Result<TOk, TError> Outcome { get; } = outcome;

  #region Constructors
  /// <summary>
  /// Wraps the value with Result.Ok and chains to the primary constructor. When TOk and TError are
  /// the same type, a one-argument call cannot choose between this constructor and the next.
  /// </summary>
  public MappedEventResult( T correlationId, TOk result )
    : this( correlationId, Result.Ok<TOk, TError>( result ) )
  {
  }
  public MappedEventResult( T correlationId, TError error )
    : this( correlationId, Result.Error<TOk, TError>( error ) )
  {
  }
  #endregion

  /// <summary>
  /// with { } clones through the runtime type, so a derived event keeps its own type and fields in
  /// the copy.
  /// </summary>
  public override MappedEventResult<T, TOk, TError> ToCopy() => this with { };

  protected override Type EqualityContract => typeof(MappedEventResult<T, TOk, TError>);
  public override string ToString()
  {
    StringBuilder stringBuilder = new StringBuilder();
    stringBuilder.Append("MappedEventResult");
    stringBuilder.Append(" { ");
    if (PrintMembers(stringBuilder))
    {
      stringBuilder.Append(' ');
    }

    stringBuilder.Append('}');
    return stringBuilder.ToString();
  }

  protected override bool PrintMembers(StringBuilder builder)
  {
    if (base.PrintMembers(builder))
    {
      builder.Append(", ");
    }

    builder.Append("Outcome = ");
    builder.Append(Outcome.ToString());
    return true;
  }

  public override int GetHashCode()
  {
    // Extends the base hash the same way Equals extends the base comparison, so Outcome takes part
    // in both.
    return base.GetHashCode() * -1521134295 + EqualityComparer<Result<TOk, TError>>.Default.GetHashCode(Outcome);
  }

  public virtual bool Equals(MappedEventResult<T, TOk, TError>? other)
  {
    return (object)this == other || (base.Equals(other) && EqualityComparer<Result<TOk, TError>>.Default.Equals(Outcome, other.Outcome));
  }
}
