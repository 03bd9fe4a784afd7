/*
 * Immutable record holding one active sensor's ID, current value and rating as strings; the
 * constructor stores each argument as given, with no null or format checks.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO
{
    public record ActiveSensorDetails : IActiveSensorDetails, ISensorID
    {
        private readonly string _sensorID;
        private readonly string _value;
        private readonly string _rating;

        public ActiveSensorDetails(string sensorID, string value, string rating)
        {
            _sensorID = sensorID;
            _value    = value;
            _rating   = rating;
        }

        public string SensorID => _sensorID;
        public string Value    => _value;
        public string Rating   => _rating;
    }
}
