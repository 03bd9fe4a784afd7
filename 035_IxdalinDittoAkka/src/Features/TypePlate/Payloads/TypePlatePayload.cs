/*
 * Builds the TypePlate feature body sent to Ditto: a function block with a fixed definition and a
 * properties.status.typePlate section. TypePlatePayload nests TypePlateProperties and
 * TypePlateStatus around the DittoDataType it is given. TypePlateData and Details supply the JSON
 * names for the hardware values. Newtonsoft serializes the status value by its runtime type, so
 * TypePlateData's fields appear even though the property is typed as the base class.
 */
using Newtonsoft.Json;

using Ixdalin.Ditto.Akka.Payloads.Contract;

namespace Ixdalin.Ditto.Akka.Features.TypePlate.Payloads;

internal sealed class TypePlatePayload : DittoFunctionBlock
{
    /// <summary>
    /// Output shape, for example:
    /// {"definition":["com.ixdalin.io:TypePlate:1.0.0"],"properties":{"status":{"typePlate":{...}}}}.
    /// </summary>
    public TypePlatePayload(DittoDataType typePlate)
    {
        Definition = ["com.ixdalin.io:TypePlate:1.0.0"];
        Properties = new TypePlateProperties
        {
            Status = new TypePlateStatus
            {
                TypePlateData = typePlate
            }
        };
    }
}

internal sealed class TypePlateProperties : DittoProperties
{
}

internal sealed class TypePlateStatus : DittoStatus
{
    [JsonProperty("typePlate")]
    public DittoDataType? TypePlateData { get; set; }
}

internal sealed class TypePlateData : DittoDataType
{
    [JsonProperty("manufacturer")]
    public string? Manufacturer { get; set; }

    [JsonProperty("serialNumber")]
    public string? SerialNumber { get; set; }
    
    [JsonProperty("typePlateType")]
    public string? Model { get; set; }

    [JsonProperty("details")]
    public Details? Details { get; set; }
}

internal sealed class Details
{
    [JsonProperty("systemSKU")]
    public string? SystemSKU { get; internal set; }

    [JsonProperty("ctn")]
    public string? CTN { get; set; }
    
    [JsonProperty("familyName")]
    public string? FamilyName { get; set; }
    
    [JsonProperty("chassisType")]
    public string? ChassisType { get; set; }

    [JsonProperty("hostName")]
    public string? HostName { get; internal set; }

    [JsonProperty("cpu")]
    public string? CPU { get; set; }

    [JsonProperty("ram")]
    public string? RAM { get; set; }
    
    /// <summary>
    /// As a non-nullable long this is always written, as 0 when unset, even when null string fields
    /// are ignored.
    /// </summary>
    [JsonProperty("systemBootTime")]
    public long SystemBootTime { get; set; }
}
