/*
 * Immutable health snapshot for one provider that bundles its state string, last ping time and
 * update interval with two nested collections: the sensors currently reporting and the sensors it
 * offers. Every argument is stored exactly as passed, so null strings or null collections are
 * accepted. The generated record equality compares each stored field, using each nested collection
 * object's own Equals.
 */
using System;
using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO
{
    public record HealthProviderDetails : IHealthProviderDetails, IProviderID
    {
        private readonly string                  _providerID;
        private readonly string                  _state;
        /// <summary>
        /// DateTimeOffset equality compares the UTC instant, so two pings at the same moment but
        /// with different offsets are treated as equal.
        /// </summary>
        private readonly DateTimeOffset          _lastPing;
        private readonly int                     _updateInterval;
        private readonly IActiveSensorsDetails   _activeSensors;
        private readonly IAvailableSensorsDetails _availableSensors;
        
        public HealthProviderDetails(
            string                  providerID,
            string                  state,
            DateTimeOffset          lastPing,
            int                     updateInterval,
            IActiveSensorsDetails   activeSensors,
            IAvailableSensorsDetails availableSensors)
        {
            _providerID      = providerID;
            _state           = state;
            _lastPing        = lastPing;
            _updateInterval  = updateInterval;
            _activeSensors   = activeSensors;
            _availableSensors= availableSensors;
        }

        public string                  ProviderID      => _providerID;
        public string                  State           => _state;
        public DateTimeOffset          LastPing        => _lastPing;
        public int                     UpdateInterval  => _updateInterval;
        public IActiveSensorsDetails   ActiveSensors   => _activeSensors;
        public IAvailableSensorsDetails AvailableSensors => _availableSensors;
    }
}
