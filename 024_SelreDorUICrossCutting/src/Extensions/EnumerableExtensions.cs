/*
 * Wraps a synchronous sequence as an async stream, yielding control before each element reaches
 * the consumer.
 */
namespace SelreDor.UI.CrossCutting.Extensions;

public static class EnumerableExtensions
{
    public static async IAsyncEnumerable<T> ToAsyncEnumerable<T>(this IEnumerable<T> source)
    {
        foreach (var element in source)
        {
            await Task.Yield();
            yield return element;
        }
    }
}
