/*
 * Wraps the details of the last failed software-update operation in a MapToDitto message, passing
 * correlation id, thing id and command to the base record.
 */
using System;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Commands;

public record MapSoftwareUpdatableLastFailedOperationProperty : MapToDitto {
    public MapSoftwareUpdatableLastFailedOperationProperty(Guid correlationId, string thingId, DittoCommand command, OperationDetails operationInfo) : base(correlationId, thingId, command) {
        // A null operationInfo throws ArgumentNullException here, so OperationInfo is never null
        // once constructed.
        ArgumentNullException.ThrowIfNull(operationInfo);
        OperationInfo = operationInfo;
    }

    /// <summary>
    /// Operation details of last failed operation.
    /// </summary>
    public OperationDetails OperationInfo { get; }
}
