using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Foundation.Json;

public static class JsonExtensions
{
    /// <summary>
    /// None when the text is no JSON or no JSON array.
    /// </summary>
    public static Opt<JArray> ToJsonArray(this string content)
    {
        try
        {
            return JsonConvert.DeserializeObject(content) as JArray;
        }
        catch (JsonException)
        {
            return Opt.None<JArray>();
        }
    }

    /// <summary>
    /// None when the text is no JSON or no JSON object.
    /// </summary>
    public static Opt<JObject> ToJsonObject(this string content)
    {
        try
        {
            return JsonConvert.DeserializeObject(content) as JObject;
        }
        catch (JsonException)
        {
            return Opt.None<JObject>();
        }
    }

    /// <summary>
    /// One pair per array item of space-separated fields: the first field is the key, all fields
    /// joined by '*' the value; e.g. "git (global) [64bit]" gives ("git", "git*(global)*[64bit]").
    /// </summary>
    public static IEnumerable<KeyValuePair<string, object>> ToKeyValuePair(this JArray array)
    {
        foreach (var token in array)
        {
            var fields = token.ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length == 0) continue;
            yield return Pair.New(fields[0], (object)string.Join('*', fields));
        }
    }
}
