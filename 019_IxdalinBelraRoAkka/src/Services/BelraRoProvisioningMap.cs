/*
 * Converts provisioning and connection payloads between raw bytes and key/value dictionaries using
 * Newtonsoft JSON. Both Map methods follow one path: GetJson parses the bytes, the requested keys
 * are translated through ProvisioningInfoPayloadMap, and GetKeyValues pulls the matching top-level
 * properties, skipping absent or unrecognised ones. Parse failures and an empty key list come back
 * as error results.
 */
using Ixdalin.Foundation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;

namespace Ixdalin.BelraRo.Akka.Services;

public class BelraRoProvisioningMap : IBelraRoProvisioningMap
{
    public Result<byte[], Exception> MapRequestInfo()
    {
        // An empty JObject serialises to "{}", so the request payload carries no fields.
        var requestPayload = new JObject().ToString();
        return Result.Ok(Encoding.Default.GetBytes(requestPayload));
    }

    public Result<IDictionary<string, object>, Exception> MapConnectionInfo(byte[] content, IReadOnlyCollection<string> keys)
    {
        // Parse from source.
        var jObject = GetJson(content);
        if (jObject is null)
        {
            return Result.Error<IDictionary<string, object>>(new Exception("Connection Info corrupted."));
        }

        // Build inputs.
        var mappedKeys = keys.Select(ProvisioningInfoPayloadMap.ToConnectionPayloadValue);
        // Select keeps one entry per input key, nulls included, so this fires only when keys is
        // empty, not when no key is recognised.
        if (mappedKeys.Count().Equals(0))
        {
            return Result.Error<IDictionary<string, object>>(new Exception("Connection Info not found."));
        }

        // Repeated key names would make ToDictionary throw, since each surviving key becomes a
        // dictionary key.
        var candidates = GetKeyValues(jObject, mappedKeys).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        return Result.Ok(candidates as IDictionary<string, object>);
    }

    public Result<IDictionary<string, object>, Exception> MapProvisioningInfo(byte[] content,
            IReadOnlyCollection<string> keys)
    {
        // Parse from source.
        var jObject = GetJson(content);
        if (jObject is null)
        {
            return Result.Error<IDictionary<string, object>>(new Exception("Provision Info corrupted."));
        }

        // Build inputs.
        var mappedKeys = keys.Select(ProvisioningInfoPayloadMap.ToProvisioningPayloadValue);
        if (mappedKeys.Count().Equals(0))
        {
            return Result.Error<IDictionary<string, object>>(new Exception("Provision Info not found."));
        }

        var candidates = GetKeyValues(jObject, mappedKeys).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        return Result.Ok(candidates as IDictionary<string, object>);
    }

    private JObject? GetJson(byte[] content)
    {
        try
        {
            // Valid JSON that is not an object, such as an array, also yields null through the as
            // cast.
            return JsonConvert.DeserializeObject(Encoding.Default.GetString(content)) as JObject;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private IEnumerable<KeyValuePair<string, object>> GetKeyValues(JObject obj, IEnumerable<string?> keys)
    {
        foreach (var key in keys)
        {
            if (key is not null)
            {
                var content = obj[key];
                if (content is not null)
                {
                    // Values are stored as the token's ToString text, not as typed JSON.
                    yield return Pair.New(key, content.ToString() as object);
                }
            }
        }
    }
}
