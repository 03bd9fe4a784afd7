/*
 * Locates Scoop manifests on disk, checks the manifest folder, and extracts selected fields from
 * manifest JSON. GetLocalManifestPath yields the folder under the Scoop root, ValidateManifestFile
 * checks its contents, GetManifestJsonData loads one file, and MapManifestDataKeysValues takes
 * component-info key names, translates them to manifest keys, reads those values, and renames them
 * back with paths reduced to their last segment. Problems are reported through out strings with a
 * null or None result, while missing SCOOP variables throw.
 */
namespace Scoop.Akka.Services;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Foundation.Json;
using Newtonsoft.Json.Linq;

public class ScoopManifestService
{
    /// <summary>
    /// Joins the Scoop root to the bucket path, which defaults to \buckets\ixdalin when null. A
    /// leading backslash is dropped so the separator is never doubled. For example, C:\scoop with
    /// \buckets\x gives C:\scoop\buckets\x.
    /// </summary>
    public virtual string? GetLocalManifestPath(string? manifestBucket)
    {
        var scoopPath = this.GetScoopPath();

        var remoteManifestPath = manifestBucket ?? @"\buckets\ixdalin";

        // Reachable only when manifestBucket is an empty string, since null has already been
        // replaced by the default.
        if(string.IsNullOrEmpty(remoteManifestPath))
        {
            throw new ArgumentNullException("localManifestPath");
        }

        return Path.Combine(scoopPath, remoteManifestPath[0] != '\\' ? remoteManifestPath : remoteManifestPath.Substring(1, remoteManifestPath.Length - 1));
    }

    private string GetScoopPath()
    {
        // On Windows SCOOP is read from the user environment, elsewhere from the process; the
        // fallback SCOOP_GLOBAL comes from the machine scope on Windows, and an
        // ArgumentNullException is thrown when neither is set.
        var path = Environment.GetEnvironmentVariable("SCOOP", OperatingSystem.IsWindows() ? EnvironmentVariableTarget.User : EnvironmentVariableTarget.Process);

        if (string.IsNullOrEmpty(path))
        {
            path = Environment.GetEnvironmentVariable("SCOOP_GLOBAL", OperatingSystem.IsWindows() ? EnvironmentVariableTarget.Machine : EnvironmentVariableTarget.Process);

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }
        }

