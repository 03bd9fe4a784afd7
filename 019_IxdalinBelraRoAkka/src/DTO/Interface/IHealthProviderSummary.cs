/*
 * Read-only snapshot of a health provider: its state, last ping time, update interval, and two
 * string-keyed dictionaries of sensors.
 */
using System;
using System.Collections.Generic;

namespace Ixdalin.BelraRo.Akka.DTO.Interface
{
    public interface IHealthProviderSummary
    {
        BelraRoHealthProviderState State { get; }

        DateTimeOffset LastPing { get; }

        int UpdateInterval { get; }

        /// <summary>
        /// Active and available sensors are kept in separate dictionaries, each keyed by a string.
        /// </summary>
        IReadOnlyDictionary<string, IHealthProviderActiveSensor> ActiveSensors { get; }

        IReadOnlyDictionary<string, IHealthProviderAvailableSensor> AvailableSensors { get; }
    }
}
