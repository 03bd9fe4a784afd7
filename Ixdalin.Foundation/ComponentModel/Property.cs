using System.Collections.Specialized;

namespace Ixdalin.Foundation.ComponentModel;

/// <summary>
/// A named value of an entity.
/// </summary>
[Serializable]
public record Property(string Name, object Value);

/// <summary>
/// The properties of an entity by name.
/// </summary>
public interface IReadOnlyPropertyCollection : IReadOnlyDictionary<string, object>
{
}

/// <summary>
/// Properties that change: each change is raised with the <see cref="KeyValue{TKey, TValue}"/> of
/// the property as its item (the new one for Add and Replace, the old one for Remove).
/// </summary>
public interface IPropertyCollection : IReadOnlyPropertyCollection, INotifyCollectionChanged
{
    void Set(string name, object value);

    bool Remove(string name);
}
