using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Scoop.Akka.Features.Manifest.Services.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Scoop.Akka.Features.Manifest.Services;

/// <summary>
/// Handles the validation of manifests in a Scoop environment.
/// </summary>
public class ScoopManifestHandler : IManifestHandler<ScoopManifestStatus>
{
    /// <summary>
    /// Checks if the manifest exists at the specified path.
    /// </summary>
    /// <param name="manifestPath">The path to the manifest file.</param>
    /// <returns>A ScoopManifestStatus indicating the status of the manifest.</returns>
    public ScoopManifestStatus ComponentManifestExists(string manifestPath)
    {
        // File.Exists returns false rather than throwing for null, empty or invalid paths and for
        // denied access, so those all report NOT_FOUNDED.
        try
        {
            var fileExists = File.Exists(manifestPath);
            if (!fileExists)
                return ScoopManifestStatus.NOT_FOUNDED;

            return ScoopManifestStatus.FOUNDED;
        }
        catch (Exception)
        {
            return ScoopManifestStatus.UNKNOWN;
        }
    }

    /// <summary>
    /// Retrieves the JSON data from the manifest file.
    /// </summary>
    /// <param name="manifestPath">The path to the manifest file.</param>
    /// <param name="status">The status of the operation.</param>
    /// <returns>An optional JObject containing the JSON data.</returns>
    public virtual Opt<JObject> GetManifestJsonData(string manifestPath, out ScoopManifestStatus status)
    {
        // On success the returned value carries the result and status stays UNKNOWN. Only the
        // failure paths set a specific status.
        status = ScoopManifestStatus.UNKNOWN;

        if (!File.Exists(manifestPath))
        {
            status = ScoopManifestStatus.NOT_FOUNDED;
            return Opt.None<JObject>();
        }

        // Exceptions from reading the file are not caught here and reach the caller.
        var jsonObject = ToJsonObject(File.ReadAllText(manifestPath));
        if (jsonObject.IsNone)
        {
            status = ScoopManifestStatus.WRONG_FORMAT;
            return Opt.None<JObject>();
        }

        return jsonObject;
    }

    /// <summary>
    /// Maps the keys and values from the manifest JSON data to a dictionary.
    /// </summary>
    /// <param name="json">The JSON data of the manifest.</param>
    /// <param name="keys">The keys to be extracted.</param>
    /// <param name="errorMessage">The error message, if any.</param>
    /// <returns>A dictionary containing the key-value pairs.</returns>
    public virtual IDictionary<string, object> MapManifestDataKeysValues(JObject json, IEnumerable<string> keys, out string errorMessage)
    {
        errorMessage = string.Empty;

        var x64ArchitectureProperties = new[] { "hash", "url" };
        var x64ArchitectureKey = "architecture.64bit.";

        var selectors = new List<string>();

        // When architecture.64bit exists, "hash" and "url" are read from it and every other key
        // from the root. For example, keys ["version","url"] become
        // ["version","architecture.64bit.url"].
        if (json["architecture"]?["64bit"] != null)
            selectors.AddRange(keys.Select(key => x64ArchitectureProperties.Contains(key) ? x64ArchitectureKey + key : key));
        else
            selectors.AddRange(keys);

        // The prefix is stripped again, so result keys match the requested names. A duplicate
        // requested key makes ToDictionary throw.
        var manifestKeyValues = GetKeyValues(json, selectors)
                                .ToDictionary(kvp => kvp.Key.Replace(x64ArchitectureKey, string.Empty), kvp => kvp.Value);

        // Reached when none of the requested keys was found.
        if (manifestKeyValues.IsNullOrEmpty())
        {
            errorMessage = "Keys are empty.";
            return ImmutableDictionary<string, object>.Empty;
        }

        // A single missing key discards the whole result. The message lists every requested key,
        // not only the missing ones.
        if (keys.Any(key => !manifestKeyValues.ContainsKey(key)))
        {
            errorMessage = $"Keys {string.Join(", ", keys)} does not exist.";
            return ImmutableDictionary<string, object>.Empty;
        }

        return NormalizeValues(manifestKeyValues);
    }

    private Opt<JObject> ToJsonObject(string content)
    {
        try
        {
            // Malformed JSON, or JSON whose root is not an object, throws and becomes None.
            return JsonConvert.DeserializeObject<JObject>(content);
        }
        catch (Exception)
        {
            return Opt.None<JObject>();
        }
    }

    private IEnumerable<KeyValuePair<string, object>> GetKeyValues(JObject obj, IEnumerable<string> keys)
    {
        foreach (var key in keys)
        {
            // The key is a JSONPath, so dotted names walk nested objects. Keys that are absent are
            // skipped silently.
            var token = obj.SelectToken(key);
            if (token == null)
                continue;

            if (token is JArray jArray)
            {
                var objects = jArray.ToArray();
                if ("bin".Equals(key) && objects.Length > 0)
                {
                    yield return Pair.New(key, (object)objects.Select(item => item.ToString()).ToArray());
                    continue;
                }

                var value = string.Empty;
                foreach (var item in objects)
                    value += $"{item}*";
                // A non-empty bin array is kept as string[], so NormalizeValues takes its first
                // entry. Other array items are joined with '*': ["a","b"] gives "a*b", and an empty
                // array gives "".
                yield return Pair.New(key, (object)(value.Length > 0 ? value.Substring(0, value.Length - 1) : value));
            }
            else
            {
                // A JValue string prints without quotes, while an object prints as its JSON text.
                yield return Pair.New(key, token.ToString() as object);
            }
        }
    }

    private IDictionary<string, object> NormalizeValues(IDictionary<string, object> dictionary)
    {
        string Normalize(string str)
        {
            // Keeps the text after the last backslash: "bin\\tool.exe" gives "tool.exe". Forward
            // slashes are left alone. For a '*'-joined value, only the text after its final
            // backslash remains.
            var index = str.LastIndexOf('\\');

            if (-1 == index)
                return str;

            return str[(index + 1)..];
        }

        var newDictionary = new Dictionary<string, object>();

        // Values that are neither string nor string[] are left out of the result.
        foreach (var kvp in dictionary)
        {
            // Any key ending in "url" is copied unchanged and never trimmed.
            if (kvp.Key.EndsWith("url"))
            {
                newDictionary.Add(kvp.Key, kvp.Value);
                continue;
            }

            //string type
            if (kvp.Value is string str)
                newDictionary.Add(kvp.Key, Normalize(str));

            //string[] type
            if (kvp.Value is string[] strArray)
            {
                var normalizedArray = strArray.Select(Normalize).ToArray();

                if ("bin".Equals(kvp.Key))
                {
                    newDictionary.Add(kvp.Key, normalizedArray[0]);
                    continue;
                }

                newDictionary.Add(kvp.Key, normalizedArray);
            }
        }

        return newDictionary;
    }
}
