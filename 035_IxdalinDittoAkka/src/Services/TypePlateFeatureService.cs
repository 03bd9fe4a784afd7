/*
 * Maps hardware details from a DTO into a type plate feature and serializes it to a JObject with
 * NullValueHandling.Ignore. No field is validated; each DTO value is copied as is, and null values
 * simply drop out of the JSON.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Ditto.Akka.Payloads;
using Ixdalin.Ditto.Akka.Payloads.Features;
using Ixdalin.Ditto.Akka.Services.Contract;
using Ixdalin.Foundation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Services
{
    public class TypePlateFeatureService : ITypePlateFeatureService
    {
        public JObject CreateTypePlateFeature(IHardwareDetails dto)
        {
            // A null DTO still gives the full feature shape: a TypePlate holding only an empty
            // Details block, so the output keeps its typePlate and details keys with nothing in
            // them.
            if (dto is null)
            {
                return new TypePlateFeature(
                    new TypePlate
                    {
                        Details = new Details()
                    })
                    .ToJObject(NullValueHandling.Ignore);
            }

            var details = new Details
            {
                SystemSKU = dto.SystemSKU,
                CTN = dto.CTN,
                FamilyName = dto.FamilyName,
                ChassisType = dto.ChassisType,
                HostName = dto.HostName,
                CPU = dto.CPU,
                RAM = dto.RAM
            };

            // Model, manufacturer and serial number go on the TypePlate itself, and the remaining
            // hardware fields go into the nested details.
            return new TypePlateFeature(
                new TypePlate
                {
                    Model = dto.Model,
                    Manufacturer = dto.Manufacturer,
                    SerialNumber = dto.SerialNumber,
                    Details = details
                }).ToJObject(NullValueHandling.Ignore);
        }
    }
}
