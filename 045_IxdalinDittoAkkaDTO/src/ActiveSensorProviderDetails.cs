/*
 * Immutable record holding an active sensor reading together with the ID of the provider that
 * reported it: provider ID, sensor ID, value and rating strings, all stored unchecked.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO
{
    public record ActiveSensorProviderDetails : IActiveSensorDetails, ISensorID, IProviderID
    {
        private readonly string _providerID;
        private readonly string _sensorID;
        private readonly string _value;
        private readonly string _rating;

        /// <summary>
        /// The provider ID comes first; both IDs are plain strings, so swapped arguments still
        /// compile.
        /// </summary>
        public ActiveSensorProviderDetails(string providerID, string sensorID, string value, string rating)
        {
            _providerID = providerID;
            _sensorID   = sensorID;
            _value      = value;
            _rating     = rating;
        }

        public string ProviderID => _providerID;
        public string SensorID   => _sensorID;
        public string Value      => _value;
        public string Rating     => _rating;
    }
}
