/*
 * Holds a snapshot of installed software keyed by id and produces the dependency map, or its JSON,
 * that goes into the software-updatable status. The constructor copies each SoftwareDetails into a
 * SoftwareElement in a new dictionary, so later changes to the source dictionary do not reach this
 * object. CreatePayloadObject and TryCreatePayloadObject both return an empty map for empty input
 * and otherwise a map filtered by SoftwareElementIsValid. CreatePayload serializes that map,
 * dropping null fields.
 */
using System.Collections.Immutable;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.ValueObject
{
    internal sealed class SoftwareElement
    {
        public string? Name { get; init; }

        public string? Version { get; init; }

        public string? Group { get; init; }

        public string? Type { get; init; }

        public string? Patch { get; init; }
    }

    internal sealed class SoftwareInstalled
        : IPayload<JObject>
        , IPayloadObject<IDictionary<string, DependencyDescription>>
    {
        public SoftwareInstalled(
            IReadOnlyDictionary<string, SoftwareDetails> software)
        {
            ArgumentNullException.ThrowIfNull(software, nameof(software));

            Software = software.ToDictionary(
                kvp => kvp.Key,
                kvp => new SoftwareElement
                {
                    Name = kvp.Value.Name,
                    Version = kvp.Value.Version,
                    Group = kvp.Value.Group,
                    Type = kvp.Value.Type,
                    Patch = kvp.Value.Patch
                });
        }

        public IDictionary<string, SoftwareElement> Software { get; }

        public JObject CreatePayload()
        {
            var jsonSerializer = new JsonSerializer()
            {
                NullValueHandling = NullValueHandling.Ignore
            };

            return (JObject)JToken.FromObject(CreatePayloadObject(), jsonSerializer);

        }

        public IDictionary<string, DependencyDescription> CreatePayloadObject()
        {
            if (SoftwareInstalledIsValid())
            {
                return BuildPayloadObject();
            }

            // The immutable empty map is read-only, so a caller that tries to add to the returned
            // IDictionary gets a NotSupportedException.
            IDictionary<string, DependencyDescription> result = ImmutableDictionary<string, DependencyDescription>.Empty;
            return result;
        }

        public bool TryCreatePayloadObject(out IDictionary<string, DependencyDescription> payloadObject)
        {
            // Preset so every false return, including one after an exception, leaves an empty map
            // rather than null.
            payloadObject = ImmutableDictionary<string, DependencyDescription>.Empty;

            try
            {
                if (!SoftwareInstalledIsValid())
                {
                    return false;
                }

                payloadObject = BuildPayloadObject();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool SoftwareInstalledIsValid()
        {
            // Checks only that there is at least one entry. A non-empty map whose entries all fail
            // SoftwareElementIsValid still counts as valid, so TryCreatePayloadObject returns true
            // with an empty result.
            return Software.Any();
        }

        private static bool SoftwareElementIsValid(SoftwareElement software)
        {
            // Name, Type and Patch are optional. For example, entries a (version 1.0, group g) and
            // b (version 2.0, no group) give a result holding only a.
            return software.Version != null &&
                   software.Group != null;
        }

        private IDictionary<string, DependencyDescription> BuildPayloadObject()
        {
            return Software.Where(kvp => SoftwareElementIsValid(kvp.Value))
                .ToDictionary(kvp => kvp.Key,
                    kvp => new DependencyDescription
                    {
                        Name = kvp.Value.Name,
                        Version = kvp.Value.Version,
                        Group = kvp.Value.Group,
                        Type = kvp.Value.Type,
                        Patch = kvp.Value.Patch
                    });
        }
    }
}
