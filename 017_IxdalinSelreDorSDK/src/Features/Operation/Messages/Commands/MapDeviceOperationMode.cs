/*
 * Command that asks for the device operation mode, carrying a correlation id and a timeout; the
 * one-argument constructor sets the timeout to 30 seconds.
 */
using System;
using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Operation.Messages.Commands;

public record MapDeviceOperationMode(Guid CorrelationId, TimeSpan Timeout) : CommandWithTimeout<Guid>(CorrelationId,
    Timeout)
{
    public MapDeviceOperationMode(Guid correlationId) : this(correlationId, TimeSpan.FromSeconds(30))
    {
    }
}
