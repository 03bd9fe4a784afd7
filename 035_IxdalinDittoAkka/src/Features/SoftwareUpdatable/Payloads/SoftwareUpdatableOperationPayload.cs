/*
 * These are the Newtonsoft.Json target shapes for an incoming software update operation: a
 * correlation id and a list of modules. Each module names itself and lists its downloadable
 * artifacts with checksums, plus an optional timeout. SoftwareUpdatableOperation.CreateDTO
 * deserializes into these shapes and copies them into command objects.
 */
using Newtonsoft.Json;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;
using Ixdalin.Ditto.Akka.Payloads.Contract;

namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Payloads
{
    internal sealed class SoftwareUpdatableOperationPayload
    {
        [JsonProperty("correlationId")]
        public string CorrelationId { get; set; }

        [JsonProperty("softwareModules")]
        public SoftwareModulesPayload[] SoftwareModules { get; set; }
    }

    internal sealed class SoftwareModulesPayload
    {
        [JsonProperty("softwareModule")]
        public SoftwareModule SoftwareModule { get; set; }

        [JsonProperty("artifacts")]
        public SoftwareModuleArtifact[] Artifacts { get; set; }

        [JsonProperty("metadata")]
        public SoftwareModuleMetadata Metadata { get; set; }
    }

    internal sealed class SoftwareModuleArtifact
    {
        [JsonProperty("filename")]
        public string Filename { get; set; }

        /// <summary>
        /// Keyed by whatever names the JSON gives; CreateArtifacts keeps the keys and reduces each
        /// value to its URL.
        /// </summary>
        [JsonProperty("download")]
        public IDictionary<string, SoftwareModuleArtifactDownload> Download { get; set; }

        [JsonProperty("checksums")]
        public SoftwareModuleArtifactCheckSum Checksum { get; set; }
    }

    internal sealed class SoftwareModuleArtifactDownload
    {
        [JsonProperty("url")]
        public string URL { get; set; }
    }

    internal sealed class SoftwareModuleArtifactCheckSum
    {
        [JsonProperty("SHA256")]
        public string SHA256 { get; set; }
    }

    internal sealed class SoftwareModuleMetadata
    {
        /// <summary>
        /// Kept as text; CreateModules later trims it and parses it with TimeSpan.TryParse, falling
        /// back to zero.
        /// </summary>
        [JsonProperty("timeout")]
        public string Timeout { get; set; }
    }
}
