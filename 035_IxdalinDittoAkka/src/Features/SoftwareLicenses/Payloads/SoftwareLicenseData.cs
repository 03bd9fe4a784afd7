/*
 * Shapes a software license for JSON. The flat license fields are split into top-level keys plus
 * nested softwareVersion and oemInformation objects, and each property's attribute sets its JSON
 * key.
 */
using System.Diagnostics.CodeAnalysis;
using Ixdalin.Ditto.Akka.Payloads.Contract;
using Newtonsoft.Json;

namespace Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Payloads
{
    internal sealed class SoftwareLicenseData : DittoDataType
    {
        [JsonProperty("lockingCode")]
        public string? LockingCode { get; set; }

        [JsonProperty("productFamily")]
        public string? ProductFamily { get; set; }

        [JsonProperty("productSubFamily")]
        public string? ProductSubFamily { get; set; }

        /// <summary>
        /// Version parts are strings, so values such as 1, 02 or rc1 pass through without parsing.
        /// </summary>
        [JsonProperty("softwareVersion")]
        public SoftwareVersion? SoftwareVersion { get; set; }

        [JsonProperty("oemInformation")]
        public OEMInformation? OEMInformation { get; set; }
    }

    internal sealed class SoftwareVersion
    {
        [JsonProperty("major")]
        public string? Major { get; internal set; }

        [JsonProperty("minor")]
        public string? Minor { get; set; }

        [JsonProperty("patch")]
        public string? Patch { get; set; }

        [JsonProperty("build")]
        public string? Build { get; set; }
    }

    internal sealed class OEMInformation
    {
        [JsonProperty("manufacturer")]
        public string? Manufacturer { get; internal set; }

        [JsonProperty("model")]
        public string? Model { get; set; }
    }
}
