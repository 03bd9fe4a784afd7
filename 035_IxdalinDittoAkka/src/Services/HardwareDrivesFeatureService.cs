/*
 * Converts a drive-details DTO into the Ditto hard-drives feature JSON. Each drive's name, size
 * and volume label are copied under its original key. A null DTO, or a null or empty drive map,
 * yields a feature with an empty drive dictionary.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Ditto.Akka.Payloads.Features;
using Ixdalin.Ditto.Akka.Services.Contract;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Ixdalin.Ditto.Akka.Services
{
    public class HardwareDrivesFeatureService : IHardwareDrivesFeatureService
    {
        public JObject CreateHardDrivesFeature(IHardwareDrivesDetails dto)
        {
            if (dto == null || dto.HardwareDrives.IsNullOrEmpty())
            {
                return new HardDrivesFeature(
                    new Dictionary<string, HardDrive>()).ToJObject();
            }

            IDictionary<string, HardDrive> drivesDetails = new Dictionary<string, HardDrive>();

            // Entries are copied without any validation. Keys remain unique because they come from
            // the source map.
            dto.HardwareDrives.ForEach(hardDrive =>
            {
                drivesDetails.Add(hardDrive.Key, new HardDrive()
                {
                    Name = hardDrive.Value.Name,
                    SizeInGB = hardDrive.Value.SizeInGB,
                    VolumeLabel = hardDrive.Value.VolumeLabel
                });
            });

            return new HardDrivesFeature(drivesDetails).ToJObject();
        }
    }
}
