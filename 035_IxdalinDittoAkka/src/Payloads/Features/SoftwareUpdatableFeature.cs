/*
 * Builds the software updatable feature. The constructor sets a fixed one-entry definition and a
 * status holding the software module type plus two dependency maps, installed and context, each
 * keyed by caller-chosen names. OperationStatus and SoftwareModule are also defined here. They are
 * not part of this feature's status; the service serializes them separately as the last operation
 * property. All fields are strings.
 */
using Ixdalin.Ditto.Akka.Payloads.Contract;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixdalin.Ditto.Akka.Payloads.Features
{
    internal class SoftwareUpdatableFeature : FunctionBlock
    {
        public SoftwareUpdatableFeature(
            string softwareModuleType,
            IDictionary<string, DependencyDescription> installedDependencies,
            IDictionary<string, DependencyDescription> contextDependencies)
        {
            // A single fixed definition entry, so the definition key is always written for this
            // feature.
            this.Definition = new List<string>
            {
                "org.eclipse.hawkbit.swupdatable:SoftwareUpdatable:2.0.0"
            };

            this.Properties =
                new SoftwareUpdatableProperties
                {
                    Status = new SoftwareUpdatableStatus
                    {
                        SoftwareModuleType = softwareModuleType,
                        InstalledDependencies = installedDependencies,
                        ContextDependencies = contextDependencies
                    }
                };
        }
    }

    internal class SoftwareUpdatableProperties : Properties
    {
        public SoftwareUpdatableProperties() { }
    }

    internal class SoftwareUpdatableStatus : Status
    {
        [JsonProperty("softwareModuleType")]
        public string SoftwareModuleType { get; set; }
        [JsonProperty("installedDependencies")]
        public IDictionary<string, DependencyDescription> InstalledDependencies { get; set; }
        [JsonProperty("contextDependencies")]
        public IDictionary<string, DependencyDescription> ContextDependencies { get; set; }
    }

    /// <summary>
    /// The service copies each entry's map key from the source module map and fills all four fields
    /// from that module.
    /// </summary>
    internal class DependencyDescription : DataType
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("version")]
        public string Version { get; set; }
        [JsonProperty("group")]
        public string Group { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Built on its own by CreateLastOperationProperty, not nested inside SoftwareUpdatableStatus.
    /// </summary>
    internal class OperationStatus : DataType
    {
        /// <summary>
        /// The C# name CorrelactionId maps to the JSON key correlationId.
        /// </summary>
        [JsonProperty("correlationId")]
        public string CorrelactionId { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("statusCode")]
        public string StatusCode { get; set; }
        /// <summary>
        /// The service always sets this from the operation's software name and version, even when
        /// both are null.
        /// </summary>
        [JsonProperty("softwareModule")]
        public SoftwareModule SoftwareModule { get; set; }
    }

    internal class SoftwareModule : DataType
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("version")]
        public string Version { get; set; }
    }
}
