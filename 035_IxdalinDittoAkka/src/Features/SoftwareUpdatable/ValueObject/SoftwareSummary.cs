/*
 * Combines the module type with installed software and context software into one
 * software-updatable JSON payload. The constructor rejects nulls and wraps each dictionary in its
 * own SoftwareInstalled. CreatePayload passes their filtered maps to SoftwareUpdatablePayload,
 * then serializes the result with null values ignored.
 */
using System.Collections.Immutable;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.ValueObject
{
    internal sealed class SoftwareSummary
        : IPayload<JObject>
    {
        public SoftwareSummary(
            string softwareModuleType,
            IReadOnlyDictionary<string, SoftwareDetails> software,
            IReadOnlyDictionary<string, SoftwareDetails> context)
        {
            ArgumentNullException.ThrowIfNull(softwareModuleType, nameof(softwareModuleType));
            ArgumentNullException.ThrowIfNull(software, nameof(software));
            ArgumentNullException.ThrowIfNull(context, nameof(context));

            SoftwareModuleType = softwareModuleType;
            SoftwareInstalled = new SoftwareInstalled(software);
            // Context software is filtered by the same version-and-group rule as installed
            // software.
            ContextInstalled = new SoftwareInstalled(context);
        }

        public string SoftwareModuleType { get; }

        public SoftwareInstalled SoftwareInstalled { get; }

        public SoftwareInstalled ContextInstalled { get; }

        public JObject CreatePayload()
        {
            // Both maps are rebuilt on each call. An empty input gives an empty map here, not
            // null, so both dependency properties are still set on the status.
            IDictionary<string, DependencyDescription> softwareInstalled =
                SoftwareInstalled.CreatePayloadObject();

            IDictionary<string, DependencyDescription> contextInstalled =
                ContextInstalled.CreatePayloadObject();

            SoftwareUpdatablePayload softwareUpdatablePayload = new(
                SoftwareModuleType, softwareInstalled, contextInstalled);

            return softwareUpdatablePayload.ToJObject(NullValueHandling.Ignore);
        }
    }
}
