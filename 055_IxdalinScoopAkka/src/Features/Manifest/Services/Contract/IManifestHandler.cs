/*
 * Contract for checking whether a manifest exists, loading it as JSON together with a status, and
 * extracting the requested keys with an error message.
 */
using Ixdalin.Foundation;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Scoop.Akka.Features.Manifest.Services.Contract;

public interface IManifestHandler<TStatus>
{
    TStatus ComponentManifestExists(string manifestPath);
    Opt<JObject> GetManifestJsonData(string manifestPath, out TStatus status);
    IDictionary<string, object> MapManifestDataKeysValues(JObject json, IEnumerable<string> keys, out string errorMessage);
}
