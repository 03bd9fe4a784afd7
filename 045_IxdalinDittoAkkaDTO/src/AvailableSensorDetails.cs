/*
 * Immutable record describing a sensor that can be offered: its ID, unit, update interval and
 * category, each stored exactly as passed with no validation.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO
{
    public record AvailableSensorDetails : IAvailableSensorDetails, ISensorID
    {
        private readonly string _sensorID;
        private readonly string _unit;
        /// <summary>
        /// The interval is kept as a raw int, and zero or negative values are not rejected here.
        /// </summary>
        private readonly int    _updateInterval;
        private readonly string _category;

        public AvailableSensorDetails(string sensorID, string unit, int updateInterval, string category)
        {
            _sensorID       = sensorID;
            _unit           = unit;
            _updateInterval = updateInterval;
            _category       = category;
        }

        public string SensorID       => _sensorID;
        public string Unit           => _unit;
        public int    UpdateInterval => _updateInterval;
        public string Category       => _category;
    }
}
