/*
 * Turns device-health commands into Ditto payloads. Each handler builds a value object from the
 * message, asks the injected IDittoConverter to wrap its payload with the thing id, command and a
 * feature path filled with the provider id, then replies to the sender with the matching Mapped
 * event carrying the payload and correlation id. The actor serves one request and stops itself
 * after replying. If a handler throws and the supervisor restarts it, PreRestart replies with the
 * same event type built from the exception and stops as well.
 */
using System;
using Akka.Actor;
using Akka.Event;
using Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Events;
using Ixdalin.Ditto.Akka.Extensions;

namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.Actors;

using DTO;
using Services.Contract;

public sealed class DeviceHealthFeatureMapper : ReceiveActor
{
    public const string Name = nameof(DeviceHealthFeatureMapper);
    private readonly ILoggingAdapter _log;
    private readonly IDittoConverter _dittoConverter;

    public DeviceHealthFeatureMapper(IDittoConverter dittoConverter)
    {
        // Fails construction on a null converter, so no handler can reach it unset.
        ArgumentNullException.ThrowIfNull(dittoConverter, nameof(dittoConverter));

        _dittoConverter = dittoConverter;
        _log = Context.GetLogger();

        Receive<MapDeviceHealthFeature>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // HealthSummary bundles state, ping, interval, readings and configurations into the
            // payload for the whole feature.
            var summary = new ValueObject.HealthSummary(msg.State, msg.Ping, msg.UpdateInterval, msg.SensorsReadings, msg.SensorsConfigurations);
            // Replace fills the provider slot; for example ProviderId "p1" gives
            // /features/DeviceHealth:p1.
            var payload = _dittoConverter.ConvertToDittoPayload(msg.ThingId, msg.Command,
                "/features/DeviceHealth:{ProviderID}".Replace("{ProviderID}", msg.ProviderId), summary.CreatePayload());
            var mapped = new MappedDeviceHealthFeature(msg.CorrelationId, new PayloadDetails(payload));
            // The reply goes out before Stop, and the stop takes effect only after this message is
            // done, so the sender still receives it.
            Sender.Tell(mapped);
            Context.Stop(Self);
        });

        // Targets the activeSensors property as a whole, unlike the next handler, which addresses
        // one sensor's value.
        Receive<MapDeviceHealthActiveSensorsProperty>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var readings = new ValueObject.SensorsReading(msg.Sensors);
            var payload = _dittoConverter.ConvertToDittoPayload(msg.ThingId, msg.Command,
                "/features/DeviceHealth:{ProviderID}/properties/status/activeSensors".Replace("{ProviderID}", msg.ProviderId), readings.CreatePayload());
            var mapped = new MappedDeviceHealthActiveSensorsProperty(msg.CorrelationId, new PayloadDetails(payload));
            Sender.Tell(mapped);
            Context.Stop(Self);
        });

        Receive<MapDeviceHealthActiveSensorProperty>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var reading = new ValueObject.SensorReading(msg.Sensor);
            // Both placeholders are filled; provider "p1" and sensor "s7" give
            // /features/DeviceHealth:p1/properties/status/activeSensors/s7/value.
            var payload = _dittoConverter.ConvertToDittoPayload(msg.ThingId, msg.Command,
                "/features/DeviceHealth:{ProviderID}/properties/status/activeSensors/{SensorID}/value"
                    .Replace("{ProviderID}", msg.ProviderId)
                    .Replace("{SensorID}", msg.Sensor.SensorId), reading.CreatePayload());
            var mapped = new MappedDeviceHealthActiveSensorProperty(msg.CorrelationId, new PayloadDetails(payload));
            Sender.Tell(mapped);
            Context.Stop(Self);
        });

        Receive<MapDeviceHealthLastPingProperty>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var ping = new ValueObject.HealthPing(msg.Ping);
            var payload = _dittoConverter.ConvertToDittoPayload(msg.ThingId, msg.Command,
                "/features/DeviceHealth:{ProviderID}/properties/status/lastPing".Replace("{ProviderID}", msg.ProviderId), ping.CreatePayload());
            var mapped = new MappedDeviceHealthLastPingProperty(msg.CorrelationId, new PayloadDetails(payload));
            Sender.Tell(mapped);
            Context.Stop(Self);
        });

        Receive<MapDeviceHealthStateProperty>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var state = new ValueObject.HealthState(msg.State);
            var payload = _dittoConverter.ConvertToDittoPayload(msg.ThingId, msg.Command,
                "/features/DeviceHealth:{ProviderID}/properties/status/state".Replace("{ProviderID}", msg.ProviderId), state.CreatePayload());
            var mapped = new MappedDeviceHealthStateProperty(msg.CorrelationId, new PayloadDetails(payload));
            Sender.Tell(mapped);
            Context.Stop(Self);
        });
    }

    /// <summary>
    /// The converter is passed as a constructor argument, which Props matches when the actor is
    /// created.
    /// </summary>
    public static Props CreateProps(IDittoConverter dittoConverter)
    {
        return Props.Create<DeviceHealthFeatureMapper>(dittoConverter);
    }

    /// <summary>
    /// Runs when the supervisor restarts the actor after a handler threw; message is the one that
    /// failed, so the caller gets the matching Mapped event holding the exception instead of no
    /// reply.
    /// </summary>
    protected override void PreRestart(Exception cause, object? message)
    {
        // A message of any other type falls through without a reply.
        switch (message)
        {
            case MapDeviceHealthFeature msg:
                var mappedDirectValues = new MappedDeviceHealthFeature(msg.CorrelationId, cause);
                Sender.Tell(mappedDirectValues);
                break;

            case MapDeviceHealthActiveSensorsProperty msg:
                var mappedValue = new MappedDeviceHealthActiveSensorsProperty(msg.CorrelationId, cause);
                Sender.Tell(mappedValue);
                break;

            case MapDeviceHealthActiveSensorProperty msg:
                var mappedScriptResult = new MappedDeviceHealthActiveSensorProperty(msg.CorrelationId, cause);
                Sender.Tell(mappedScriptResult);
                break;

            case MapDeviceHealthLastPingProperty msg:
                var mappedFirmware = new MappedDeviceHealthLastPingProperty(msg.CorrelationId, cause);
                Sender.Tell(mappedFirmware);
                break;

            case MapDeviceHealthStateProperty msg:
                var mappedFingerprint = new MappedDeviceHealthStateProperty(msg.CorrelationId, cause);
                Sender.Tell(mappedFingerprint);
                break;
        }

        // Requests a stop, so the actor ends after a failure just as it does after a success.
        Context.Stop(Self);
        // Keeps the default restart cleanup, which stops children and runs PostStop.
        base.PreRestart(cause, message);
    }
}
