/*
 * Turns software DTOs into Json.NET objects: the software updatable feature, its
 * installed-dependencies property and its last-operation property. It also reads operation values
 * back out of raw message bytes. The build methods copy DTO fields into the payload classes and
 * serialize them with NullValueHandling.Ignore. A null DTO, or one failing its validity check,
 * yields an empty or minimal payload. The read path decodes the bytes to a JObject, walks it
 * recursively for a fixed key list, and keeps the first value found for each key. The class holds
 * no state, so its methods can be called in any order.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Ditto.Akka.Payloads;
using Ixdalin.Ditto.Akka.Payloads.Features;
using Ixdalin.Ditto.Akka.Services.Contract;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static Ixdalin.Foundation.Pair;

namespace Ixdalin.Ditto.Akka.Services
{
    public class SoftwareUpdatableFeatureService : ISoftwareUpdatableFeatureService
    {
        /// <summary>
        /// Any missing key leaves its field null. Content that cannot be parsed gives a result with
        /// every field null. A key found more than once, for example at the top level and again
        /// inside a nested object, keeps the first value found.
        /// </summary>
        public ISoftwareUpdatableOperationResult GetSoftwareUpdatableOperationValues(byte[] content)
        {
            // Only the six keys read below go into the result; any other key found by the walk is
            // ignored.
            var values = GetValues(DigitalTwinInfoPayloadMap.SoftwareUpdatableOperationKeys(), content);

            values.TryGetValue("path", out var path);
            values.TryGetValue("correlationId", out var correlationId);
            values.TryGetValue("name", out var moduleName);
            values.TryGetValue("version", out var version);
            values.TryGetValue("timeout", out var timeout);
            values.TryGetValue("url", out var url);

            // Every stored value is already a string produced by GetKeyValues, and ?. keeps an
            // absent key null.
            return new Ixdalin.Ditto.Akka.DTO.SoftwareUpdatableOperationResult(
                path?.ToString(),
                correlationId?.ToString(),
                moduleName?.ToString(),
                version?.ToString(),
                timeout?.ToString(),
                url?.ToString());
        }

        /// <summary>
        /// Unparsable content returns an empty dictionary, which is how every field ends up null.
        /// The walk follows the key list order and descends into a key's object before moving to
        /// the next key, so a nested hit can come before a top-level one and win under g.First().
        /// </summary>
        private IDictionary<string, object> GetValues(IEnumerable<string> keys, byte[] content)
        {
            var json = GetJson(content);

            if (json is null)
                return new Dictionary<string, object>();

            return GetKeyValues(json, keys).GroupBy(kvp => kvp.Key).ToDictionary(g => g.Key, g => g.First().Value);
        }

        /// <summary>
        /// Any exception from decoding or parsing, including a null array, becomes null.
        /// Encoding.Default is UTF-8 on .NET Core but the system code page on .NET Framework.
        /// </summary>
        private JObject GetJson(byte[] content)
        {
            try
            {
                return Encoding.Default.GetString(content).ParseToObject<JObject>();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A lazy iterator. For each listed key present on this object, an object value is searched
        /// again with the full key list, an array is searched element by element, and any other
        /// value is yielded as its string. A key whose value is an object or array never yields
        /// itself; for example "url": ["a","b"] yields (url,"a") and (url,"b").
        /// </summary>
        private IEnumerable<KeyValuePair<string, object>> GetKeyValues(JObject obj, IEnumerable<string> keys)
        {
            foreach (var key in keys)
            {

                // The JObject indexer returns null for an absent key, which skips that key.
                var property = obj[key];
                if (property != null)
                {
                    if (property is JObject jObject)
                    {
                        var subValues = GetKeyValues(jObject, keys);
                        foreach (var subKVP in subValues)
                            yield return subKVP;
                    }
                    else
                    {
                        if (property is JArray jArray)
                        {
                            // Elements that are objects are searched recursively; any other
                            // element is yielded under the array's own key.
                            var subJObjects = jArray.ToArray();
                            foreach (var subJObject in subJObjects)
                            {
                                if (subJObject is JObject jObjectWithin)
                                {
                                    var subValues = GetKeyValues(jObjectWithin, keys);
                                    foreach (var subKVP in subValues)
                                        yield return subKVP;
                                }
                                else
                                    yield return New<string, object>(key, subJObject.ToString());
                            }
                        }
                        else
                            yield return New<string, object>(key, property.ToString());
                    }
                }

            }
        }

        public JObject CreateSoftwareUpdatableFeature(ISoftwareDetails dto)
        {
            // A null DTO or a missing module type gives a feature with an empty module type and
            // two empty dependency maps.
            if (dto is null || !SoftwareValid(dto))
            {
                return new SoftwareUpdatableFeature(
                    string.Empty,
                    new Dictionary<string, DependencyDescription>(),
                    new Dictionary<string, DependencyDescription>())
                .ToJObject(NullValueHandling.Ignore);
            }

            // These empty maps stay in place for whichever of Installed or Context is null.
            IDictionary<string, DependencyDescription> installed = new Dictionary<string, DependencyDescription>();
            IDictionary<string, DependencyDescription> context = new Dictionary<string, DependencyDescription>();

            if (!(dto.Installed is null))
                installed = this.CreateSoftwareUpdatableDependencies(dto.Installed.Software);

            if (!(dto.Context is null))
                context = this.CreateSoftwareUpdatableDependencies(dto.Context.Software);

            // With NullValueHandling.Ignore, Json.NET omits null members, for example a dependency
            // whose Type is null.
            return new SoftwareUpdatableFeature(dto.SoftwareModuleType, installed, context).ToJObject(NullValueHandling.Ignore);
        }

        public JObject CreateInstalledDependenciesProperty(ISoftwareInstalledDetails dto)
        {
            // A null DTO or an empty Software map gives an empty dependency map, not a whole
            // feature.
            if (dto is null || dto.Software.IsNullOrEmpty())
                return new Dictionary<string, DependencyDescription>().ToJObject(NullValueHandling.Ignore);

            // Modules that fail SoftwareModuleValid are dropped, so this can still produce an
            // empty object.
            return CreateSoftwareUpdatableDependencies(dto.Software).ToJObject(NullValueHandling.Ignore);
        }

        public JObject CreateLastOperationProperty(ILastOperationDetails dto)
        {
            // A null DTO, or one lacking a correlation id, status or message, gives an
            // OperationStatus with no fields set, which serializes with nothing in it.
            if (dto is null || !LastOperationValid(dto))
                return new OperationStatus().ToJObject(NullValueHandling.Ignore);

            return new OperationStatus
            {
                CorrelactionId = dto.CorrelationId,
                Status = dto.Status,
                Message = dto.Message,
                SoftwareModule = new SoftwareModule
                {
                    Name = dto.SoftwareName,
                    Version = dto.SoftwareVersion
                },
                StatusCode = dto.StatusCode
            }.ToJObject(NullValueHandling.Ignore);
        }

        /// <summary>
        /// Copies each valid module under its original key. Because the source is a dictionary, Add
        /// never meets a duplicate key. A null or empty source returns the new empty dictionary.
        /// </summary>
        private IDictionary<string, DependencyDescription> CreateSoftwareUpdatableDependencies(IReadOnlyDictionary<string, ISoftwareModuleDetails> dto)
        {
            IDictionary<string, DependencyDescription> dependencies = new Dictionary<string, DependencyDescription>();

            if (dto.IsNullOrEmpty())
                return dependencies;

            dto.ForEach(
                softwareModule =>
                {
                    if (this.SoftwareModuleValid(softwareModule.Value))
                    {
                        dependencies.Add(
                            softwareModule.Key,
                            new DependencyDescription
                            {
                                Name = softwareModule.Value.Name,
                                Version = softwareModule.Value.Version,
                                Group = softwareModule.Value.Group,
                                Type = softwareModule.Value.Type
                            });
                    }
                });

            return dependencies;
        }

        /// <summary>
        /// Only these three fields are required; the status code and the module name and version
        /// may be null.
        /// </summary>
        private bool LastOperationValid(ILastOperationDetails dto) =>
            dto.CorrelationId != null
            && dto.Status != null
            && dto.Message != null;

        private bool SoftwareValid(ISoftwareDetails dto) =>
            dto.SoftwareModuleType != null;

        /// <summary>
        /// Type is not checked, so a module with only name, version and group is kept.
        /// </summary>
        private bool SoftwareModuleValid(ISoftwareModuleDetails dto) =>
            dto.Name != null
            && dto.Version != null
            && dto.Group != null;
    }
}
