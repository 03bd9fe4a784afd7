using System.Collections;

namespace Ixdalin.Foundation;

public static class HashCode
{
    /// <summary>
    /// Hashes the objects in order; a collection (other than a string) adds its items, so equal
    /// sequences hash alike.
    /// </summary>
    public static int FromObjects(params object?[] objects)
    {
        var hash = new System.HashCode();
        foreach (var item in objects)
        {
            if (item is IEnumerable items and not string)
            {
                foreach (var element in items)
                {
                    hash.Add(element);
                }
            }
            else
            {
                hash.Add(item);
            }
        }

        return hash.ToHashCode();
    }

    public static int Combine<T1, T2>(T1 value1, T2 value2) => System.HashCode.Combine(value1, value2);
}
