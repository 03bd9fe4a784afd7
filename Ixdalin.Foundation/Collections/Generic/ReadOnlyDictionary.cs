namespace Ixdalin.Foundation.Collections.Generic;

[Serializable]
public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    where TKey : notnull
{
    public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
    {
    }
}
