/*
 * Defines the mapping contract the actor depends on, with one method for each of the four message
 * types it receives, each returning the BelraRo message the actor then publishes. The aliases fix
 * which namespace supplies MetricsReadingUpdated, MappedProviderAvailable and
 * MapHealthProvidersAvailable.
 */
using Ixdalin.BelraRo.Akka.Messages.Events;
using HealthMonitor.Akka.Messages.Commands;
using HealthMonitor.Akka.Messages.Events;

using MetricsReadingUpdated = HealthMonitor.Akka.Messages.Events.MetricsReadingUpdated;
using MappedProviderAvailable = HealthMonitor.Akka.Messages.Events.MappedProviderAvailable;
using MapHealthProvidersAvailable = Ixdalin.BelraRo.Akka.Messages.Commands.MapHealthProvidersAvailable;

namespace HealthMonitor.Akka.BelraRo.Services.Contract
{
    public interface IBelraRoHealthMonitorMap
    {
        MappedHealthProviderSensorsValue MapMappedHealthProviderSensorsValue(MetricsReadingUpdated msg);
        MappedHealthProviderState MapMappedHealthProviderState(ProviderStateUpdated msg);
        MapProvidersAvailable MapMapHealthProvidersAvailable(MapHealthProvidersAvailable msg);
        MappedHealthProviderAvailable MapMappedProviderAvailable(MappedProviderAvailable msg);
    }
}