        return path;
    }

    public virtual Opt<JObject> GetManifestJsonData(string component, string manifestPath, out string errorMessage)
    {
        errorMessage = string.Empty;

        if (!File.Exists(manifestPath))
        {
            errorMessage = $"Manifest file from Component {component} does not exist: {manifestPath}";
            return Opt.None<JObject>();
        }

        var json = File.ReadAllText(manifestPath).ToJsonObject();
        if (json.IsNone)
        {
            errorMessage = $"Manifest file from Component {component} with wrong format: {manifestPath}";
            return Opt.None<JObject>();
        }

        return json;
    }

    /// <summary>
    /// Succeeds only when every requested field exists in the JSON; on failure it returns null with
    /// errorMessage set.
    /// </summary>
    public virtual IDictionary<string, object>? MapManifestDataKeysValues(JObject json, IEnumerable<string> keys, out string? errorMessage)
    {
        errorMessage = string.Empty;

        // Select is lazy, so this mapping is evaluated again each time expectedKeys is enumerated
        // below.
        var expectedKeys = keys.Select(ComponentInfoManifestMap.ToManifestValue);

        var manifestKeyValues = this.GetKeyValues(json, expectedKeys)
                                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        if (manifestKeyValues.IsNullOrEmpty())
        {
            errorMessage = "Keys are empty.";
            return null;
        }

        // Despite its name this is true when any expected key is missing; asking for Version and
        // Reboot when only version exists fails the whole map.
        var containsKeys = expectedKeys.Any(key => !manifestKeyValues.ContainsKey(key));

        if (containsKeys)
        {
            errorMessage = $"Keys {string.Join(", ", expectedKeys)} does not exist.";
            return null;
        }

        return this.NormalizeValues(manifestKeyValues);
    }

    /// <summary>
    /// A non-empty bin array is returned as a string array, other array values are joined with '*',
    /// so ["a","b"] gives a*b, and scalars use their string form.
    /// Keys absent from the JSON are skipped.
    /// </summary>
    private IEnumerable<KeyValuePair<string, object>> GetKeyValues(JObject obj, IEnumerable<string> keys)
    {
        foreach (var key in keys)
        {
            var currentToken = obj[key];

            if (currentToken != null)
            {
                if (currentToken is JArray)
                {
                    var valuesNodes = (currentToken as JArray)!.ToArray();
                    if ("bin" == key && valuesNodes.Length > 0)
                    {
                        yield return Pair.New<string, object>(key, valuesNodes.Select(item => $"{item}").ToArray());
                        continue;
                    }

                    string stringValue = string.Empty;
                    foreach (var item in valuesNodes)
                    {
                        stringValue += $"{item}*";
                    }

                    // Drops the trailing '*'; an empty array, including an empty bin array, gives
                    // an empty string.
                    yield return Pair.New<string, object>(key, stringValue.Length > 0 ? stringValue.Substring(0, stringValue.Length - 1) : stringValue);
                }
                else
                {
                    yield return Pair.New<string, object>(key, currentToken.ToString());
                }
            }
        }

        yield break;
    }

    /// <summary>
    /// Renames manifest keys back to component-info names and strips directory parts with
    /// Normalize; values that are neither string nor string array are dropped. For CliExecutable
    /// only the first array entry is kept, so bin ["tools\\a.exe","b.exe"] gives "a.exe".
    /// </summary>
    private IDictionary<string, object> NormalizeValues(IDictionary<string, object> dictionary)
    {
        var normalized = new Dictionary<string, object>();

        foreach (var kvp in dictionary)
        {
            var key = ComponentInfoManifestMap.ToComponentInfoValue(kvp.Key);

            if (!string.IsNullOrEmpty(key))
            {
                if (kvp.Value is string value)
                {
                    normalized.Add(key, Normalize(value));
                    continue;
                }

                if (kvp.Value is string[] multipleValues)
                {
                    var normalizedValues = multipleValues.Select(value => Normalize(value)).ToArray();

                    if ("CliExecutable" == key)
                    {
                        normalized.Add(key, normalizedValues[0]);
                    }
                    else
                    {
                        normalized.Add(key, normalizedValues);
                    }
                }
            }
        }

        return normalized;
    }

    /// <summary>
    /// Requires an existing, non-empty directory with only .json files, one of them named
    /// manifestFilename ignoring case; the first check that fails sets errorMessage and returns
    /// false, and a missing directory reports "No Metadata Content.".
    /// </summary>
    public virtual bool ValidateManifestFile(string manifestPath, string manifestFilename, out string errorMessage)
    {
        errorMessage = string.Empty;

        if (string.IsNullOrEmpty(manifestPath))
        {
            errorMessage = "Manifest Path don't exists";
            return false;
        }

        var files = this.GetFiles(manifestPath);

        if (files.Length.Equals(0))
        {
            errorMessage = "No Metadata Content.";
            return false;
        }

        if (this.AnyFileNotJson(files))
        {
            errorMessage = "Metadata Content Corrupted.";
            return false;
        }

        if (!this.ComponentManifestIsPresent(files, manifestFilename))
        {
            errorMessage = "Component metadata missing.";
            return false;
        }

        return true;
    }

    private FileInfo[] GetFiles(string path)
    {
        var directory = new DirectoryInfo(path);

        // A missing directory gives an empty array instead of throwing, and only top-level files
        // are listed.
        return directory.Exists ? directory.GetFiles() : new FileInfo[0];
    }

    /// <summary>
    /// The extension comparison is case-sensitive, so a file ending in .JSON counts as not JSON.
    /// </summary>
    private bool AnyFileNotJson(FileInfo[] files)
        => files.Any(file => file.Extension != ".json");

    private bool ComponentManifestIsPresent(FileInfo[] files, string expectedManifestName)
        => files.Any(file => file.Name.Equals(expectedManifestName, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Returns the text after the last backslash, so "bin\\tool.exe" gives "tool.exe" and
    /// "tool.exe" is unchanged; forward slashes are not treated as separators.
    /// </summary>
    internal static string Normalize(string str)
    {
        var index = str.LastIndexOf('\\');
        if (index == -1)
        {
            return str;
        }

        const int jump = 1;

        return str.Substring(index + jump, str.Length - (index + jump));
    }
}
