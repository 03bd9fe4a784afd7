/*
 * An optional value held in a struct. The private constructor marks it Some only for a non-null
 * value, so converting null and default(Opt<T>) both give None. The implicit conversion is the
 * only way to wrap a value: Opt.Some adds a null check on top of it, and Opt.None returns default.
 */
namespace Ixdalin.Foundation;

/// <summary>
/// An optional value. The default value is None, and so is a null converted to it.
/// </summary>
[Serializable]
public readonly struct Opt<T> : IEquatable<Opt<T>>
{
    private readonly bool _isSome;
    private readonly T _value;

    private Opt(T value)
    {
        // For example, string s = null; Opt<string> o = s; gives None. For a non-nullable value
        // type such as int, 0 is Some.
        _isSome = value is not null;
        _value = value;
    }

    public bool IsSome => _isSome;

    public bool IsNone => !_isSome;

    /// <summary>
    /// On None this returns default(T), such as null or 0, so it cannot tell None from a Some
    /// holding 0; check IsSome for that.
    /// </summary>
    public T ValueOrDefault() => _isSome ? _value : default!;

    public T ValueOrThrow() => _isSome ? _value : throw new InvalidOperationException($"Opt<{typeof(T).Name}> has no value.");

    public static implicit operator Opt<T>(T value) => new(value);

    public bool Equals(Opt<T> other)
        => _isSome == other._isSome && EqualityComparer<T>.Default.Equals(_value, other._value);

    public override bool Equals(object? obj) => obj is Opt<T> other && Equals(other);

    /// <summary>
    /// None hashes to 0; Some hashes its value.
    /// </summary>
    public override int GetHashCode() => _isSome ? EqualityComparer<T>.Default.GetHashCode(_value!) : 0;

    public override string ToString() => _isSome ? $"Some: {_value}" : "None";

    public static bool operator ==(Opt<T> left, Opt<T> right) => left.Equals(right);

    public static bool operator !=(Opt<T> left, Opt<T> right) => !left.Equals(right);

    /// <summary>
    /// Comparing with a raw T wraps it first, so opt == null is true exactly when opt is None.
    /// </summary>
    public static bool operator ==(Opt<T> left, T right) => left.Equals(new Opt<T>(right));

    public static bool operator !=(Opt<T> left, T right) => !(left == right);
}

public static class Opt
{
    /// <summary>
    /// Unlike the implicit conversion, this throws ArgumentNullException on null instead of giving
    /// None.
    /// </summary>
    public static Opt<T> Some<T>(T value)
        => value is null ? throw new ArgumentNullException(nameof(value)) : (Opt<T>)value;

    public static Opt<T> None<T>() => default;
}
