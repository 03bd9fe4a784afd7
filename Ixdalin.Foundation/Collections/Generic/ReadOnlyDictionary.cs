using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Foundation.Collections.Generic;

/// <summary>
/// A read-only view of a dictionary. It holds the dictionary in a plain field, so a serializer rebuilds it
/// on another node.
/// </summary>
[Serializable]
public class ReadOnlyDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
    where TKey : notnull
{
    private readonly IDictionary<TKey, TValue> _entries;

    public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
    {
        _entries = dictionary;
    }

    public TValue this[TKey key] => _entries[key];

    public IEnumerable<TKey> Keys => _entries.Keys;

    public IEnumerable<TValue> Values => _entries.Values;

    public int Count => _entries.Count;

    public bool ContainsKey(TKey key) => _entries.ContainsKey(key);

    public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value) => _entries.TryGetValue(key, out value);

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _entries.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
