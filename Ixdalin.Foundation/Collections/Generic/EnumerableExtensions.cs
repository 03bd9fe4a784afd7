using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Foundation.Collections.Generic;

public static class EnumerableExtensions
{
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var item in source)
        {
            action(item);
        }
    }

    /// <summary>
    /// Item by item equality in order; two nulls are equal.
    /// </summary>
    public static bool IsEqualTo<T>(this IEnumerable<T>? first, IEnumerable<T>? second)
        => first is null ? second is null : second is not null && first.SequenceEqual(second);

    /// <summary>
    /// The items that stand in only one of the two sequences.
    /// </summary>
    public static IEnumerable<T> Difference<T>(this IEnumerable<T> first, IEnumerable<T> second)
        => first.Except(second).Concat(second.Except(first));

    public static IEnumerable<T> InsertHead<T>(this IEnumerable<T> source, T item) => source.Prepend(item);

    /// <summary>
    /// The sequence with the item appended; the source is not changed.
    /// </summary>
    public static IEnumerable<T> Concat<T>(this IEnumerable<T> source, T item) => source.Append(item);

    /// <summary>
    /// The zero-based position of the item, or -1 when it is absent.
    /// </summary>
    public static int GetIndexOf<T>(this IEnumerable<T> source, T item)
    {
        var index = 0;
        foreach (var current in source)
        {
            if (EqualityComparer<T>.Default.Equals(current, item)) return index;
            index++;
        }

        return -1;
    }

    public static bool IsNullOrEmpty<T>([NotNullWhen(false)] this IEnumerable<T>? source)
        => source is null || !source.Any();

    public static IEnumerable<T> ThrowIfEmpty<T>(this IEnumerable<T> source, string? paramName = null)
        => source.ThrowIfNull(paramName).Any() ? source : throw new ArgumentException("The value must not be empty.", paramName);
}
