/*
 * Event carrying the latest log readings, or the exception that stopped them being read, for the
 * requestor whose ID it echoes.
 */
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using SuperDoctor.Akka.DTO.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SuperDoctor.Akka.Messages.Events;

public record MappedLogMostRecentData
{
    public Guid RequestorId { get; }
    public Result<IReadOnlyDictionary<string, ISensorReadingDetails>, Exception> Data { get; }
    
    public MappedLogMostRecentData(Guid requestorId, IEnumerable<KeyValuePair<string, ISensorReadingDetails>> readings)
    {
        RequestorId = requestorId.ThrowIfNull(nameof(requestorId));
        // ToDictionary enumerates the readings once, at construction, so a duplicate or null key
        // throws here rather than when the event is consumed.
        var data = new ReadOnlyDictionary<string, ISensorReadingDetails>(readings.ThrowIfNull(nameof(readings))
            .ToDictionary(kvp => kvp.Key, kvp => kvp.Value));
        Data = Result.Ok<IReadOnlyDictionary<string, ISensorReadingDetails>, Exception>(data);
    }
    public MappedLogMostRecentData(Guid requestorId, Exception error)
    {
        RequestorId = requestorId.ThrowIfNull(nameof(requestorId));
        Data = Result.Error<IReadOnlyDictionary<string, ISensorReadingDetails>, Exception>(error);
    }
    /// <summary>
    /// Overloads without an ID tag the event with a new Guid, which will not match any earlier
    /// request's ID.
    /// </summary>
    public MappedLogMostRecentData(IEnumerable<KeyValuePair<string, ISensorReadingDetails>> readings) : this(Guid.NewGuid(), readings) { }
    public MappedLogMostRecentData(Exception error) : this(Guid.NewGuid(), error) { }
}
