/*
 * Read-only contracts for health providers and their sensors. IProviderID and ISensorID supply the
 * identifiers that the detail, ping and state contracts inherit. A provider's full details combine
 * state, last ping, update interval and two string-keyed dictionaries: active sensors carrying a
 * current value and rating, and available sensors carrying unit, interval and category.
 */
using System;
using System.Collections.Generic;

namespace Ixdalin.Ditto.Akka.DTO.Interface;

public interface IProviderID
{
    string ProviderID { get; }
}

public interface ISensorID
{
    string SensorID { get; }
}

public interface IHealthProviderDetails : IProviderID
{
    string State { get; }

    DateTimeOffset LastPing { get; }

    int UpdateInterval { get; }

    IActiveSensorsDetails ActiveSensors { get; }

    IAvailableSensorsDetails AvailableSensors { get; }
}

public interface IProviderPingDetails : IProviderID
{
    DateTimeOffset Ping { get; }
}

public interface IProviderStateDetails : IProviderID
{
    string State { get; }
}

public interface IActiveSensorsDetails
{
    IReadOnlyDictionary<string, IActiveSensorDetails> Sensors { get; }
}

public interface IActiveSensorDetails : ISensorID
{
    string Value { get; }

    string Rating { get; }
}

public interface IAvailableSensorsDetails
{
    IReadOnlyDictionary<string, IAvailableSensorDetails> Sensors { get; }
}

public interface IAvailableSensorDetails : ISensorID
{
    string Unit { get; }

    int UpdateInterval { get; }

    string Category { get; }
}
