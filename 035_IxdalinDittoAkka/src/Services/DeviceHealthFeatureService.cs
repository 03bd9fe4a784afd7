/*
 * Builds Ditto device-health JSON from provider DTOs: the whole feature, a single active-sensor
 * reading, the provider state and the last-ping time. When input is null or fails its validity
 * check, each public method returns an empty placeholder rather than null: empty strings, empty
 * dictionaries or a blank reading. The full feature copies only the sensors that pass their own
 * checks, so invalid entries are dropped while valid ones remain. Timestamps pass through
 * DateTimeToUTCString, which appends an offset taken from the value's default string form.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Ditto.Akka.Payloads.Features;
using Ixdalin.Ditto.Akka.Services.Contract;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Ixdalin.Ditto.Akka.Services
{
    public class DeviceHealthFeatureService : IDeviceHealthFeatureService
    {
        public JObject CreateDeviceHealthFeature(IHealthProviderDetails dto)
        {
            // A provider needs both ProviderID and State to be non-null. Otherwise the result has
            // blank state, ping and interval, and no sensors.
            if (dto == null || !HealthProviderValid(dto))
            {
                return new DeviceHealthFeature(string.Empty, string.Empty, string.Empty,
                    new Dictionary<string, ActiveSensorDescription>(), new Dictionary<string, AvailableSensorDescription>()).ToJObject();
            }

            IDictionary<string, ActiveSensorDescription> activeSensors = new Dictionary<string, ActiveSensorDescription>();
            IDictionary<string, AvailableSensorDescription> availableSensors = new Dictionary<string, AvailableSensorDescription>();

            // ActiveSensors and AvailableSensors may each be null independently. A null container
            // leaves its empty dictionary in place.
            if (dto.ActiveSensors != null)
            {
                activeSensors = CreateDeviceHealthActiveSensors(dto.ActiveSensors.Sensors);
            }

            if (dto.AvailableSensors != null)
            {
                availableSensors = CreateDeviceHealthAvailableSensors(dto.AvailableSensors.Sensors);
            }

            // UpdateInterval is sent as text through its ToString conversion rather than as a
            // number.
            return new DeviceHealthFeature(dto.State, DateTimeToUTCString(dto.LastPing),
                                            dto.UpdateInterval.ToString(), activeSensors, availableSensors).ToJObject();
        }

        public JObject CreateActiveSensorProperty(IActiveSensorDetails dto)
        {
            // Null or invalid input yields a reading whose Value and Rating keep their defaults,
            // instead of null.
            if (dto == null || !ActiveSensorValid(dto))
            {
                return new ActiveSensorDescription.ActiveSensorReading().ToJObject();
            }

            return new ActiveSensorDescription.ActiveSensorReading()
            {
                Value = dto.Value,
                Rating = dto.Rating
            }.ToJObject();
        }

        public string CreateProviderStateProperty(IProviderStateDetails dto)
        {
            if (dto == null || !StateValid(dto))
            {
                return string.Empty;
            }

            return dto.State;
        }

        /// <summary>
        /// Only a null DTO is rejected here; the ping value itself is not validated.
        /// </summary>
        public string CreateProviderLastPingProperty(IProviderPingDetails dto)
        {
            if (dto == null)
            {
                return string.Empty;
            }

            return DateTimeToUTCString(dto.Ping);
        }

        private IDictionary<string, ActiveSensorDescription> CreateDeviceHealthActiveSensors(IReadOnlyDictionary<string,
                                            IActiveSensorDetails> dto)
        {
            IDictionary<string, ActiveSensorDescription> sensors = new Dictionary<string, ActiveSensorDescription>();

            // IsNullOrEmpty also covers a null Sensors map, which the caller does not check.
            if (dto.IsNullOrEmpty())
            {
                return sensors;
            }

            dto.ForEach(sensor => 
            {
                // Entries failing ActiveSensorValid are skipped. Keys come from the source
                // dictionary, so they are unique and Add does not meet a duplicate.
                if (ActiveSensorValid(sensor.Value))
                {
                    sensors.Add(sensor.Key, 
                        new ActiveSensorDescription() 
                        { 
                            Value = new ActiveSensorDescription.ActiveSensorReading()
                            {
                                Value = sensor.Value.Value,
                                Rating = sensor.Value.Rating
                            } 
                        });
                }
            });

            return sensors;
        }

        private IDictionary<string, AvailableSensorDescription> CreateDeviceHealthAvailableSensors(IReadOnlyDictionary<string,
                                                    IAvailableSensorDetails> dto)
        {
            IDictionary<string, AvailableSensorDescription> sensors = new Dictionary<string, AvailableSensorDescription>();

            if (dto.IsNullOrEmpty())
            {
                return sensors;
            }

            dto.ForEach(sensor =>
            {
                // Same filtering as for active sensors, but with the available-sensor rule.
                if (AvailableSensorValid(sensor.Value))
                {
                    sensors.Add(sensor.Key,
                        new AvailableSensorDescription()
                        {
                            UpdateInterval = sensor.Value.UpdateInterval.ToString(),
                            Unit = sensor.Value.Unit,
                            Category = sensor.Value.Category
                        });
                }
            });

            return sensors;
        }

        private bool HealthProviderValid(IHealthProviderDetails dto)
        {
            return dto.ProviderID != null && dto.State != null;
        }

        /// <summary>
        /// An active sensor is valid only with a non-empty SensorID and non-null Value and Rating.
        /// SensorID is checked here but the output is keyed by the dictionary key instead.
        /// </summary>
        private bool ActiveSensorValid(IActiveSensorDetails dto)
        {
            return !string.IsNullOrEmpty(dto.SensorID) && dto.Value != null && dto.Rating != null;
        }

        private bool AvailableSensorValid(IAvailableSensorDetails dto)
        {
            // An available sensor needs a non-empty SensorID and non-null Unit and Category.
            // UpdateInterval is not checked.
            return !string.IsNullOrEmpty(dto.SensorID) && dto.Unit != null && dto.Category != null;
        }

        private bool StateValid(IProviderStateDetails dto)
        {
            return dto.State != null;
        }

        public string DateTimeToUTCString(DateTimeOffset d)
        {
            // This implementation ensures an adequate precision time string as well
            // as providing the correct UTC offset when the string is interpreted by
            // the receiving consumer of the output generated by ToString().

            var utcOffset = d.ToString().Split(" ").LastOrDefault();
            // The "s" format gives a sortable date and time with no offset, and the last
            // space-separated token of the default ToString is appended to it. For example, a
            // default string ending in "+02:00" yields the seconds followed directly by "+02:00".
            // The clock time stays as held in d and is not shifted.
            return d.ToString("s", CultureInfo.InvariantCulture) + utcOffset;
        }
    }
}
