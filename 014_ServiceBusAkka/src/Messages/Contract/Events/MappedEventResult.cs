using System.Text;
using Ixdalin.Foundation;

namespace ServiceBus.Akka.Messages.Contract.Events;

/// <summary>
/// Message carrying either a success value or an error for a correlation id.
/// </summary>
public abstract class
  MappedEventResult<T, TOk, TError>(T correlationId, Result<TOk, TError> outcome) : MessageIdentifiable<T>(correlationId), IEquatable<MappedEventResult<T, TOk, TError>>
{

  public Result<TOk, TError> Outcome { get; } = outcome ?? throw new ArgumentNullException( nameof( outcome ) );

  #region Constructors
  public MappedEventResult( T correlationId, TOk result )
    : this( correlationId, Result.Ok<TOk, TError>( result ) )
  {
  }
  public MappedEventResult( T correlationId, TError error )
    : this( correlationId, Result.Error<TOk, TError>( error ) )
  {
  }
  #endregion

  public abstract override MappedEventResult<T, TOk, TError> ToCopy();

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

  public static bool operator ==(MappedEventResult<T, TOk, TError>? left, MappedEventResult<T, TOk, TError>? right)
  {
    // Casting one side to object makes the first test a reference comparison, not a call back into
    // this operator.
    return left == (object)right || ((object)left != null && left.Equals(right));
  }

  public static bool operator !=(MappedEventResult<T, TOk, TError> left, MappedEventResult<T, TOk, TError> right)
  {
    return !(left == right);
  }

  public override int GetHashCode()
  {
    return base.GetHashCode() * -1521134295 + EqualityComparer<Result<TOk, TError>>.Default.GetHashCode(Outcome);
  }

  public override bool Equals(object? obj)
  {
    return Equals(obj as MappedEventResult<T, TOk, TError>);
  }

  /// <summary>
  /// Sealed so that comparing through the base type still routes to the overload below and includes
  /// Outcome.
  /// </summary>
  public sealed override bool Equals(MessageIdentifiable<T>? other)
  {
    return Equals((object)other);
  }

  public virtual bool Equals(MappedEventResult<T, TOk, TError>? other)
  {
    // base.Equals returns false for a null other, so other.Outcome is only read once other is
    // known to be non-null.
    return (object)this == other || (base.Equals(other) && EqualityComparer<Result<TOk, TError>>.Default.Equals(Outcome, other.Outcome));
  }

  /// <summary>
  /// The copy shares the same Outcome instance as the original.
  /// </summary>
  protected MappedEventResult(MappedEventResult<T, TOk, TError> original)
  : this(original.CorrelationId, original.Outcome)
  {
  }
}
