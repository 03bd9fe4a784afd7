using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Foundation;

public static class ObjectExtensions
{
    /// <summary>
    /// Returns the value, or throws <see cref="ArgumentNullException"/> when it is null.
    /// </summary>
    public static T ThrowIfNull<T>(this T value, string? paramName = null)
        => value is null ? throw new ArgumentNullException(paramName) : value;

    /// <summary>
    /// The same check by plain name, for callers that import this class with <c>using static</c>.
    /// </summary>
    public static T ThrowIfNull<T>(T value) => value.ThrowIfNull(null);

    public static string ThrowIfNullOrEmpty(this string? value, string? paramName = null)
        => string.IsNullOrEmpty(value) ? throw new ArgumentNullException(paramName) : value;

    public static Guid ThrowIfEmpty(this Guid value, string? paramName = null)
        => value == Guid.Empty ? throw new ArgumentException("The value must not be empty.", paramName) : value;

    /// <summary>
    /// Equals that also holds when both sides are null.
    /// </summary>
    public static bool EqualsNullable<T>(this T? left, T? right)
        => left is null ? right is null : left.Equals(right);

    /// <summary>
    /// The messages of the exception and of all its inner exceptions, outermost first.
    /// </summary>
    public static string FlattenedMessages(this Exception exception)
    {
        var messages = new List<string>();
        Collect(exception);
        return string.Join(" ", messages);

        void Collect(Exception? current)
        {
            if (current is null) return;
            messages.Add(current.Message);
            if (current is AggregateException aggregate)
            {
                foreach (var inner in aggregate.InnerExceptions) Collect(inner);
            }
            else
            {
                Collect(current.InnerException);
            }
        }
    }

    public static T ParseToObject<T>(this string json) => JsonConvert.DeserializeObject<T>(json)!;

    /// <summary>
    /// The object as a JSON object; null members are left out unless Include is asked for.
    /// </summary>
    public static JObject ToJObject(this object value, NullValueHandling nullValueHandling = NullValueHandling.Ignore)
        => JObject.FromObject(value, new JsonSerializer { NullValueHandling = nullValueHandling });
}
