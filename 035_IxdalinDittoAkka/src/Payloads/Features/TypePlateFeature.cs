/*
 * Builds the type plate feature. The constructor accepts any DataType, places it under
 * properties.status.typePlate, and sets a fixed one-entry definition. TypePlate is the concrete
 * value the service passes in: manufacturer, serial number, model and a nested Details block of
 * hardware facts such as SKU, host name, CPU and RAM.
 */
using Ixdalin.Ditto.Akka.Payloads.Contract;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixdalin.Ditto.Akka.Payloads.Features
{
    internal class TypePlateFeature : FunctionBlock
    {
        public TypePlateFeature(DataType typePlateInfo)
        {
            Definition = new List<string> { "com.ixdalin.io:TypePlate:1.0.0" };

            Properties =
                new TypePlateProperties
                {
                    Status = new TypePlateStatus
                    {
                        TypePlate = typePlateInfo
                    }
                };
        }
    }

    internal class TypePlateProperties : Properties
    {
        public TypePlateProperties() { }
    }

    internal class TypePlateStatus : Status
    {
        /// <summary>
        /// Declared as the base DataType, so any subclass fits here; the runtime type decides which
        /// fields are written.
        /// </summary>
        [JsonProperty("typePlate")]
        public DataType TypePlate { get; set; }
    }

    internal class TypePlate : DataType
    {
        [JsonProperty("manufacturer")]
        public string Manufacturer { get; set; }

        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// The Model property is written under the key typePlateType.
        /// </summary>
        [JsonProperty("typePlateType")]
        public string Model { get; set; }

        [JsonProperty("details")]
        public Details Details { get; set; }
    }

    internal class Details
    {
        /// <summary>
        /// SystemSKU and HostName have internal setters, so only code in this assembly assigns
        /// them.
        /// </summary>
        [JsonProperty("systemSKU")]
        public string SystemSKU { get; internal set; }

        [JsonProperty("ctn")]
        public string CTN { get; set; }

        [JsonProperty("familyName")]
        public string FamilyName { get; set; }

        [JsonProperty("chassisType")]
        public string ChassisType { get; set; }

        [JsonProperty("hostName")]
        public string HostName { get; internal set; }

        [JsonProperty("cpu")]
        public string CPU { get; set; }

        [JsonProperty("ram")]
        public string RAM { get; set; }
    }
}
