/*
 * Holds an entity's properties in a dictionary keyed by name, and raises CollectionChanged on each
 * Set and on each Remove that finds its name. Each event carries KeyValue items, not KeyValuePair.
 * Building the collection copies the name/value pairs once and raises nothing. Reads go straight
 * to the dictionary.
 */
using System.Collections;
using System.Collections.Specialized;
using Ixdalin.Foundation.ComponentModel;

namespace Ixdalin.Foundation.Collections.ObjectModel;

public class PropertyCollection : IPropertyCollection
{
    private readonly Dictionary<string, object> _properties;

    public PropertyCollection(IEnumerable<Property> properties)
    {
        // ToDictionary throws ArgumentException when two properties share a name, and names are
        // compared case-sensitively.
        _properties = properties.ToDictionary(property => property.Name, property => property.Value);
    }

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    /// <summary>
    /// An unknown key throws KeyNotFoundException; use TryGetValue to probe.
    /// </summary>
    public object this[string key] => _properties[key];

    public IEnumerable<string> Keys => _properties.Keys;

    public IEnumerable<object> Values => _properties.Values;

    public int Count => _properties.Count;

    public bool ContainsKey(string key) => _properties.ContainsKey(key);

    public bool TryGetValue(string key, out object value) => _properties.TryGetValue(key, out value!);

    public void Set(string name, object value)
    {
        // The old value is read before the overwrite so that a Replace event can carry it. For
        // example, Set("a", 2) over ("a", 1) raises Replace with new item [a, 2] and old item [a,
        // 1].
        var replaced = _properties.TryGetValue(name, out var old);
        _properties[name] = value;
        var item = new KeyValue<string, object>(name, value);
        // Handlers run after the dictionary has changed, so they already see the new value.
        CollectionChanged?.Invoke(this, replaced
            ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, new KeyValue<string, object>(name, old!))
            : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
    }

    public bool Remove(string name)
    {
        // A missing name returns false and raises no event.
        if (!_properties.Remove(name, out var old)) return false;
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
            new KeyValue<string, object>(name, old)));
        return true;
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _properties.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public static class PropertyCollectionExtensions
{
    /// <summary>
    /// A changeable copy of the properties; building it raises no change.
    /// </summary>
    public static IPropertyCollection ToPropertyCollection(this IEnumerable<Property> properties)
        => new PropertyCollection(properties);
}
