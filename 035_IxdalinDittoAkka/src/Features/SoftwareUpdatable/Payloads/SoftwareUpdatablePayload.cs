/*
 * Outgoing model of the software-updatable function block. The constructor fixes the definition
 * and puts the module type and two dependency maps under properties.status, so the classes nest as
 * payload, properties, status. DependencyDescription is the value type of both maps.
 * OperationStatusData, with its nested SoftwareModule, describes the progress report of a single
 * operation.
 */
using Newtonsoft.Json;
using Ixdalin.Ditto.Akka.Payloads.Contract;

namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Payloads
{
    internal sealed class SoftwareUpdatablePayload : DittoFunctionBlock
    {
        public SoftwareUpdatablePayload(string softwareModuleType,
            IDictionary<string, DependencyDescription> installedDependencies,
            IDictionary<string, DependencyDescription> contextDependencies)
        {
            // Fixed definition identifier: every instance reports the same one, whatever the
            // constructor arguments are.
            Definition = new DittoDefinition<string>
            (
                    "org.eclipse.hawkbit.swupdatable:SoftwareUpdatable:2.0.0"
            );

            Properties = new SoftwareUpdatableProperties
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

    internal sealed class SoftwareUpdatableProperties : DittoProperties
    {
    }

    internal sealed class SoftwareUpdatableStatus : DittoStatus
    {
        [JsonProperty("softwareModuleType")]
        public string SoftwareModuleType { get; set; }

        [JsonProperty("installedDependencies")]
        public IDictionary<string, DependencyDescription> InstalledDependencies { get; set; }

        [JsonProperty("contextDependencies")]
        public IDictionary<string, DependencyDescription> ContextDependencies { get; set; }
    }

    /// <summary>
    /// The JSON names match the fields of SoftwareElement one for one, and SoftwareInstalled copies
    /// each of them across.
    /// </summary>
    internal sealed class DependencyDescription : DittoDataType
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("group")]
        public string Group { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("patch")]
        public string Patch { get; set; }
    }

    internal sealed class OperationStatusData : DittoDataType
    {
        [JsonProperty("correlationId")]
        public string CorrelationId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("statusCode")]
        public string StatusCode { get; set; }

        [JsonProperty("softwareModule")]
        public SoftwareModule SoftwareModule { get; set; }

        /// <summary>
        /// Unlike the string fields this int cannot be null, so it always has a value, zero by
        /// default, even when no progress was set.
        /// </summary>
        [JsonProperty("progress")]
        public int Progress { get; set; }
    }

    internal sealed class SoftwareModule : DittoDataType
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }
    }
}
