/*
 * A read-only wrapper over a list; changes to that list show through.
 */
namespace Ixdalin.Foundation.Collections.Generic;

[Serializable]
public class ReadOnlyList<T> : System.Collections.ObjectModel.ReadOnlyCollection<T>
{
    public ReadOnlyList(IList<T> list) : base(list)
    {
    }
}
