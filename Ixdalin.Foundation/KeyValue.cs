/*
 * A key/value struct whose default instance is flagged empty, so default differs from a pair built
 * with a default key and value.
 */
namespace Ixdalin.Foundation;

/// <summary>
/// A key and its value. The default value is empty.
/// </summary>
[Serializable]
public readonly struct KeyValue<TKey, TValue> : IEquatable<KeyValue<TKey, TValue>>
{
    /// <summary>
    /// Only the constructor sets this to true; default(KeyValue) leaves it false, which IsEmpty
    /// reports.
    /// </summary>
    private readonly bool _isSet;

    public KeyValue(TKey key, TValue value)
    {
        _isSet = true;
        Key = key;
        Value = value;
    }

    public TKey Key { get; }

    public TValue Value { get; }

    public bool IsEmpty => !_isSet;

    /// <summary>
    /// Equality includes the flag, so new KeyValue&lt;string, int&gt;(null, 0) does not equal
    /// default, although both hold a null key and a 0 value.
    /// </summary>
    public bool Equals(KeyValue<TKey, TValue> other)
        => _isSet == other._isSet
           && EqualityComparer<TKey>.Default.Equals(Key, other.Key)
           && EqualityComparer<TValue>.Default.Equals(Value, other.Value);

    public override bool Equals(object? obj) => obj is KeyValue<TKey, TValue> other && Equals(other);

    /// <summary>
    /// The hash leaves out the flag, so those two unequal values hash alike.
    /// </summary>
    public override int GetHashCode() => System.HashCode.Combine(Key, Value);

    public override string ToString() => $"[{Key}, {Value}]";
}

public static class Pair
{
    /// <summary>
    /// Builds the BCL KeyValuePair, not KeyValue, with the types inferred from the arguments.
    /// </summary>
    public static KeyValuePair<TKey, TValue> New<TKey, TValue>(TKey key, TValue value) => new(key, value);
}
