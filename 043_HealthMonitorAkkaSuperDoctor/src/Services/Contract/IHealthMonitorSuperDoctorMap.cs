/*
 * Contract for the conversions the map actor needs, grouped in pairs. Methods without a provider
 * argument turn a health monitor request into the matching SuperDoctor command or query. Methods
 * taking a provider string turn a SuperDoctor reply into a health monitor event labelled with that
 * provider.
 */
using HealthMonitor.Akka.Messages.Commands;
using HealthMonitor.Akka.Messages.Events;
using HealthMonitor.Akka.Messages.Queries;
using SuperDoctor.Akka.Messages.Events;
using SuperDoctor.Akka.Messages.Queries;

namespace HealthMonitor.Akka.SuperDoctor.Services.Contract;

public interface IHealthMonitorSuperDoctorMap
{
	global::SuperDoctor.Akka.Messages.Commands.MapLogMostRecentData MapFetchMetricsReading(FetchMetricsReading msg);
	MetricsReadingReceived MapMappedLogMostRecentData(string provider, MappedLogMostRecentData msg);
    
    StateRequest MapFetchHeartbeats(FetchHeartbeats msg);
    HeartbeatReceived MapStateResponse(string provider, StateResponse msg);

    global::SuperDoctor.Akka.Messages.Commands.MapFullStatus MapRequestProvidersStatus(MapProvidersStatus msg);
    MappedProviderStatus MapMappedFullStatus(string provider, MappedFullStatus msg);
    
}
