/*
 * Event that reports the outcome of persisting an operation mode, either the stored details or the
 * exception, keyed by correlation id.
 */
using System;
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Features.Operation.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Events.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Operation.Messages.Events;

public record DeviceOperationModePersisted(Guid CorrelationId, Result<DeviceOperationModeDetails, Exception> Outcome)
    : MappedEventResult<Guid, DeviceOperationModeDetails, Exception>(CorrelationId, Outcome)
{
    /// <summary>
    /// The two convenience constructors wrap a value in a success or an error Result, so callers
    /// never build the Result themselves.
    /// </summary>
    public DeviceOperationModePersisted(Guid correlationId, DeviceOperationModeDetails details) : this(correlationId,
        Result.Ok(details))
    {
    }

    public DeviceOperationModePersisted(Guid correlationId, Exception ex) : this(correlationId,
        Result.Error<DeviceOperationModeDetails>(ex))
    {
    }
}
