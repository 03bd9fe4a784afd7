/*
 * Snapshot of a status check: ping time, state and sensor readings keyed by name, with the sensors
 * copied into a read-only map.
 */
using System.Collections.Immutable;
using Ixdalin.Foundation.Collections.Generic;
using SuperDoctor.Akka.DTO.Interface;

namespace SuperDoctor.Akka.DTO;

public record StatusDetails : IStatusDetails
{
    public StatusDetails(DateTimeOffset ping, SuperDoctorState state, IEnumerable<KeyValuePair<string, ISensorReadingDetails>>? sensors)
    {
        Ping = ping;
        State = state;
        IDictionary<string, ISensorReadingDetails> emptyDictionary = ImmutableDictionary<string, ISensorReadingDetails>.Empty;
        // A null sensor sequence keeps the empty immutable dictionary; otherwise the entries are
        // copied, so later changes to the source don't show through.
        if (sensors != null)
        {
            emptyDictionary = sensors.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }
        Sensors = new ReadOnlyDictionary<string, ISensorReadingDetails>(emptyDictionary);
    }

    public DateTimeOffset Ping { get; }

    public SuperDoctorState State { get; }

    public IReadOnlyDictionary<string, ISensorReadingDetails> Sensors { get; }
}
