/*
 * Implements the message conversions used by the map actor. Requests are rebuilt as SuperDoctor
 * commands or queries that carry only the requestor id. Replies are unpacked from their
 * ok-or-error results: errors are passed on or yield empty data, while successful sensor readings
 * are copied into health monitor metric details under the source keys. Provider states are
 * translated by name through ConvertToProviderState.
 */
using System.Collections.Immutable;
using Ixdalin.Foundation.Collections.Generic;
using HealthMonitor.Akka.DTO;
using HealthMonitor.Akka.DTO.Interface;
using HealthMonitor.Akka.Messages.Commands;
using HealthMonitor.Akka.Messages.Events;
using HealthMonitor.Akka.Messages.Queries;
using HealthMonitor.Akka.SuperDoctor.Services.Contract;
using SuperDoctor.Akka;
using SuperDoctor.Akka.DTO.Interface;
using SuperDoctor.Akka.Messages.Events;
using SuperDoctor.Akka.Messages.Queries;

namespace HealthMonitor.Akka.SuperDoctor.Services;

public class HealthMonitorSuperDoctorMap : IHealthMonitorSuperDoctorMap
{
	public global::SuperDoctor.Akka.Messages.Commands.MapLogMostRecentData MapFetchMetricsReading(FetchMetricsReading msg)
	{
		return new global::SuperDoctor.Akka.Messages.Commands.MapLogMostRecentData(msg.RequestorId);
	}

	public MetricsReadingReceived MapMappedLogMostRecentData(string provider, MappedLogMostRecentData msg)
	{
		// An error result yields an event with an empty metrics dictionary rather than carrying
		// the error.
		if (msg.Data.IsError) return new MetricsReadingReceived(provider, ImmutableDictionary<string, IMetricReadingDetails>.Empty);
		
		Dictionary<string, IMetricReadingDetails> metrics = [];
		msg.Data.Ok.ForEach(kvp =>
		{
			ISensorReadingDetails m = kvp.Value;
            // Each sensor reading is flattened to its sensor name, unit name, value and rating.
            // Dictionary.Add throws if a key repeats.
            metrics.Add(kvp.Key, new MetricReadingDetails(m.Sensor.Name, m.Sensor.Unit.Name, m.Value, m.Rating));
        });
		
		return new MetricsReadingReceived(provider, metrics);
	}

	public StateRequest MapFetchHeartbeats(FetchHeartbeats msg)
	{
		return new StateRequest(msg.RequestorId);
	}

    public HeartbeatReceived MapStateResponse(string provider, StateResponse msg)
    {
	    // The error case passes the provider's error through unchanged. The ok case keeps the ping
	    // and converts only the state.
	    return !msg.Response.IsOk 
		    ? new HeartbeatReceived(msg.RequestorId, provider, msg.Response.Error) 
		    : new HeartbeatReceived(msg.RequestorId, provider, new StateElement(ConvertToProviderState(msg.Response.Ok.State), msg.Response.Ok.Ping));
    }

    public global::SuperDoctor.Akka.Messages.Commands.MapFullStatus MapRequestProvidersStatus(MapProvidersStatus msg)
    {
	    return new global::SuperDoctor.Akka.Messages.Commands.MapFullStatus(msg.RequestorId);
    }

    public MappedProviderStatus MapMappedFullStatus(string provider, MappedFullStatus msg)
    {
	    if (msg.Status.IsError)
		{
			return new MappedProviderStatus(msg.RequestorId, provider, msg.Status.Error);
        }

	    global::SuperDoctor.Akka.DTO.Interface.IStatusDetails n = msg.Status.Ok;
	    IDictionary<string, IMetricReadingDetails> metrics = new Dictionary<string, IMetricReadingDetails>();
	    
	    n.Sensors.ForEach(sensor =>
	    {
            ISensorReadingDetails m = sensor.Value;
	        metrics.Add(sensor.Key, new MetricReadingDetails(m.Sensor.Name, m.Sensor.Unit.Name, m.Value, m.Rating));
	    });
        
		// Sensors are copied the same way as in MapMappedLogMostRecentData, then bundled with the
		// converted state and the ping.
		return new MappedProviderStatus(msg.RequestorId, 
			provider, new StatusDetails(ConvertToProviderState(n.State), n.Ping,metrics)
		);
    }

	private ProviderState ConvertToProviderState(SuperDoctorState state)
	{
		// Matching is on the exact, case-sensitive name: a state named "RUNNING" maps to RUNNING,
		// while "Running" or any other name becomes UNKNOWN.
		var convertedState = state.Name switch
		{
			"RUNNING" => ProviderState.RUNNING,
			"DOWN" => ProviderState.DOWN,
			_ => ProviderState.UNKNOWN
		};

		return convertedState;
	}
}
