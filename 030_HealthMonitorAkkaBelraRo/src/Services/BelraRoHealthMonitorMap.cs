/*
 * Converts health-monitor messages into BelraRo message types, with one public method per message
 * the actor handles. Metric readings become dictionaries of active sensors keyed by the incoming
 * metric key. For availability replies they also become dictionaries of available sensors.
 * Provider states are translated through ConvertToBelraRoHealthProviderState, and the class holds
 * no state beyond a fixed update interval.
 */
using System.Collections.Generic;

using Ixdalin.BelraRo.Akka;
using Ixdalin.BelraRo.Akka.DTO;
using Ixdalin.BelraRo.Akka.DTO.Interface;
using Ixdalin.BelraRo.Akka.Messages.Events;
using Ixdalin.Foundation.Collections.Generic;

using HealthMonitor.Akka.DTO.Interface;
using HealthMonitor.Akka.Messages.Events;
using HealthMonitor.Akka.BelraRo.Services.Contract;

using MetricsReadingUpdated = HealthMonitor.Akka.Messages.Events.MetricsReadingUpdated;
using MapHealthProvidersAvailable = Ixdalin.BelraRo.Akka.Messages.Commands.MapHealthProvidersAvailable;
using HealthMonitor.Akka.Messages.Commands;

namespace HealthMonitor.Akka.BelraRo.Services
{
    public class BelraRoHealthMonitorMap : IBelraRoHealthMonitorMap
    {
        /// <summary>
        /// Fixed interval written into every available sensor and into the provider summary;
        /// nothing here measures it.
        /// </summary>
        private const int UPDATE_INTERVAL = 60;

        public MappedHealthProviderSensorsValue MapMappedHealthProviderSensorsValue(MetricsReadingUpdated msg)
        {
            IDictionary<string, IHealthProviderActiveSensor> activeSensors = new Dictionary<string, IHealthProviderActiveSensor>();

            // Each reading keeps its key; Dictionary.Add throws ArgumentException if a key
            // repeats, and no readings give an empty dictionary.
            msg.Readings.ForEach(x =>
            {
                var details = x.Value;
                activeSensors.Add(x.Key, new HealthProviderActiveSensor(details.Metric.Name, details.Rating, details.Value));
            });

            return new (msg.Provider, activeSensors);
        }

        /// <summary>
        /// Provider and ping pass through unchanged; only the state is translated.
        /// </summary>
        public MappedHealthProviderState MapMappedHealthProviderState(ProviderStateUpdated msg) =>
            new(msg.Provider, ConvertToBelraRoHealthProviderState(msg.State), msg.Ping);

        public MapProvidersAvailable MapMapHealthProvidersAvailable(MapHealthProvidersAvailable msg) =>
            new(msg.RequestorId);

        public MappedHealthProviderAvailable MapMappedProviderAvailable(HealthMonitor.Akka.Messages.Events.MappedProviderAvailable msg)
        {
            // An error status short-circuits: the reply carries only the requestor, the provider
            // and the error, with no summary or sensors.
            if (msg.Status.IsError)
            {
                return new MappedHealthProviderAvailable(msg.RequestorId, msg.Provider, msg.Status.Error);
            }

            IDictionary<string, IHealthProviderActiveSensor> activeSensors = new Dictionary<string, IHealthProviderActiveSensor>();
            IDictionary<string, IHealthProviderAvailableSensor> availableSensors = new Dictionary<string, IHealthProviderAvailableSensor>();

            // Both dictionaries are filled from the same metric entry, so they always hold the
            // same keys; the available sensor adds unit, category and UPDATE_INTERVAL to the
            // metric name.
            msg.Status.Ok.Metrics.ForEach(metric =>
            {
                var metricDetails = metric.Value;
                activeSensors.Add(metric.Key, new HealthProviderActiveSensor(metricDetails.Metric.Name, metricDetails.Rating, metricDetails.Value));
                availableSensors.Add(metric.Key, new HealthProviderAvailableSensor(metricDetails.Metric.Name, metricDetails.Metric.Unit, UPDATE_INTERVAL, metricDetails.Metric.Category));
            });

            return new (
                msg.RequestorId,
                msg.Provider,
                new HealthProviderSummary(UPDATE_INTERVAL, ConvertToBelraRoHealthProviderState(msg.Status.Ok.State), msg.Status.Ok.Ping, activeSensors, availableSensors));
        }

        private BelraRoHealthProviderState ConvertToBelraRoHealthProviderState(ProviderState state)
        {
            // Matches on the state's Name string, so a name of "RUNNING" maps to RUNNING, while
            // any name other than DOWN, RUNNING or UNKNOWN also falls back to UNKNOWN.
            var retState = state.Name switch
            {
                nameof(ProviderState.DOWN) => BelraRoHealthProviderState.DOWN,
                nameof(ProviderState.RUNNING) => BelraRoHealthProviderState.RUNNING,
                nameof(ProviderState.UNKNOWN) => BelraRoHealthProviderState.UNKNOWN,
                _ => BelraRoHealthProviderState.UNKNOWN
            };

            return retState;
        }
    }
}
