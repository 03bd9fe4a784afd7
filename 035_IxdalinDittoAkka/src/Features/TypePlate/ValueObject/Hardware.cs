/*
 * Holds a snapshot of hardware details and turns it into TypePlate payloads for Ditto. The
 * constructor copies every value from a HardwareDetails. BuildPayloadObject maps those values into
 * a TypePlateData with nested Details. CreatePayload wraps that object in a TypePlatePayload and
 * converts it to a JObject.
 */
using Newtonsoft.Json.Linq;

using Ixdalin.Ditto.Akka.Features.TypePlate.DTOs;
using Ixdalin.Ditto.Akka.Features.TypePlate.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;


namespace Ixdalin.Ditto.Akka.Features.TypePlate.ValueObject;

internal sealed class Hardware : IPayload<JObject>, IPayloadObject<TypePlateData>
{
    public Hardware(HardwareDetails hardware)
    {
        // A null source is rejected before any field is copied, so later members always read
        // values taken from a real HardwareDetails.
        ArgumentNullException.ThrowIfNull(hardware);

        Manufacturer = hardware.Manufacturer;
        SerialNumber = hardware.SerialNumber;
        Model = hardware.Model;
        SystemSKU = hardware.SystemSKU;
        HostName = hardware.HostName;
        CPU = hardware.CPU;
        RAM = hardware.RAM;
        ChassisType = hardware.ChassisType;
        FamilyName = hardware.FamilyName;
        CTN = hardware.CTN;
        SystemBootTime = hardware.SystemBootTime;
    }

    public string? Manufacturer { get; }
    
    public string? SerialNumber { get; }
    
    public string? Model { get; }
    
    public string? SystemSKU { get; }
    
    public string? HostName { get; }
    
    public string? CPU { get; }
    
    public string? RAM { get; }
    
    public string? ChassisType { get; }
    
    public string? FamilyName { get; }
    
    public string? CTN { get; }

    public long SystemBootTime { get; }

    public JObject CreatePayload()
    {
        // Uses the default ignore-null handling, so unset string fields are left out of the
        // resulting JSON.
        return new TypePlatePayload(CreatePayloadObject()).ToJObject();
    }

    public TypePlateData CreatePayloadObject()
    {
        return BuildPayloadObject();
    }

    public bool TryCreatePayloadObject(out TypePlateData? payloadObject)
    {
        // The out value stays null whenever false is returned, and any exception thrown during the
        // build is swallowed.
        payloadObject = null;
        
        try
        {
            payloadObject = BuildPayloadObject();
            return true;
        }
        catch
        {
            return false;
        }
    }
    
    private TypePlateData BuildPayloadObject() 
    {
        // Manufacturer, serial number and model stay at the top level of the type plate, and every
        // other field goes under Details.
        return new TypePlateData
        {
            Model = Model,
            Manufacturer = Manufacturer,
            SerialNumber = SerialNumber,
            Details = new Details
            {
                SystemSKU = SystemSKU,
                CTN = CTN,
                FamilyName = FamilyName,
                ChassisType = ChassisType,
                HostName = HostName,
                CPU = CPU,
                RAM = RAM,
                SystemBootTime = SystemBootTime
            }
        };
    }
}
