/*
 * Command that asks for a device operation mode to be persisted, carrying a required mode string
 * with a correlation id and a timeout of 30 seconds unless one is given.
 */
using System;
using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Operation.Messages.Commands;

public record PersistDeviceOperationMode : CommandWithTimeout<Guid>
{
    public PersistDeviceOperationMode(Guid correlationId, TimeSpan timeout, string operationMode) : base(correlationId,
        timeout)
    {
        ArgumentNullException.ThrowIfNull(operationMode);

        // A blank value such as "  " passes the null check above but is rejected here, with the
        // same exception type as null.
        if (String.IsNullOrWhiteSpace(operationMode))
        {
            throw new ArgumentNullException(nameof(operationMode));
        }

        OperationMode = operationMode;
    }

    public PersistDeviceOperationMode(Guid correlationId, string operationMode) : this(correlationId,
        TimeSpan.FromSeconds(30), operationMode)
    {
    }

    public string OperationMode { get; }
}
