/*
 * Builds the hard drives feature. The constructor wraps a caller-supplied map of HardDrive entries
 * as properties.status.hardDrives. The definition list is empty, so the serialized feature has no
 * definition key.
 */
using Ixdalin.Ditto.Akka.Payloads.Contract;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixdalin.Ditto.Akka.Payloads.Features
{
    internal class HardDrivesFeature : FunctionBlock
    {
        public HardDrivesFeature(IDictionary<string, HardDrive> drives)
        {
            // This must be an empty list rather than null, because ShouldSerializeDefinition calls
            // Any on it.
            Definition = new List<string>();

            Properties =
                new HardDrivesProperties
                {
                    Status = new HardDrivesStatus
                    {
                        HardDrives = drives
                    }
                };
        }
    }

    internal class HardDrivesProperties : Properties
    {
        public HardDrivesProperties() { }
    }

    internal class HardDrivesStatus : Status
    {
        [JsonProperty("hardDrives")]
        public IDictionary<string, HardDrive> HardDrives { get; set; }
    }

    internal class HardDrive
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("volumeLabel")]
        public string VolumeLabel { get; set; }
        /// <summary>
        /// Unlike the string fields, the size is written as a JSON number.
        /// </summary>
        [JsonProperty("sizeInGB")]
        public long SizeInGB { get; set; }
    }
}
